using System.Windows.Forms;
using LicenseWebAPI.Controllers.Models;

namespace QUARIRIA.ZallaRio.ConfigPages
{
    /// <summary>
    /// The details of one licence: key, product, status, dates and codes.
    /// </summary>
    public class LicenseDetailDlg : Form
    {
        private readonly Label label_Detail = new Label { Dock = DockStyle.Fill };

        public LicenseDetailDlg()
        {
            Text = "License";
            Controls.Add(label_Detail);
        }

        /// <summary>
        /// Write-only. The value is read without a null check, so it must not be null. Each set
        /// rewrites the whole label.
        /// </summary>
        public LicenseInfoModel LicenseInfo
        {
            set
            {
                // Dates are formatted with the current culture.
                label_Detail.Text = string.Format("Key: {0}\nProduct: {1}\nStatus: {2}\nActivated: {3}\nExpires: {4}\nRequest code: {5}\nActivation code: {6}",
                    value.LicenseKey, value.Product, value.LicenseStatus, value.ActivatedDate, value.ExpireDate, value.RequestCode, value.ActivationCode);
            }
        }
    }
}
