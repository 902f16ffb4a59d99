using System.Runtime.InteropServices;
using System.Windows.Forms;
using SymCamera;
using SymConfig;

namespace QUARIRIA.ZallaRio.ConfigPages
{
    /// <summary>
    /// Shows the video server's connection settings and its cameras.
    /// </summary>
    [Guid("40C1EDC8-A7F4-48B1-964E-84BD243CD322")]
    [ProgId("QUARIRIA.ZallaRio.ConfigPages.ServerInfoPage")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ServerInfoPage : ManagedControl
    {
        private readonly Label label_Info = new Label { Dock = DockStyle.Fill };

        public ServerInfoPage()
            : base(Resources.ServerInfoTab)
        {
            m_configPageId = "1";
            Controls.Add(label_Info);
        }

        protected override void LoadPage()
        {
            base.LoadPage();
            // Either cast may give null. A missing part just adds no text, so with neither
            // interface the label is empty.
            IIPConnectionSettings settings = ConfigurableObject as IIPConnectionSettings;
            string text = settings == null ? "" : "Address: " + settings.IPAddress + "\nUser: " + settings.Username;
            IVideoChannelDetailsCollection cameras = ConfigurableObject as IVideoChannelDetailsCollection;
            // The collection is read as 1-based: with Count 2 the loop reads cameras[1] and
            // cameras[2].
            for (int i = 1; cameras != null && i <= cameras.Count; i++)
            {
                text += "\nCamera " + i + ": " + cameras[i].DisplayText + " " + cameras[i].VideoChannel;
            }
            label_Info.Text = text;
        }
    }
}
