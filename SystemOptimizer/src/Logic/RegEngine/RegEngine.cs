using System;
using System.Configuration;
using System.Globalization;
using System.Net;
using intfs;
using SystemOptimizer.Helpers;

namespace SystemOptimizer.Logic.RegEngine
{
    /// <summary>
    /// Licence engine. Its state comes from the licence server's answers alone: it starts
    /// Unregistered, and only an answer sets the licence type and its end date.
    /// The server's address is the "ServerAddress" setting of the program's config file.
    /// Protocol (HTTP GET, one text line back):
    ///   {ServerAddress}license?serial={serial}&amp;hardware_id={id}&amp;v={version}  - a licence key
    ///   {ServerAddress}unregfull?hardware_id={id}&amp;v={version}  - this machine's full unregistered licence
    ///   answer: {LicenseCheckError} [{LicenseType} {valid till, yyyy-MM-dd}]
    /// </summary>
    public class RegEngine
    {
        public static string ServerAddress = ConfigurationManager.AppSettings["ServerAddress"];

        private static readonly object _lock = new object();
        private static RegEngine _instance;

        public LicenseType LicenseType { get; private set; }
        public DateTime ValidTill { get; private set; }

        /// <summary>
        /// Created on first use, which asks the server about the serial it last accepted or, with
        /// none stored, about this machine's full unregistered licence.
        /// </summary>
        public static RegEngine GetInstance()
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = new RegEngine();
                    if (Options.GetLicenseString() != "")
                        _instance.SetLicense(null);
                    else
                        _instance.SetUnregButFullLicense();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Null asks again about the serial stored after the server last accepted one.
        /// </summary>
        public LicenseCheckError SetLicense(string serial)
        {
            LicenseCheckError err = Ask("license?serial=" + Uri.EscapeDataString(serial ?? Options.GetLicenseString()) + "&");
            if (err == LicenseCheckError.VALID && serial != null)
                Options.SetLicenseString(serial);
            return err;
        }

        public LicenseCheckError SetUnregButFullLicense()
        {
            return Ask("unregfull?");
        }

        public bool IsRegistered()
        {
            return LicenseType == LicenseType.Registered;
        }

        public bool IsUnregistered()
        {
            return LicenseType == LicenseType.Unregistered;
        }

        public bool IsUnregisteredButFull()
        {
            return LicenseType == LicenseType.UnregisteredButFull;
        }

        public bool IsExipired()
        {
            return !IsUnregistered() && ValidTill < DateTime.Now;
        }

        /// <summary>
        /// Days left until ValidTill; null while no end date is known (unregistered).
        /// </summary>
        public int? GetLicenseExirationDayCount()
        {
            if (IsUnregistered())
                return null;
            return (ValidTill.Date - DateTime.Today).Days;
        }

        private LicenseCheckError Ask(string request)
        {
            string answer;
            try
            {
                using (var client = new WebClient())
                    answer = client.DownloadString(new Uri(ServerAddress + request + "hardware_id=" + Uri.EscapeDataString(Options.HardwareId)
                                                           + "&v=" + ProgramVersion.GetProgramVersion()));
            }
            catch (Exception e)
            {
                // An error status is the server's; anything else means no answer.
                return (e as WebException)?.Response != null ? LicenseCheckError.SERVER_ERROR : LicenseCheckError.CONNECTION_ERROR;
            }

            string[] parts = answer.Trim().Split(' ');
            LicenseCheckError err;
            if (!Enum.TryParse(parts[0], out err))
                return LicenseCheckError.SERVER_ERROR;
            if (parts.Length == 3)
            {
                LicenseType type;
                DateTime till;
                if (!Enum.TryParse(parts[1], out type) ||
                    !DateTime.TryParseExact(parts[2], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out till))
                    return LicenseCheckError.SERVER_ERROR;
                LicenseType = type;
                ValidTill = till;
            }
            return err;
        }
    }
}
