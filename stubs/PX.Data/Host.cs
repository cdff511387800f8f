// Stand-in for the Acumatica host (PX.Data, PX.Common): its own licence, its signed-in user and its
// messages. It is a licensed Acumatica instance that is not on trial, and nothing makes it a demo.
// It is not Acumatica's code.
using System;
using System.Collections.Generic;

namespace PX.Data
{
    public enum PXLicenseState
    {
        Valid,
        Trial
    }

    /// <summary>
    /// The licence of the Acumatica instance.
    /// </summary>
    public class PXLicense
    {
        internal PXLicense() { }

        public bool Licensed => true;
        public PXLicenseState State => PXLicenseState.Valid;
        /// <summary>
        /// The companies that run on trial.
        /// </summary>
        public ICollection<string> Trials => Array.Empty<string>();
        public string Version => typeof(PXLicense).Assembly.GetName().Version.ToString();
    }

    public static class PXLicenseHelper
    {
        public static PXLicense License { get; } = new PXLicense();
        /// <summary>
        /// The instance's own ID, for the life of the process as the database is.
        /// </summary>
        public static string InstallationID { get; } = Guid.NewGuid().ToString();
    }

    public static class PXLogin
    {
        /// <summary>
        /// The company of a login name written user@company.
        /// </summary>
        public static string ExtractCompany(string loginName)
        {
            int at = loginName.IndexOf('@');
            return at < 0 ? "" : loginName.Substring(at + 1);
        }
    }

    public static class PXMessages
    {
        /// <summary>
        /// The stand-in has one language: the text comes back as it is.
        /// </summary>
        public static string LocalizeFormatNoPrefix(string text) => text;
    }
}

namespace PX.Common
{
    public class PXLocalizableAttribute : Attribute
    {
        public PXLocalizableAttribute() { }
        public PXLocalizableAttribute(string prefix) { }
    }

    public class PXIdentity
    {
        public bool Authenticated { get; }
        public string IdentityName { get; }
    }

    public static class PXContext
    {
        /// <summary>
        /// The signed-in user: the stand-in host has no sign-in, so there is none.
        /// </summary>
        public static PXIdentity PXIdentity => null;
    }
}
