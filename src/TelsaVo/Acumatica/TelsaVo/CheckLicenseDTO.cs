/*
 * Holds six settable string properties that carry a license key together with installation,
 * version, URL and info values for a license check.
 */
using System.Web;

namespace TelsaVo
{
    /// <summary>
    /// Referenced for checking products licenses
    /// </summary>
    public class CheckLicenseDTO
    {
        public string LicenseKey { get; set; } 
        public string InstallationID { get; set; }
        public string AcuVer { get; set; }
        public string URL { get; set; }
        public string ProdVer { get; set; }
        public string Info { get; set; } 
    }
}
