/*
 * Registers the service with the Windows installer framework and logs each step to a file. The
 * service runs as LocalSystem with automatic start. Before installing, the service command line is
 * given the event source and log names as two quoted arguments, the same values as the service's
 * defaults. An existing copy is stopped and removed before install and on rollback. After commit
 * the service is started if it is registered.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace LicensingManagerService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            DebugLog("OnBeforeInstall");

            // インストール中のサービス名を取得し、パラメーター追加
            string eventSourceName = "HVALicenseManagerService";
            string logName = "HVALicenseManagerLog";

            // Builds the text between the quotes, so the final path reads "exe path"
            // "HVALicenseManagerService" "HVALicenseManagerLog".
            string args = eventSourceName + "\" \"" + logName;
            // "assemblypath"は、インストールされるファイル名で置き換えられます
             Context.Parameters["assemblypath"] = "\"" + Context.Parameters["assemblypath"] + "\" \"" + args + "\"";
            // The rewritten assemblypath becomes the service image path written by the child
            // installers.
            base.OnBeforeInstall(savedState);
        }

        /// <summary>
        /// インストールを実施
        /// </summary>
        /// <param name="stateSaver">インストール時の状態保持パラメータ</param>
        public override void Install(IDictionary stateSaver)
        {
            // The existence check runs before base.Install, which is where OnBeforeInstall
            // rewrites assemblypath, so the directory is still read from the plain executable
            // path.
            DebugLog("Install start");

            //--------------------------------------------------
            //自サービスが存在しているかを判定
            //--------------------------------------------------
            if (ServiceControl.ServiceExists(ServiceControl.ServiceName))
            {
                DebugLog("ServiceExists:HVALManagerService Yes");

                ServiceControl.ServiceStop2(ServiceControl.ServiceName);

                string binPath = System.IO.Path.GetDirectoryName(Context.Parameters["assemblypath"]) + @"\LicensingManagerService.exe";
                DebugLog("binPath=" + binPath);

                // An earlier copy is removed first so the base install can register the name
                // again.
                ServiceControl.ServiceUninstall4(binPath);
                DebugLog("Service uninstalled");
            }
            else
            {
                DebugLog("ServiceExists:HVALManagerService No");

            }

            base.Install(stateSaver);
            DebugLog("Install end");
        }

        /// <summary>
        /// インストール完了後の処理
        /// </summary>
        /// <param name="savedState"></param>
        public override void Commit(IDictionary savedState)
        {
            DebugLog("Commit start");
            // The base commit runs first so the service is fully registered before it is started.
            base.Commit(savedState);

            // サービスの開始。（サービスが登録済み）
            if (ServiceControl.ServiceExists(ServiceControl.ServiceName))
            {
                DebugLog("ServiceExists:HVALManagerService Yes");
                // Start the service
                ServiceControl.ServiceStart2(ServiceControl.ServiceName);
            }
            else
            {
                DebugLog("ServiceExists:HVALManagerService No");
            }

            DebugLog("Commit end");
        }

        public override void Rollback(IDictionary savedState)
        {
            DebugLog("Rollback start");

            // A service left registered by the failed install is stopped and removed before the
            // base rollback runs.
            if (ServiceControl.ServiceExists(ServiceControl.ServiceName))
            {
                DebugLog("ServiceExists:HVALManagerService Yes");

                ServiceControl.ServiceStop2(ServiceControl.ServiceName);
                string binPath = System.IO.Path.GetDirectoryName(Context.Parameters["assemblypath"]) + @"\LicensingManagerService.exe";
                DebugLog("binPath=" + binPath);
                ServiceControl.ServiceUninstall4(binPath);
                DebugLog("Service uninstalled");
            }
            else
            {
                DebugLog("ServiceExists:HVALManagerService No");
            }

            base.Rollback(savedState);
            DebugLog("Rollback end");
        }

        public override void Uninstall(IDictionary savedState)
        {
            DebugLog("Uninstall start");
            base.Uninstall(savedState);
            DebugLog("Uninstall end");
        }

        private void DebugLog(string txt)
        {
            // Opens and closes the file for every line, appending a timestamped entry to
            // licmanagersvc.log in the local application data folder.
            using (System.IO.StreamWriter sw = System.IO.File.AppendText(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\licmanagersvc.log"))
            {
                sw.WriteLine("[" + System.DateTime.Now.ToString() + "]" + txt);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both child installers run in the order added: the process account first, then the
        /// service entry with its name, display text and automatic start.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.Description = "HVA License Manager Service";
            this.serviceInstaller1.DisplayName = "HVA License Manager Service";
            this.serviceInstaller1.ServiceName = "HVALManagerService";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }
    }
}
