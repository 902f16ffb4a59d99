using System.Reflection;
using System.Windows.Forms;
using LicenseClientCS;

namespace QUARIRIA.ZallaRio.ConfigPages
{
    /// <summary>
    /// The plug-in's name, description and version.
    /// </summary>
    public class SoftwareAboutDlg : Form
    {
        public SoftwareAboutDlg()
        {
            Text = "About " + SymmetryApp.Title;
            // The version is that of the assembly holding this code, not the host's.
            Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                Text = SymmetryApp.Title + "\n" + SymmetryApp.Description + "\nVersion " + Assembly.GetExecutingAssembly().GetName().Version,
            });
        }
    }
}
