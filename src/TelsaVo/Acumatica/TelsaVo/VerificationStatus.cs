/*
 * Groups two-letter string constants, one for each verification outcome, from active and inactive
 * to not found.
 */
using System.Web;

namespace TelsaVo
{
    public static class VerificationStatus
    {
        public const string Active = "AA";
        public const string Inactive = "II";
        public const string NotFound = "NF";
        public const string Undetermined = "UN";
        public const string MaxInstanceCount = "MX";
    }
}
