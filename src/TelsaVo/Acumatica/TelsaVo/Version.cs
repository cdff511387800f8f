/*
 * Holds the package name and version as compile-time string constants.
 */
using System; 
using System.Web;

namespace TelsaVo
{
    public static class Version
    {
        public const string PkgName = "CWLicense";
        public const string PkgVersion = "22R2.1.002.0001";
    }
}
