/*
 * Manages this machine's licences in the master file: it lists them, builds a request code from a
 * licence key, adds a licence entered by hand, read from a file or fetched online, and removes one
 * online or locally. Every add path ends in the private Add. Add decrypts the licence and
 * validates it through LicenseHandler against this machine's Ethernet addresses and device id. It
 * then stamps the dates and status, encrypts the licence again and saves it. Online calls first
 * sign in with getNonce to get a client id and secret, then call the API through a second client
 * built from them. Most failures come back as result objects carrying an error code and message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Dto;
using LicenseWebAPI.Local;

namespace LicenseClientCS
{
    /// <summary>
    /// Result of a call that gives back one value, such as a request code.
    /// </summary>
    internal class LicenseResult : IResult
    {
        /// <summary>
        /// The one value returned, such as a request code; it stays null with the parameterless
        /// constructor, which Failed uses.
        /// </summary>
        private string _Value;

        public LicenseResult()
        {
            // Starts out as success; Failed sets Error and ErrorMessage after construction.
            Error = (int)ErrorCode.Success;
            ErrorMessage = "OK";
        }

        public LicenseResult(string value) : this()
        {
            _Value = value;
        }

        public int Error { get; set; }
        public string ErrorMessage { get; set; }

        public string GetValue()
        {
            return _Value;
        }
    }

    /// <summary>
    /// The licences of this machine, kept in hta.lic (LicenseMasterFile): listed, activated by
    /// hand or from a licence file after the local checks of LicenseHandler, or activated and
    /// removed online through the licence web API at the given host.
    /// </summary>
    internal class LicenseController
    {
        /// <summary>
        /// Host and scheme of the licence API, used only by SignIn for the online calls.
        /// </summary>
        private readonly string _Host;
        private readonly string _UriScheme;

        public LicenseController(string host, string uriScheme)
        {
            _Host = host;
            _UriScheme = uriScheme;
        }

        /// <summary>
        /// Every licence of hta.lic for the product (all when productCode is empty), with the
        /// file's Created date and the counts by status. An entry that doesn't decrypt counts for
        /// nothing.
        /// </summary>
        public static LicenseEntireResource GetLicenses(string productCode)
        {
            // Each entry's licence is decrypted on its own below, so one damaged entry doesn't
            // stop the rest.
            LicenseMasterFile lics = LicenseMasterFile.Create();
            lics.Read();
            LicenseEntireResource resource = new LicenseEntireResource();
            resource.Created = lics.Created;
            foreach (LicenseFileInfo file in lics.ToList())
            {
                LicenseFileModel model = Decrypt(file.LicenseFile);
                // Skips entries that don't decrypt and, when productCode is not empty, entries for
                // other products.
                if (model == null || (!string.IsNullOrEmpty(productCode) && model.ProductCode != productCode))
                {
                    continue;
                }
                resource.Licenses.Add(ToInfoModel(file, model));
            }
            // Duplicates under LicenseInfoModelCompare are dropped before counting, so the counts
            // match the returned list.
            resource.Licenses = resource.Licenses.Distinct(new LicenseInfoModelCompare()).ToList();
            resource.Expired = resource.Licenses.Count(x => x.LicenseStatus == LicenseClientStatus.Expired.ToString());
            resource.Activated = resource.Licenses.Count(x => x.LicenseStatus == LicenseClientStatus.Activated.ToString());
            // Other is whatever is left: 5 licences with 2 Expired and 1 Activated give Other 2.
            resource.Other = resource.Licenses.Count - resource.Expired - resource.Activated;
            return resource;
        }

        /// <summary>
        /// The request code of this machine for a licence key.
        /// </summary>
        public LicenseResult GetRequestCode(string licenseKey)
        {
            LicenseHelper helper = new LicenseHelper();
            // Both a key that doesn't decode and a request code that can't be encoded give
            // TheInputStringIsNotValid.
            LicenseDecodeInfo licenseInfo = helper.DecodeLicenseKey(licenseKey);
            RequestInfo requestInfo = licenseInfo == null ? null : helper.EncodeRequestCode(licenseInfo);
            if (requestInfo == null)
            {
                return Failed<LicenseResult>(EmumLicenseError.TheInputStringIsNotValid);
            }
            return new LicenseResult(requestInfo.RequestCode);
        }

        /// <summary>
        /// Builds the licence model from the caller's key, request and activation codes, encrypts
        /// it the way a licence file is stored and passes it to Add for the same checks; product
        /// must not be null.
        /// </summary>
        public LicenseInfoResult ManualLicenseActive(string licenseKey, string requestCode, string activeCode, ProductInfoDto product)
        {
            LicenseFileModel model = new LicenseFileModel
            {
                LicenseKey = licenseKey,
                Product = new LicenseFileProduct { Name = product.Name, Title = product.Title, Description = product.Description },
                ProductCode = product.ProductCode,
                CreateDate = DateTime.UtcNow,
                RequestCode = requestCode,
                ActivationCode = activeCode,
            };
            return Add(SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, model.ToJson()), LicenseActiveMethod.Manual);
        }

        /// <summary>
        /// Adds a licence file (.enc: the encrypted licence as base64 text).
        /// </summary>
        public LicenseInfoResult LicenseFileAdd(string path)
        {
            // Trimming drops surrounding whitespace such as a trailing newline before decryption;
            // a missing or unreadable file throws from File.ReadAllText instead of returning a
            // result.
            return Add(File.ReadAllText(path).Trim(), LicenseActiveMethod.File);
        }

        public Task<LicenseInfoResult> LicenseActiveAsync(string licenseKey, string productCode)
        {
            // Runs on the thread pool because signing in and activating are both blocking HTTP
            // calls.
            return Task.Run(() =>
            {
                LicenseWebAPIClient client = SignIn(out IResult failure);
                if (client == null)
                {
                    // The sign-in result's error is returned through Failed in this call's result
                    // type.
                    return Failed<LicenseInfoResult>(failure);
                }
                // The request code is made locally from the key, so an invalid key stops here
                // before any activation call.
                LicenseResult request = GetRequestCode(licenseKey);
                if (request.Error != 0)
                {
                    return Failed<LicenseInfoResult>(request);
                }
                LicenseActiveResult active = client.LicenseActive(new LicenseActiveRequest { LicenseKey = licenseKey, RequestString = request.GetValue() });
                if (active.Error != 0 || active.LicenseActive == null || !active.LicenseActive.Any())
                {
                    return Failed<LicenseInfoResult>(active);
                }
                // Only the first licence file returned is kept, and it goes through the same local
                // checks as one entered by hand.
                return Add(active.LicenseActive.First().LicenseFile, LicenseActiveMethod.Internet);
            });
        }

        public Task<LicenseFileResult> LicenseRemoveAsync(string licenseKey)
        {
            return Task.Run(() =>
            {
                // Exact, case-sensitive match; Add stores keys upper-cased, so a lower-case key is
                // not found.
                LicenseFileInfo file = LicenseMasterFile.Create().FirstOrDefault(x => x.LicenseKey == licenseKey);
                LicenseFileModel model = file == null ? null : Decrypt(file.LicenseFile);
                // A missing entry or one that doesn't decrypt fails before signing in, because the
                // removal request needs its request and activation codes.
                if (model == null)
                {
                    return Failed<LicenseFileResult>(EmumLicenseError.TheLicenseKeyDoesNotExist);
                }
                LicenseWebAPIClient client = SignIn(out IResult failure);
                if (client == null)
                {
                    return Failed<LicenseFileResult>(failure);
                }
                LicenseFileResult result = client.LicenseRemove(new LicenseRemoveRequest { LicenseKey = licenseKey, RequestCode = model.RequestCode, ActivationCode = model.ActivationCode });
                // The local entry is deleted only when the server reports success; any other
                // result is returned and the entry stays.
                if (result.Error == 0)
                {
                    LicenseRemoveForce(licenseKey);
                }
                return result;
            });
        }

        /// <summary>
        /// Removes the licence from hta.lic without asking the licence web API.
        /// </summary>
        public void LicenseRemoveForce(string licenseKey)
        {
            LicenseMasterFile lics = LicenseMasterFile.Create();
            lics.Delete(licenseKey);
            lics.Save();
        }

        private LicenseWebAPIClient SignIn(out IResult failure)
        {
            // The first client has an empty client id, so Post sends no Authorization header; it
            // only asks for a nonce.
            GetNonceResult nonce = LicenseWebAPIClient.Create(_Host, "", "", LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, _UriScheme).getNonce();
            failure = nonce;
            // failure is set even on success, and callers read it only when null comes back.
            return nonce.Error != 0 ? null : LicenseWebAPIClient.Create(_Host, nonce.ClientId, nonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, _UriScheme);
        }

        /// <summary>
        /// Checks an encrypted licence as LicenseHandler does, then keeps it in hta.lic.
        /// </summary>
        private LicenseInfoResult Add(string licenseFile, LicenseActiveMethod method)
        {
            // Decrypt returns null instead of throwing, so a bad key, damaged text and an empty
            // body all give TheInputStringIsNotValid.
            LicenseFileModel model = Decrypt(licenseFile);
            if (model == null || string.IsNullOrWhiteSpace(model.LicenseKey))
            {
                return Failed<LicenseInfoResult>(EmumLicenseError.TheInputStringIsNotValid);
            }
            // The machine facts the licence is checked against: each Ethernet IPv4 address with
            // its MAC, plus the device id as SerialNumber.
            List<NameParameter> systemInfos = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
            systemInfos.Add(new NameParameter { Name = "SerialNumber", Value = System.Text.Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray()) });
            try
            {
                // A LicenseScriptException from validation is turned into a result below, and any
                // other exception goes to the caller; on success activeCode supplies the
                // activation and expiry dates.
                LicenseHandler.LicenseFileModelValidationEx(model, systemInfos, out LicenseDecodeInfo licenseInfo, out RequestCodeModel requestCode, out ActiveCodeDecodeInfo activeCode);
                model.ActivatedDate = activeCode.ActiveDate;
                model.ExpireDate = activeCode.ExpireDate;
                // The key is stored upper-case and the model is encrypted again with its dates
                // filled in. The status is Activated only when the expiry is later than now, so an
                // expiry equal to now counts as Expired.
                LicenseFileInfo file = new LicenseFileInfo
                {
                    LicenseKey = model.LicenseKey.ToUpper(),
                    ActiveMethod = method,
                    LicenseFile = SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, model.ToJson()),
                    LicenseStatus = (activeCode.ExpireDate > DateTime.UtcNow ? LicenseClientStatus.Activated : LicenseClientStatus.Expired).ToString(),
                };
                LicenseMasterFile lics = LicenseMasterFile.Create();
                lics.Add(file);
                lics.Save();
                return new LicenseInfoResult { LicenseInfo = ToInfoModel(file, model) };
            }
            catch (LicenseScriptException ex)
            {
                // Add refuses a key that is already kept with 857's message.
                LicenseInfoResult result = Failed<LicenseInfoResult>(ex.Message == LicenseErrorHelper.GetInstance().Message(857) ? EmumLicenseError.TheLicenseRoleAlreadyExists : EmumLicenseError.ActivationCannotBeCompleted);
                // The exception's own message replaces the description of the chosen code.
                result.ErrorMessage = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Any decryption or JSON failure gives null, and so does a blank decrypted body, so
        /// callers need only a null check.
        /// </summary>
        private static LicenseFileModel Decrypt(string licenseFile)
        {
            try
            {
                string body = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, licenseFile);
                return string.IsNullOrWhiteSpace(body) ? null : body.FromJson<LicenseFileModel>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// ExpireDate becomes yyyy-MM-dd text; if model is null, every field taken from it is null.
        /// </summary>
        private static LicenseInfoModel ToInfoModel(LicenseFileInfo file, LicenseFileModel model)
        {
            return new LicenseInfoModel
            {
                LicenseKey = file.LicenseKey,
                LicenseStatus = file.LicenseStatus,
                ActivatedDate = model?.ActivatedDate,
                ExpireDate = model?.ExpireDate?.ToString("yyyy-MM-dd"),
                Product = model?.Product,
                RequestCode = model?.RequestCode,
                ActivationCode = model?.ActivationCode,
            };
        }

        private static T Failed<T>(EmumLicenseError error) where T : IResult, new()
        {
            // The message is the error's enum name spelled out in words by LicenseErrorHelper.
            return new T { Error = (int)error, ErrorMessage = LicenseErrorHelper.GetInstance()[error].Description };
        }

        private static T Failed<T>(IResult failure) where T : IResult, new()
        {
            // Passes failure and a fresh T to Copy, so a failure from one call's result type can
            // be returned as another type.
            T result = new T();
            failure.Copy(result);
            return result;
        }
    }
}
