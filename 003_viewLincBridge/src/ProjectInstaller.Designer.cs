using System.ServiceProcess;
using System.ComponentModel;
using System.Diagnostics;
using System.Configuration.Install;
namespace viewLinc_Bridge
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private IContainer components;
        private EventLogInstaller eventLogInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.eventLogInstaller1 = new EventLogInstaller();
            this.eventLogInstaller1.CategoryCount = 0;
            this.eventLogInstaller1.CategoryResourceFile = null;
            this.eventLogInstaller1.Log = "Application";
            this.eventLogInstaller1.MessageResourceFile = null;
            this.eventLogInstaller1.ParameterResourceFile = null;
            this.eventLogInstaller1.Source = "viewLincBridge";
            this.Installers.AddRange(new Installer[] {
            this.eventLogInstaller1});
        }
    }
}
