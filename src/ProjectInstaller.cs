/*
 * Installs the program as a Windows service that runs under LocalSystem and starts automatically.
 * Its service name and display name come from the ServiceName app setting in the assembly's own
 * configuration file.
 */
using System;
using System.ServiceProcess;
using System.Configuration;
using System.Configuration.Install;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.CompilerServices;

[RunInstaller(true)]
public class ProjectInstaller : Installer
{
    private IContainer components;

    public ProjectInstaller() => InitializeComponent();

    [DebuggerNonUserCode()]
    protected override void Dispose(bool disposing)
    {
        try
        {
            if (disposing && components != null)
                components.Dispose();
        }
        finally
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Both installers must be in Installers for installation to register the process account and
    /// the service.
    /// </summary>
    [DebuggerStepThrough()]
    private void InitializeComponent()
    {
        ServiceProcessInstaller1 = new ServiceProcessInstaller();
        ServiceInstaller1 = new ServiceInstaller();
        ServiceProcessInstaller1.Account = ServiceAccount.LocalSystem;
        ServiceProcessInstaller1.Password = null;
        ServiceProcessInstaller1.Username = null;
        ServiceInstaller1.Description = "Ahora Impresion";
        ServiceInstaller1.DisplayName = GetConfigurationValue("ServiceName");
        ServiceInstaller1.ServiceName = GetConfigurationValue("ServiceName");
        ServiceInstaller1.StartType = ServiceStartMode.Automatic;
        Installers.AddRange(new Installer[] {
			this.ServiceProcessInstaller1,
			this.ServiceInstaller1
		});
    }
	
    private ServiceProcessInstaller _ServiceProcessInstaller1;
    internal virtual ServiceProcessInstaller ServiceProcessInstaller1
    {
        get { return _ServiceProcessInstaller1; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        set { _ServiceProcessInstaller1 = value; }
    }
	
    private ServiceInstaller _ServiceInstaller1;
    internal virtual ServiceInstaller ServiceInstaller1
    {
        get { return _ServiceInstaller1; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        set { _ServiceInstaller1 = value; }
    }

    /// <summary>
    /// Opens the configuration of the executable at this assembly's location. A missing key fails
    /// on .Value and an empty value throws explicitly; either way the catch returns the same text
    /// used as the description.
    /// </summary>
    internal string GetConfigurationValue(string key)
    {
		string result;
		try
		{
			Assembly asm = Assembly.GetAssembly(typeof(ProjectInstaller));
			Configuration serviceExecutableConfiguration = ConfigurationManager.OpenExeConfiguration(asm.Location);
			string str = serviceExecutableConfiguration.AppSettings.Settings[key].Value;

			if (string.IsNullOrEmpty(str))
				throw new IndexOutOfRangeException(string.Format("Settings collection does not contain the requested key:[{0}]", key));

			result = str;
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			result = "Ahora Impresion";
			ProjectData.ClearProjectError();
		}
		return result;
    }
}
