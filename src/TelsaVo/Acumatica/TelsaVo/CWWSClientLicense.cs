/*
 * Talks to a remote licensing service over REST endpoints with a session cookie. Login posts fixed
 * credentials to the auth endpoint and keeps the returned cookies in a container that every later
 * request from the same instance shares. FindLicense queries the customer's licenses, writes this
 * installation's ID into the matching license with a PUT, and turns the service's reply into a
 * SYNERIOCustomerLicense. FindLicense calls Logout when it finishes, whatever the outcome. IsDemo
 * checks only the local platform license and never contacts the service.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using PX.Data;
using PX.Common;

namespace TelsaVo
{
    /// <summary>
    /// Client Telsavo WS - v1
    /// </summary>
    public class CWWSClientLicense{

        /// <summary>
        /// Shared by Login, Logout and the HttpClient handler in FindLicense, so the session cookie
        /// from Login authenticates the later calls.
        /// </summary>
        private CookieContainer Cookies;
        private LoginInfo LInfo;
        
        /// <summary>
        /// Licensing webservice URL.
        /// </summary>
        private static string _URL => Environment.GetEnvironmentVariable("CW_LICENSING_URL") ?? "https://activation.vendor.example";
        /// <summary>
        /// Username for login in licensing webservice
        /// </summary>
        private const string _USERNAME = "CALicenseActivation";
        /// <summary>
        /// Password for login in licensing webservice
        /// </summary>
        private const string _PASSWORD = "<PASSWORD>";
        /// <summary>
        /// Constant default company for login in licensing webservice
        /// </summary>
        private const string _COMPANY = "Live CA";
        /// <summary>
        /// Constant default branch for login in licensing webservice
        /// </summary>
        private const string _BRANCH = "MAIN";
        /// <summary>
        /// Constant default user licenses url relative to licensing webservice
        /// </summary>
        private const string _USER_LICENSES_URL = "/entity/Licenses/18.200.001/UserLicenses";
    

        /// <summary>
        /// Exception thor when invalid credentiasl login in licensing webservice
        /// </summary>
        [Serializable()]
        public class InvalidCredentialsException : System.Exception
        {
            /// <summary>
            /// Thrown by Login when the error body contains the invalid-credentials text;
            /// CWLicensingMaint rethrows it instead of treating it as an outage.
            /// </summary>
            public InvalidCredentialsException(){}
            public InvalidCredentialsException(string message) : base(message) {}          
        }

        /// <summary>
        /// Constant error invalid credentials in licensing webservice
        /// </summary>
        private const string _ERROR_INVALID_CREDENTIALS = "Invalid credentials";

        /// <summary>
        /// Login information in license websevice
        /// </summary>
        public class LoginInfo
        {
             /// <summary>
             /// Property names are serialized as written, so they become the JSON field names of
             /// the login request.
             /// </summary>
             public string name { get; set; }
             public string password { get; set; }
             public string company { get; set; }
             public string branch { get; set; }
        }

        /// <summary>
        /// License data return by webservice
        /// </summary>
        public class RValue
        {
            /// <summary>
            /// The service wraps each field in an object with a value member, and this type maps
            /// that shape.
            /// </summary>
            public string value;
        }

        public class RLicenseRow
        {
            /// <summary>
            /// FindLicense reads ProductID, Status, LicenseKey, the plan dates and the counts from
            /// these fields, and writes InstanceID before sending the row back.
            /// </summary>
            public RValue Customer;
            public RValue InventoryID;
            public RValue ProductID;
            public RValue LicenseType;
            public RValue LicenseStartDate;
            public RValue CurrentPlanStartDate;
            public RValue CurrentPlanEndDate;
            public RValue Status;
            public RValue EndUser;
            public RValue Reseller;
            public RValue Distributor;
            public RValue LicenseKey;
            public RValue InstanceCount;
            public RValue MaxInstances;
            public RValue InstanceID;
        }

        /// <summary>
        /// Customer license returb by webservice
        /// </summary>
        public class RCustomerLicenseRow
        {
            public RValue EndUser;
            /// <summary>
            /// Filled because the query expands Licenses; FindLicense searches this list for the
            /// product.
            /// </summary>
            public List<RLicenseRow> Licenses;
            public RValue PopUpNoteText;
        }

        /// <summary>
        /// Message returned from webservice
        /// </summary>
        public class ServerMessage
        {
           /// <summary>
           /// Read from a 500 reply in FindLicense; only the generic error Message combined with an
           /// ExceptionMessage containing ERR01 is passed on to the caller.
           /// </summary>
           public string Message;
           public string ExceptionMessage;
        }

        public CWWSClientLicense()
        {
            // Each instance starts with an empty cookie container, so it has no session until
            // Login runs.
            Cookies = new CookieContainer();                            
            LInfo = new LoginInfo() { name = _USERNAME, password = _PASSWORD, company = _COMPANY, branch = _BRANCH };
        }

        /// <summary>
        /// Login to webservice
        /// </summary>
        public void Login()
        {                        
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(_URL.Trim() + "/entity/auth/login");
            httpWebRequest.CookieContainer = Cookies;

            string loginInfoJson = JsonConvert.SerializeObject(LInfo);

            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.ContentLength = loginInfoJson.Length;
            using (var streamWriter = httpWebRequest.GetRequestStream())
            {                
                using (var sw = new StreamWriter(streamWriter, Encoding.ASCII))
                {
                    sw.Write(loginInfoJson);                    
                }
            }         
            try
            {               
                //Call the webservice
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                //Add the cookie  - JSESSION
                foreach (Cookie cookie in httpResponse.Cookies)
                {
                    // Copies the response cookies into the shared container for the later
                    // requests.
                    Cookies.Add(cookie);
                }            
            }
            catch (WebException webex)
            {               
                // On failure the error body is read, with Stream.Null used when GetResponseStream
                // returns null, and the session is ended; body text containing the
                // invalid-credentials marker becomes InvalidCredentialsException, anything else
                // rethrows the WebException, which CheckLicense treats as the service being down.
                using (var errorResponse = webex.Response.GetResponseStream() ?? Stream.Null)
                using (var readerError = new StreamReader(errorResponse))
                {
                    var error = readerError.ReadToEnd();
                    Logout();
                    if (error.Contains(_ERROR_INVALID_CREDENTIALS))
                    {
                        throw new InvalidCredentialsException("Invalid credentials for licensing webservice.Contact Alvinix support at support@vendor.example.");
                    }
                    else
                    {
                        throw webex;
                    }                    
                }
            }
        }

        /// <summary>
        /// Logout from webservice
        /// </summary>
        public void Logout()
        {
            // Posts an empty body with the shared cookies to the logout path; a WebException is
            // ignored, so a failed or repeated logout does not disturb the caller.
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(_URL.Trim() + "/entity/auth/logout");
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Accept = "application/json";
            httpWebRequest.ContentLength = 0;
            httpWebRequest.CookieContainer = Cookies;

            try
            {
                WebResponse response = httpWebRequest.GetResponse();                
            }
            catch (WebException)
            {                            
            }
        }

        /// <summary>
        /// Find available license from a customer foro productid
        /// </summary>
        /// <param name="customerCode"></param>
        /// <param name="productCode"></param>
        /// <returns>Tuple with license and message error</returns>
        public (SYNERIOCustomerLicense, string) FindLicense(string customerCode, string productCode)
        {
            // Returns (license, message): the license is null when no active keyed license for the
            // product is found, the PUT fails or any exception occurs, and the message stays empty
            // unless the service reports ERR01.
            System.String retErrorLicense = "";
            var handler = new HttpClientHandler();
            handler.UseCookies = true;
            handler.CookieContainer = Cookies;
            var myHttpClient = new HttpClient(handler);
            SYNERIOCustomerLicense returnLicense = null;
            string urlFilter = _URL.Trim() + _USER_LICENSES_URL;
            urlFilter += "?$expand=Licenses";
            // The customer code is quoted for OData by doubling single quotes and is then
            // URL-escaped; a null code filters on an empty string. Example: ab'c becomes ab''c
            // before escaping.
            urlFilter = urlFilter + "&$filter=EndUser eq '" + Uri.EscapeDataString((customerCode ?? "").Replace("'", "''")) + "'";
            Uri requestUri = new Uri(urlFilter.Trim());

            try
            {
                HttpResponseMessage result = myHttpClient.GetAsync(requestUri).Result;

                if (result.IsSuccessStatusCode)
                {
                    string resultContent = result.Content.ReadAsStringAsync().Result;
                    List<RCustomerLicenseRow> retLicense = JsonConvert.DeserializeObject<List<RCustomerLicenseRow>>(resultContent);

                    if (retLicense.Count == 0)
                    {
                        returnLicense = null;
                    }
                    else
                    {
                        foreach (RCustomerLicenseRow row in retLicense)
                        {
                            //Must be active license and product
                            RLicenseRow retLicenseLocal = row.Licenses.Find(
                                x => (x.ProductID.value == productCode) &&
                                (x.Status.value == "Active") &&
                                (!String.IsNullOrEmpty(x.LicenseKey.value))
                            );
                            //return from webservice
                            if (retLicenseLocal != null)
                            {
                                // The installation ID is written into the chosen license, and the
                                // whole end-user row is sent back with PUT to the same URL, query
                                // string included.
                                retLicenseLocal.InstanceID.value = PXLicenseHelper.InstallationID;
                                string resultTextRow = JsonConvert.SerializeObject(row);

                                HttpContent resultRowContent = new StringContent(resultTextRow, Encoding.UTF8, "application/json");

                                result = myHttpClient.PutAsync(requestUri, resultRowContent).Result;
                                if (result.IsSuccessStatusCode)
                                {
                                    resultContent = result.Content.ReadAsStringAsync().Result;
                                    // The reply must be for the same end user and still hold an
                                    // active license for the product; its values, not the ones
                                    // sent, form the result, and the loop stops at this row
                                    // whether or not such a license is found.
                                    RCustomerLicenseRow retUpdatedRow = JsonConvert.DeserializeObject<RCustomerLicenseRow>(resultContent);

                                    //Must be same endUser license
                                    if (retUpdatedRow.EndUser.value == row.EndUser.value)
                                    {
                                        //Must be same productid and active
                                        RLicenseRow retLicenseLocalUpdated = retUpdatedRow.Licenses.Find(
                                            x => (x.ProductID.value == retLicenseLocal.ProductID.value) &&
                                            (x.Status.value == "Active")
                                        );
                                        if (retLicenseLocalUpdated != null)
                                        {
                                            // Plan dates are parsed with DateTime.Parse under the
                                            // current culture; a missing value stays null.
                                            SYNERIOCustomerLicense retValueLicense = new SYNERIOCustomerLicense()
                                            {
                                                Customer = retLicenseLocalUpdated.Customer.value,
                                                ProductID = retLicenseLocalUpdated.ProductID.value,
                                                InventoryID = retLicenseLocalUpdated.InventoryID.value,
                                                LicenseType = retLicenseLocalUpdated.LicenseType.value,
                                                CurrentPlanStartDate = (retLicenseLocalUpdated.CurrentPlanStartDate.value != null) ? DateTime.Parse(retLicenseLocalUpdated.CurrentPlanStartDate.value) : (DateTime?)null,
                                                CurrentPlanEndDate = (retLicenseLocalUpdated.CurrentPlanEndDate.value != null) ? DateTime.Parse(retLicenseLocalUpdated.CurrentPlanEndDate.value) : (DateTime?)null,
                                                LicenseKey = retLicenseLocalUpdated.LicenseKey.value,
                                                InstanceCount = retLicenseLocalUpdated.InstanceCount.value,
                                                MaxInstances = retLicenseLocalUpdated.MaxInstances.value
                                            };
                                            returnLicense = retValueLicense;
                                        }
                                        else
                                        {
                                            returnLicense = null;
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    // A failed PUT does not stop the loop; a 500 reply carrying
                                    // ERR01 also records its message with a support note appended.
                                    if (result.StatusCode == HttpStatusCode.InternalServerError)
                                    {
                                        resultContent = result.Content.ReadAsStringAsync().Result;
                                        ServerMessage mess = JsonConvert.DeserializeObject<ServerMessage>(resultContent);
                                        if (mess.Message == "An error has occurred." && mess.ExceptionMessage.Contains("ERR01")){
                                            retErrorLicense = mess.ExceptionMessage + "Contact Alvinix support at support@vendor.example.";
                                        }
                                        returnLicense = null;    
                                    }
                                }
                            }
                            else
                            {
                                returnLicense = null;
                            }
                        }
                    }
                }
            }
            catch (Exception){
                // Any exception, JSON or date parsing errors included, yields a null license while
                // keeping any message already collected.
                returnLicense = null;
            }
            finally
            {
                // Logout runs on every path, so the session does not outlast one lookup.
                Logout();
            }
            return (returnLicense, retErrorLicense);
        }

        /// <summary>
        /// Detecte if demo instance
        /// </summary>
        /// <returns></returns>
        public bool IsDemo()
        {
            // An unlicensed platform counts as demo; a licensed trial counts as demo only when the
            // signed-in user's company, taken from the identity name, is among the license's trial
            // companies, and without an authenticated identity a trial does not count as demo.
            bool isdemo = false;
            PXLicense currentLicense = PXLicenseHelper.License;

            isdemo = !currentLicense.Licensed;

            if (!isdemo && currentLicense.State == PXLicenseState.Trial)
            {
                var idenity = PXContext.PXIdentity;
                if (idenity != null && idenity.Authenticated)
                {
                    string demoCompany = PXLogin.ExtractCompany(idenity.IdentityName);

                    if (currentLicense.Trials.Contains(demoCompany))
                    {
                        isdemo = true;
                    }
                }
            }

            return isdemo;
        }

        private string GetInstallationID()
        {
            // Returns an empty string when the platform reports no installation ID.
            return PXLicenseHelper.InstallationID ?? "";
        }

        private string GetVersion()
        {
            return PXLicenseHelper.License.Version ?? "";
        }
    }
}
