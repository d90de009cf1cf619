/*
 * Checks that General reads and saves configuration values and that the installer and the service
 * take their name from the configuration, falling back to a default when the key is absent.
 */
using System;
using System.IO;
using System.ServiceProcess;
using Xunit;

public class ConfigTests : ExeConfigTest {
    [Fact]
    public void DameValorNodoReadsSettingsAppSettingsAndConnectionStrings() {
        // Adds a connection string so the test can show that DameValorNodo also finds entries by
        // name there.
        Replace("</configuration>", "<connectionStrings><add name=\"Principal\" connectionString=\"data source=x\" /></connectionStrings></configuration>");
        Assert.Equal("ahora", General.DameValorNodo("User"));
        Assert.Equal("Ahora Impresion", General.DameValorNodo("ServiceName"));
        Assert.Equal("data source=x", General.DameValorNodo("Principal"));
        Assert.Equal("", General.DameValorNodo("NoExiste"));
    }

    [Fact]
    public void GuardaValorNodoSavesWhatDameValorNodoReads() {
        string trabajo = Environment.CurrentDirectory;
        // Runs from the temp folder so that saving and reading back must not depend on the working
        // directory.
        Environment.CurrentDirectory = Path.GetTempPath();
        try {
            Assert.True(General.GuardaValorNodo("IdDelegacion", "7"));
            Assert.Equal("7", General.DameValorNodo("IdDelegacion"));
            Assert.True(General.GuardaValorNodo("Password", ""));
            Assert.Equal("", General.DameValorNodo("Password"));
            // A key that does not exist yet is not created; the save reports false.
            Assert.False(General.GuardaValorNodo("NoExiste", "1"));
        } finally {
            Environment.CurrentDirectory = trabajo;
        }
    }

    [Fact]
    public void InstallerNamesTheServiceFromTheConfig() {
        Replace("value=\"Ahora Impresion\"", "value=\"Impresion Sucursal\"");
        var installer = new ProjectInstaller();
        Assert.Equal("Impresion Sucursal", installer.ServiceInstaller1.ServiceName);
        Assert.Equal(ServiceAccount.LocalSystem, installer.ServiceProcessInstaller1.Account);
        Assert.Equal(ServiceStartMode.Automatic, installer.ServiceInstaller1.StartType);
        Assert.Equal("Impresion Sucursal", new AhoraImpresion().ServiceName);
    }

    [Fact]
    public void InstallerNameDefaultsWhenTheKeyIsMissing() {
        // With the key removed, the installer falls back to "Ahora Impresion".
        Replace("<add key=\"ServiceName\" value=\"Ahora Impresion\" />", "");
        Assert.Equal("Ahora Impresion", new ProjectInstaller().ServiceInstaller1.ServiceName);
    }
}
