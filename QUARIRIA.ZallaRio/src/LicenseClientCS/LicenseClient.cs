/*
 * Decides whether the product counts as expired, using the license list and creation time that
 * LicenseController returns for SymmetryApp.ProductCode.
 */
using System;
using LicenseWebAPI;
using LicenseWebAPI.Controllers.Models;
using System.Timers;
using static System.Net.Mime.MediaTypeNames;
using System.Runtime.CompilerServices;
using LicenseWebAPI.Local;

namespace LicenseClientCS
{
    class LicenseClient
    {
        #region Methods
        public static Boolean IsExpired()
        {
            Boolean result = true;
            var res = LicenseController.GetLicenses(SymmetryApp.ProductCode);
            // With no licenses the demo period applies, and a record created today is never
            // expired. Otherwise it stays valid while Created plus DemoMaxDays is still ahead:
            // created 10 days ago with 30 days is valid, and 31 days ago is expired.
            if (res.Licenses.Count == 0)
            {
                if (res.Created.Date != DateTime.UtcNow.Date)
                {
                    if (res.Created.AddDays(LicenseClientDefine.DemoMaxDays) > DateTime.UtcNow)
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            else if (res.Licenses.Count == res.Expired)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }
        #endregion
    }
}
