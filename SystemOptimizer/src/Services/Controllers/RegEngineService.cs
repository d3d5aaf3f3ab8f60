/*
 * Static helpers around the RegEngine singleton: apply a serial and return its check result, copy
 * the license type and end date into the main window's registration state, and report whether the
 * license type allows cleaning.
 */
using System.Windows;
using System.Windows.Threading;

using ModuleType = intfs.ModuleType;

using ModuleInfo = intfs.ModuleInfo2;

using SystemOptimizer.ViewModel;

using SystemOptimizer.Helpers;

using SystemOptimizer.Logic.RegEngine;
using SystemOptimizer.Logic;

namespace SystemOptimizer.Services.Controllers {
    public class RegEngineService {
        private static RegEngineService _instance;
        /// <summary>
        /// Created on first read and reused afterwards; the private constructor keeps other code
        /// from making more.
        /// </summary>
        public static RegEngineService Instance {
            get {
                if (_instance == null) {
                    _instance = new RegEngineService();
                }
                return _instance;
            }
        }


        public static LicenseCheckError SetLicense(string serial) {
            LicenseCheckError err = RegEngine.GetInstance().SetLicense(serial);
            return err;
        }

        /// <summary>
        /// A passed view model replaces App.MainWindowVm before the update; with the default null,
        /// App.MainWindowVm must already be set, or the property access throws.
        /// </summary>
        public static void SetLicenseTypeToMainForm(MainWindowVM mainWindowVm = null) {
            LicenseType lt = RegEngine.GetInstance().LicenseType;
            if(mainWindowVm != null) {
                App.MainWindowVm = mainWindowVm;
            }
            App.MainWindowVm.RegistrationState.EndDate = RegEngine.GetInstance().ValidTill;
            App.MainWindowVm.RegistrationState.State = lt;
        }

        /// <summary>
        /// Only Registered and UnregisteredButFull give true; every other license type gives false.
        /// </summary>
        public static bool IsLicenseSutableForCleaning() {
            RegEngine regEngine = RegEngine.GetInstance();
            LicenseType lt = regEngine.LicenseType;
            bool suitable = false;
            if (lt == LicenseType.Registered  ||  lt == LicenseType.UnregisteredButFull) {
                suitable = true;
            } else {
                suitable = false;
            }
           return suitable;
        }

        private RegEngineService() {
        }
    }
}
