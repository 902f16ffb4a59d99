using System.Runtime.InteropServices;
using System.Windows.Forms;
using SymCamera;
using SymConfig;

namespace QUARIRIA.ZallaRio.ConfigPages
{
    /// <summary>
    /// Shows the camera's channel, name, server address and online status.
    /// </summary>
    [Guid("878731E3-C52B-484D-893F-A775507B8ED1")]
    [ProgId("QUARIRIA.ZallaRio.ConfigPages.CameraInfoPage")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CameraInfoPage : ManagedControl
    {
        private readonly Label label_Info = new Label { Dock = DockStyle.Fill };

        public CameraInfoPage()
            : base(Resources.CameraInfoTab)
        {
            // Each page sets its own id. The licence page uses "2".
            m_configPageId = "1";
            Controls.Add(label_Info);
        }

        protected override void LoadPage()
        {
            base.LoadPage();
            // Each interface is optional, and its lines appear only when the object implements it.
            // An object with none of them leaves the label empty.
            IVideoChannelDetails details = ConfigurableObject as IVideoChannelDetails;
            IIPConnectionSettings settings = ConfigurableObject as IIPConnectionSettings;
            IOnlineStatusProvider status = ConfigurableObject as IOnlineStatusProvider;
            // Lines are joined with "\n", which the Label shows as line breaks.
            label_Info.Text = (details == null ? "" : "Camera: " + details.DisplayText + "\nChannel: " + details.VideoChannel)
                + (settings == null ? "" : "\nAddress: " + settings.IPAddress)
                + (status == null ? "" : "\nStatus: " + status.OnlineStatus);
        }
    }
}
