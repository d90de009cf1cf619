using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

// Against the SQL Server stand-in and PostgreSQL with tests/datos.sql, as `bash ahora.sh test` sets them up.
public class ConexionTests : ExeConfigTest {
    /// <summary>
    /// The connection is built from the Server, BBDD, User and Password settings, so edits made to
    /// the configuration in a test change where it connects.
    /// </summary>
    private readonly AhoraConexion cn = new AhoraConexion(General.DameValorNodo("Server"), General.DameValorNodo("BBDD"), General.DameValorNodo("User"), General.DameValorNodo("Password"));
    private string err = "";

    public ConexionTests() {
        // A failed connection stops every test here with the message from err.
        Assert.True(cn.Conectar(ref err), err);
    }

    public override void Dispose() {
        cn.Desconectar(ref err);
        base.Dispose();
    }

    /// <summary>
    /// Exposes OnStart and OnStop so the tests can start and stop the service directly, without a
    /// service host.
    /// </summary>
    private class Servicio : AhoraImpresion {
        public void Arranca() { OnStart(new string[0]); }
        public void Para() { OnStop(); }
    }

    [Fact]
    public void ServiceStartConnectsAndStopDisconnects() {
        var servicio = new Servicio();
        servicio.Arranca();
        Assert.Equal(ConnectionState.Open, servicio.pConexion.Estado());
        servicio.Para();
        Assert.Equal(ConnectionState.Closed, servicio.pConexion.Estado());
    }

    [Fact]
    public void ServiceStartFailsWithTheConnectionError() {
        Replace("<value>lornevan_q</value>", "<value>no_existe</value>");
        var ex = Assert.Throws<Exception>(() => new Servicio().Arranca());
        Assert.Contains("\"no_existe\" does not exist", ex.Message);
    }

    [Fact]
    public void ConectarReportsMissingValuesAndRefusals() {
        Assert.Equal(ConnectionState.Open, cn.Estado());
        // The checks run in the order server, database, user, and an empty password is accepted.
        Assert.False(new AhoraConexion("", "b", "u", "").Conectar(ref err));
        Assert.Equal("No se especifico ningun servidor", err);
        Assert.False(new AhoraConexion("s", "", "u", "").Conectar(ref err));
        Assert.Equal("No se especifico ninguna base de datos", err);
        Assert.False(new AhoraConexion("s", "b", "", "").Conectar(ref err));
        Assert.Equal("No se especifico ningun Usuario", err);
        Assert.False(new AhoraConexion(cn.Servidor, "no_existe", cn.Usuario, "").Conectar(ref err));
        Assert.Contains("\"no_existe\" does not exist", err);
    }

    [Fact]
    public void DesconectarWithAndWithoutAConnection() {
        // Disconnecting a connection that was never opened still returns true and leaves it
        // Closed.
        var nueva = new AhoraConexion();
        Assert.True(nueva.Desconectar(ref err), err);
        Assert.Equal(ConnectionState.Closed, nueva.Estado());
        Assert.True(cn.Desconectar(ref err), err);
        Assert.Equal(ConnectionState.Closed, cn.Estado());
    }

    [Fact]
    public void ProcedureWithParametersReturnsItsStatus() {
        // Slot 0 is left null to receive the return status; after the call it holds the value the
        // procedure returned.
        var lParam = new SqlParameter[] { null, new SqlParameter("@a", 2), new SqlParameter("@b", "abc") };
        Assert.True(cn.EjecutaStoredProcedure("prueba_suma", ref lParam, ref err), err);
        Assert.Equal(5, lParam[0].Value);
        lParam = new SqlParameter[1];
        // A procedure that fails without a message of its own gives the generic text starting with
        // "Error al Ejecutar el procedimiento".
        Assert.False(cn.EjecutaStoredProcedure("prueba_cero", ref lParam, ref err));
        Assert.StartsWith("Error al Ejecutar el procedimiento prueba_cero", err);
        err = "";
        Assert.False(cn.EjecutaStoredProcedure("prueba_error", ref lParam, ref err));
        Assert.Contains("Documento bloqueado", err);
    }

    [Fact]
    public void ProcedureMessagesGoToThatCallAlone() {
        var lParam = new SqlParameter[] { null, new SqlParameter("@texto", "Falta papel") };
        // A message raised by the procedure reaches err as "name : text".
        Assert.False(cn.EjecutaStoredProcedure("prueba_aviso", ref lParam, ref err));
        Assert.Contains("prueba_aviso : Falta papel", err);
        err = "";
        lParam = new SqlParameter[1];
        Assert.False(cn.EjecutaStoredProcedure("prueba_cero", ref lParam, ref err));
        // The message from the earlier call must not appear in the error of the next call.
        Assert.DoesNotContain("Falta papel", err);
        lParam = new SqlParameter[] { null, new SqlParameter("@texto", "Falta papel") };
        cn.EjecutaStoredProcedure("prueba_aviso", ref lParam, ref err);
        err = "";
        // Even after a call that left a message behind, a later parameterless call succeeds.
        Assert.True(cn.EjecutaStoredProcedure("prueba_uno", ref err), err);
    }

    [Fact]
    public void ProcedureWithoutParametersFailsOnAPendingMessage() {
        // The parameterless overload fails when the procedure emits a message, and err then holds
        // exactly that message followed by CR LF.
        Assert.False(cn.EjecutaStoredProcedure("prueba_imprime", ref err));
        Assert.Equal("prueba_imprime : Impreso\r\n", err);
        err = "";
        Assert.True(cn.EjecutaStoredProcedure("prueba_uno", ref err), err);
        Assert.False(cn.EjecutaStoredProcedure("prueba_cero", ref err));
        Assert.Equal("Error al Ejecutar el procedimiento prueba_cero", err);
    }

    [Fact]
    public void ExecuteSqlTellsWhetherRowsWereAffected() {
        // True only when rows were affected; updating no rows gives false with err left empty,
        // which tells it apart from a real failure.
        Assert.True(cn.ExecuteSql("UPDATE prueba_documentos SET impreso = true WHERE id = 1", ref err), err);
        Assert.False(cn.ExecuteSql("UPDATE prueba_documentos SET impreso = true WHERE id = 99", ref err));
        Assert.Equal("", err);
        Assert.False(cn.ExecuteSql("UPDATE no_existe SET impreso = true", ref err));
        Assert.Contains("\"no_existe\" does not exist", err);
    }

    [Fact]
    public void OpenDataTableReturnsTheFirstResultSet() {
        // Two statements are sent, but only the first result set fills the table.
        DataTable tabla = cn.OpenDataTable("SELECT id, nombre, importe, impreso FROM prueba_documentos ORDER BY id; SELECT 1", ref err);
        Assert.Equal(2, tabla.Rows.Count);
        Assert.Equal(new object[] { 1, "Factura", 10.5, true }, tabla.Rows[0].ItemArray);
        // The column is named nombre in the query; the lookup by Nombre still finds it, since
        // DataTable column names fall back to a case-insensitive match.
        Assert.Equal(DBNull.Value, tabla.Rows[1]["Nombre"]);
        Assert.Null(cn.OpenDataTable("SELECT * FROM no_existe", ref err));
        Assert.Contains("\"no_existe\" does not exist", err);
    }

    [Fact]
    public void DameValorCampoReadsTheFirstRow() {
        Assert.Equal("Factura", cn.DameValorCampo("SELECT id, nombre FROM prueba_documentos ORDER BY id", "Nombre"));
        Assert.Equal(1, cn.DameValorCampo("SELECT id, nombre FROM prueba_documentos ORDER BY id"));
        // No row gives null, while the row with id 2 gives an empty string, so the two cases stay
        // distinct.
        Assert.Null(cn.DameValorCampo("SELECT nombre FROM prueba_documentos WHERE id = 99"));
        Assert.Equal("", cn.DameValorCampo("SELECT nombre FROM prueba_documentos WHERE id = 2"));
    }

    [Fact]
    public void DameValorParametroPrefersTheBranchRow() {
        Assert.Equal("general", cn.DameValorParametro("PruebaSucursal"));
        // Saving IdDelegacion as 7 in the configuration switches the lookup to that branch's row.
        Assert.True(General.GuardaValorNodo("IdDelegacion", "7"));
        Assert.Equal("sucursal 7", cn.DameValorParametro("PruebaSucursal"));
        Assert.Equal("general", cn.DameValorParametro("PruebaGeneral"));
        // An unknown parameter gives an empty string, not null.
        Assert.Equal("", cn.DameValorParametro("PruebaNinguno"));
    }
}
