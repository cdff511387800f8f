/*
 * Holds the user-facing licensing text for Acumatica: license status and license type labels, plus
 * error and result messages. The classes are marked PXLocalizable so the platform can translate
 * their constants, and Localize translates a message at runtime without adding a prefix.
 */
using PX.Common;
using PX.Data;

namespace TelsaVo
{
    public static class TX
    {
        /// <summary>
        /// Returns the localized translation of the given message without a prefix.
        /// </summary>
        /// <param name="text">The message to localize.</param>
        /// <returns>The localized message.</returns>
        public static string Localize(string text) => PXMessages.LocalizeFormatNoPrefix(text);

        /// <summary>
        /// PXLocalizable registers each string constant in this class as a translatable resource,
        /// so display code should pass these values through localization rather than hard-coding
        /// copies.
        /// </summary>
        [PXLocalizable]
        public static class LicenseStatus
        {

            public const string Active = "Active";


            public const string Inactive = "Inactive";

        }


        [PXLocalizable]
        public static class LicenseType
        {

            public const string Perpetual = "Perpetual";


            public const string Subscription = "Subscription";

        }



        /// <summary>
        /// The attribute takes the Prefix constant declared below, so the messages in this class
        /// are grouped under that prefix for translation.
        /// </summary>
        [PXLocalizable(Prefix)]
        public static class Messages
        {
            public const string Prefix = "CW";
            public const string Error = "Error";
            /// <summary>
            /// This is a compile-time concatenation that yields "Error: " followed by the sentence,
            /// so changing Error also changes this message.
            /// </summary>
            public const string NotInDemoError = Error + ": " + "Acumatica must be running in demo mode to run the product as a demo.";
            public const string Result = "Result";
            public const string InvalidLicense = "License is not valid.";
            public const string LicenseExperationDate = "License expiration date: ";
            public const string PerpetualLicense = "License is perpetual";
            public const string LicenseNotAvailable = "License not available.";
            public const string ProductWithActiveLicense = "There is already one active license type for this product";
            public const string WSInvalidCredentials = "Invalid credentials for licensing webservice.";
            public const string ContantAlviNix = "Contact Alvinix support at support@alvinix.example.";
            public const string ServerError = "An error has occurred.";
            public const string ServerMaxInstallationErrorCode = "ERR01";
        }


    }
}
