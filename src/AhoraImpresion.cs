using System;
using System.ServiceProcess;

// The service that ProjectInstaller installs: its start connects to the database named by the exe.config, its stop disconnects.
public class AhoraImpresion : ServiceBase {
    internal AhoraConexion pConexion;

    public AhoraImpresion() {
        ServiceName = new ProjectInstaller().ServiceInstaller1.ServiceName;
    }

    public static void Main() {
        ServiceBase.Run(new AhoraImpresion());
    }

    protected override void OnStart(string[] args) {
        string err = "";
        pConexion = new AhoraConexion(General.DameValorNodo("Server"), General.DameValorNodo("BBDD"), General.DameValorNodo("User"), General.DameValorNodo("Password"));
        if (!pConexion.Conectar(ref err)) throw new Exception(err);
    }

    protected override void OnStop() {
        string err = "";
        pConexion.Desconectar(ref err);
    }
}
