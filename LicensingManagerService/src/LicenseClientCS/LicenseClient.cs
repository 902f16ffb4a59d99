/*
 * Decides whether licensing has lapsed, using the license data that LicenseController.GetLicenses
 * returns for an empty string and the day limit from LicenseClientDefine.
 */
namespace LicenseClientCS {
    using System;
    class LicenseClient {
        public LicenseClient() {
        }
        /// <summary>
        /// With no licenses it returns false on the UTC day of Created, or while Created plus
        /// DemoMaxDays (30) is still ahead of UtcNow; with licenses it returns true only when
        /// Expired equals their count.
        /// </summary>
        public static bool IsExpired() {
            bool result = true;
            var license = LicenseController.GetLicenses("");

            if(license.Licenses.Count == 0) {
                if(license.Created.Date != DateTime.UtcNow.Date) {
                    if (license.Created.AddDays(LicenseClientDefine.DemoMaxDays) > DateTime.UtcNow) {
                        result = false;
                    }
                } else {
                    result = false;
                }
            } else {
                if (license.Licenses.Count == license.Expired) {
                    result = true;
                } else {
                    result = false;
                }
            }

            return result;
        }
    }
}
