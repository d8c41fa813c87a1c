/*
 * Holds six footer strings that are set once in the constructor and never changed. No value is
 * checked, so null or empty strings pass through to whatever reads them.
 */
namespace Velbebex.Common.Types.Printing
{
    /// <summary>What a printed page's footer shows: the time, the maker, the program and the device.</summary>
    public sealed class PrintFooterComponents
    {
        public PrintFooterComponents(string timestamp, string companyName, string contactInformation,
            string applicationName, string applicationVersion, string deviceInformation)
        {
            Timestamp = timestamp;
            CompanyName = companyName;
            ContactInformation = contactInformation;
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
            DeviceInformation = deviceInformation;
        }

        /// <summary>
        /// Plain text given by the caller, not a DalDefinitions Timestamp.
        /// </summary>
        public string Timestamp { get; }

        public string CompanyName { get; }

        public string ContactInformation { get; }

        public string ApplicationName { get; }

        public string ApplicationVersion { get; }

        public string DeviceInformation { get; }
    }
}
