/*
 * Carries license lookup data as settable properties: string identifiers and versions plus a
 * status, an end date and instance counts.
 */
using System; 
using System.Web;

namespace TelsaVo
{
    /// <summary>
    /// Referenced for getting a product license if it exists and is valid
    /// </summary>
    public class SYNERIOLicenseInfo
    {
        public string CustomerCD{ get; set; }
        public string LicenseProductCD { get; set; }
        public string LicenseKey { get; set; }
        public string LogVer { get; set; }
        public string InstanceID { get; set; }
        public string URL { get; set; }
        public string AcuVer { get; set; }
        public string ProdVer { get; set; }
        public string Info { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Nullable, so an unset end date stays null instead of defaulting to DateTime.MinValue.
        /// </summary>
        public DateTime? LicenseEndDate { get; set; }
        public string LicenseType { get; set; }
        /// <summary>
        /// Both counts are nullable ints, so either one can stay null independently of the other.
        /// </summary>
        public int? CurInstanceCount { get; set; }
        public int? MaxInstanceCount { get; set; }
    }
}
