/*
 * Wraps one SQL Server connection and runs stored procedures, plain SQL and queries that return a
 * DataTable or a single field on it. Conectar builds and opens the connection from the server,
 * database, user and password properties. Most helpers then fail with a message if the connection
 * is missing or not open. Server info messages raised on the connection are gathered into
 * InfoMessage by OnInfoMessage, and the stored-procedure methods read them to build their error
 * text. Failures come back as false or null with text in the ref error string, except
 * DameValorCampo, which throws.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using static General;

public class AhoraConexion {
    /// <summary>
    /// Shared by every command; Conectar closes and replaces it each time it runs.
    /// </summary>
    private SqlConnection pCn;
    private OleDbDataAdapter pDA;

    private string pSrv;
    public string Servidor {
        get { return pSrv; }
        set { pSrv = value; }
    }

    private string pBD;
    public string BasedeDatos {
        get { return pBD; }
        set { pBD = value; }
    }

    private string pUsr;
    public string Usuario {
        get { return pUsr; }
        set { pUsr = value; }
    }

    private string pPass;
    public string Clave {
        get { return pPass; }
        set { pPass = value; }
    }

    private int pIdEmpresa;

    public SqlConnection SqlConnection {
        get { return pCn; }
    }

    public int IdDelegacion {
        // Comes from user settings, whose default is -1; DameValorParametro reads the delegation
        // from the config file instead.
        get { return My.MySettings.Default.IdDelegacion; }
    }

    public int IdEmpresa {
        get { return pIdEmpresa; }
    }

    private int pIdEmpleado;

    public int IdEmpeado {
        get { return pIdEmpleado; }
    }

    /// <summary>
    /// Filled by OnInfoMessage while a command runs, and cleared by the stored-procedure methods
    /// once they read it.
    /// </summary>
    private string InfoMessage;

    public AhoraConexion() : base() {

    }

    /// <summary>
    /// Only stores the credentials; Conectar must still be called to open the connection.
    /// </summary>
    public AhoraConexion(string aServidor, string aBaseDatos, string aUsuario, string aClave) : base() {
        pSrv = aServidor;
        pBD = aBaseDatos;
        pUsr = aUsuario;
        pPass = aClave;

    }

    /// <summary>
    /// Server, database and user are required. A blank password is left out of the connection
    /// string. On failure it returns false and puts the message in aErr.
    /// </summary>
    public bool Conectar(ref string aErr) {
        bool returnval;
        string cnString="";
        try {
            if (IsBlank(pSrv)) {
                throw new Exception("No se especifico ningun servidor");
            }
            if (IsBlank(pBD)) {
                throw new Exception("No se especifico ninguna base de datos");
            }
            if (IsBlank(pUsr)) {
                throw new Exception("No se especifico ningun Usuario");
            }

            SqlConnectionStringBuilder cnBuilder = new SqlConnectionStringBuilder();
            cnBuilder.DataSource = pSrv;
            cnBuilder.InitialCatalog = pBD;
            cnBuilder.UserID = pUsr;
            if (!IsBlank(pPass)) {
                cnBuilder.Password = pPass;
            }
            cnString = cnBuilder.ConnectionString;
            if (pCn != null) {
                pCn.Close();
                pCn = null;
            }
            pCn = new SqlConnection(cnString);
            if ((pCn == null)) throw new Exception("Error al crear la conexion");
            pCn.Open();
            // Attached only after Open succeeds. If Open throws, pCn keeps the unopened connection
            // and has no handler.
            pCn.InfoMessage += OnInfoMessage;
            returnval = true;
        } catch (Exception ex) {
            aErr = ex.Message;
            returnval = false;
        }
        return returnval;
    }

    /// <summary>
    /// Closes the connection but keeps pCn, so Estado then reports Closed and Conectar can replace
    /// it. With no connection it just returns true.
    /// </summary>
    public bool Desconectar(ref string aErr) {
        bool returnval;
        try {
            if ((pCn != null)) {
                pCn.Close();
                pCn.InfoMessage -= OnInfoMessage;
            }
            returnval = true;
        } catch (Exception ex) {
            aErr = ex.Message;
            returnval = false;
        }
        return returnval;
    }

    public bool EjecutaStoredProcedure(string aProcedimiento, ref SqlParameter[] lParam, ref string aErr) {
        bool returnval = default;
        SqlCommand cmSp = null;
        try {
            if ((pCn == null)) throw new Exception("La conexion no esta establecida");
            if (pCn.State != ConnectionState.Open) throw new Exception("La conexion no esta abierta");
            lParam[0] = new SqlParameter("@Retorno", SqlDbType.Int);
            lParam[0].Direction = ParameterDirection.ReturnValue;
            cmSp = new SqlCommand();
            cmSp.CommandType = CommandType.StoredProcedure;
            cmSp.CommandText = aProcedimiento;
            cmSp.Connection = pCn;
            cmSp.CommandTimeout = 0;
            cmSp.Parameters.AddRange(lParam);

            // SqlExceptions are caught here so the return value and info messages are still
            // checked. All their messages are joined into aErr, one per line.
            try {
                cmSp.ExecuteNonQuery();
            } catch (SqlException sqlex) {
                int i;
                int loopTo = sqlex.Errors.Count - 1;
                for (i = 0; i <= loopTo; i++) {
                    if ((aErr == null) || aErr.Length==0) {
                        aErr = sqlex.Errors[i].Message;
                    } else {
                        aErr = aErr + "\r\n" + sqlex.Errors[i].Message;
					}
                }
            }
            if (Conversions.ToInteger(lParam[0].Value) != 0) {
                returnval = true;
            }
			else
			{
				// On a zero return, the collected info messages take the place of the generic
				// text, and both are placed before any SQL error text.
				if (IsBlank(InfoMessage))
				{
					aErr = "Error al Ejecutar el procedimiento " + aProcedimiento + "\r\n" + aErr;
				}
				else
				{
					aErr = InfoMessage + "\r\n" + aErr;
				}
			}
		} catch (Exception ex) {
            // Walks the inner-exception chain, adding one dash per level. Outer "A" with inners
            // "B" and "C" gives "A", "- B", "-- C" on separate lines, appended to aErr.
            string errMsg = "Error:\r\n";
            int depth = 0;
            errMsg = ex.Message;
            Exception iex = ex.InnerException;
            depth = 1;
            while (iex != null) {
                errMsg = errMsg + "\r\n" + new string('-', depth) + " " + iex.Message;
                iex = iex.InnerException;
                depth += 1;
            }
            aErr = aErr + "\r\n" + errMsg;
            returnval = false;
        } finally {
            InfoMessage = null;
            if (cmSp != null) {
                // Clearing takes the caller's SqlParameter objects out of the collection, so the
                // same array can be added to another command.
                cmSp.Parameters.Clear();
                cmSp.Dispose();
            }
        }
        return returnval;
    }

    public bool EjecutaStoredProcedure(string aProcedimiento, ref string aErr) {
        bool returnval = default;
        SqlCommand cmSp = null;
        SqlParameter[] lParam = new SqlParameter[1];
        try {

            if ((pCn == null)) throw new Exception("La conexion no esta establecida");
            if (pCn.State != ConnectionState.Open) throw new Exception("La conexion no esta abierta");
            lParam[0] = new SqlParameter("@Retorno", SqlDbType.Int);
            lParam[0].Direction = ParameterDirection.ReturnValue;
            cmSp = new SqlCommand();
            cmSp.CommandType = CommandType.StoredProcedure;
            cmSp.CommandText = aProcedimiento;
            cmSp.Connection = pCn;
            cmSp.Parameters.AddRange(lParam);
            try {
                cmSp.ExecuteNonQuery();
            } catch (SqlException sqlex) {
                int i;
                int loopTo = sqlex.Errors.Count - 1;
                // Each message is added after a line break, so aErr starts with a break when it
                // was empty.
                for (i = 0; i <= loopTo; i++)
                    aErr = aErr + "\r\n" + sqlex.Errors[i].Message;
            }

            if (!IsBlank(InfoMessage)) {
                aErr = InfoMessage;
                InfoMessage = null;
            } else if (Conversions.ToInteger(lParam[0].Value) != 0) {
                returnval = true;
            } else {
                aErr = "Error al Ejecutar el procedimiento " + aProcedimiento;
            }
        } catch (Exception ex) {
            // Unlike the other overload, the exception message replaces aErr instead of being
            // appended.
            aErr = ex.Message;
            returnval = false;
        } finally {
            if (cmSp != null) {
                cmSp.Parameters.Clear();
                cmSp.Dispose();
            }
        }
        return returnval;
    }

    /// <summary>
    /// There is no connection check, so a null or closed connection shows up as an exception text
    /// appended to aErr. It returns true when the affected-row count is non-zero, so an UPDATE that
    /// matches no rows returns false.
    /// </summary>
    public bool ExecuteSql(string aSql, [Optional, DefaultParameterValue(null)] ref string aErr) {
        bool returnval = default;
        SqlCommand cmSp = null;
        try {
            cmSp = new SqlCommand(aSql, pCn);
            cmSp.CommandType = CommandType.Text;
            returnval = cmSp.ExecuteNonQuery() != 0;
		} catch (Exception ex) {
            aErr = aErr + "\r\n" + ex.Message;
        } finally {
            if (cmSp != null)
                cmSp.Dispose();
        }
        return returnval;
    }

    public ConnectionState Estado() {
        if ((pCn != null)) {
            return pCn.State;
        } else {
            // Also reached when Conectar was never called.
            return ConnectionState.Closed;
        }
    }

    public string DameValorParametro(string aParametro) {
        string returnval;
        try {
            // Rows for the configured delegation and for -1 are both matched, and sorting
            // IdDelegacion in descending order picks one. With delegation 3, the row for 3 wins
            // over the -1 row.
            string aSQL = "SELECT TOP 1 * FROM Lornevan_Configuracion " +
                " WHERE Parametro=" + SharedUtils.SQLString(aParametro) + " AND IdDelegacion IN (" + int.Parse(General.DameValorNodo("IdDelegacion")).ToString() +
                ",-1) Order by IdDelegacion Desc";
            // IIf evaluates both arguments, so the query runs twice. A missing row, or any error
            // such as a non-numeric IdDelegacion node, gives "".
            returnval = Interaction.IIf(Information.IsNothing(DameValorCampo(aSQL, "Valor")), "", DameValorCampo(aSQL, "Valor")).ToString();
        } catch (Exception ex) {
            returnval = "";
        }
        return returnval;
    }

    /// <summary>
    /// Returns the first table of the filled DataSet, or null with aErr set on failure. A statement
    /// that returns no result set ends up here as null too.
    /// </summary>
    public DataTable OpenDataTable(string aSQL, ref string aErr) {
        DataTable dtResultado;
        SqlCommand cmSql = null;
        SqlDataAdapter sqlDA = null;
        try {
            if ((pCn == null)) throw new Exception("La conexion no esta establecida");
            if (pCn.State != ConnectionState.Open) throw new Exception("La conexion no esta abierta");

            cmSql = new SqlCommand();
            cmSql.Connection = pCn;
            cmSql.CommandText = aSQL;
            cmSql.CommandTimeout = 0;

            sqlDA = new SqlDataAdapter(cmSql);
            DataSet ds = new DataSet();
            sqlDA.Fill(ds);
            dtResultado = ds.Tables[0];
        } catch (Exception ex) {
            aErr = ex.Message;
            dtResultado = null;
        } finally {
            if (sqlDA != null)
                sqlDA.Dispose();
            if (cmSql != null)
                cmSql.Dispose();
        }
        return dtResultado;
    }

    /// <summary>
    /// Reads only the first row: the named column, or column 0 when aCampo is blank. DBNull becomes
    /// "" and no rows gives null. Errors are rethrown as a new Exception that keeps only the
    /// message.
    /// </summary>
    public object DameValorCampo(string aSql, string aCampo = "") {
        SqlCommand cmSql = null;
        SqlDataReader dr = null;

        try {
            if ((pCn == null)) throw new Exception("La conexion no esta establecida");
            if (pCn.State != ConnectionState.Open) throw new Exception("La conexion no esta abierta");

            cmSql = new SqlCommand();
            cmSql.Connection = pCn;
            cmSql.CommandText = aSql;

            dr = cmSql.ExecuteReader();

            if (dr.Read()) {
                if (IsBlank(aCampo)) {
                    if (Information.IsDBNull(dr[0])) return ""; else return dr[0];
                } else {
                    if (Information.IsDBNull(dr[aCampo])) return ""; else return dr[aCampo];
                }
            } else {
                return null;
            }
        } catch (Exception ex) {
            throw new Exception(ex.Message);
        } finally {
            // Runs even after the early returns above, so the reader is always closed before the
            // command is disposed.
            if (dr != null)
                dr.Close();
            if ((cmSql != null))
                cmSql.Dispose();
            dr = null; cmSql = null;
        }
    }

    /// <summary>
    /// Adds one "Procedure : Message" line per error. Later lines get an extra break, so two
    /// messages give "P : a", a blank line, then "P : b".
    /// </summary>
    private void OnInfoMessage(object sender, SqlInfoMessageEventArgs args) {
        int i;
        if (args.Errors.Count > 0) {
            var loopTo = args.Errors.Count - 1;
            for (i = 0; i <= loopTo; i++) {
                if (!IsBlank(InfoMessage))
                    InfoMessage = InfoMessage + "\r\n";
                InfoMessage = InfoMessage + args.Errors[i].Procedure + " : " + args.Errors[i].Message + "\r\n";
            }
        }
    }

    /// <summary>
    /// Whitespace is not blank; only DBNull, null or an empty ToString count.
    /// </summary>
    private bool IsBlank(object aValue) {
        return Information.IsDBNull(aValue) || Information.IsNothing(aValue) || Operators.CompareString(aValue.ToString(), "", false) == 0;
    }

}
