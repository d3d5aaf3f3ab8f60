/*
 * Stores a module's section choices as one multi-string registry value under the current user's
 * module-options key, named after the module type. Each entry is written as "SectionName,True" or
 * "SectionName,False"; Save writes that format and LoadOptions parses it back into a dictionary.
 */
using System.Collections.Generic;

namespace intfs
{
    public class ModuleOptionsKeeper
    {
        private ModuleType _moduleType;
        
        public ModuleOptionsKeeper(ModuleType moduleType)
        {
            _moduleType = moduleType;                        
        }        

        #region Public Methods
     
        /// <summary>
        /// Returns null when the key can't be opened or the value is missing or empty. Otherwise
        /// each entry splits at its first comma, so "Temp,True" gives Temp mapped to true. Entries
        /// without a comma are skipped, a repeated section name makes Add throw, and bOnlyChecked
        /// keeps only true entries.
        /// </summary>
        public Dictionary<string, bool> LoadOptions(bool bOnlyChecked = false)
        {
            Dictionary<string, bool> dictResult = null;
            string pathOptions = Options.GetModuleOptionsKeyPath();           
            Microsoft.Win32.RegistryKey rkModuleOptions = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(pathOptions);
            if (rkModuleOptions != null)
            {
                string[] saOptions = (string[])rkModuleOptions.GetValue(_moduleType.ToString());
                if (saOptions != null && saOptions.Length > 0)
                {
                    dictResult = new Dictionary<string, bool>();
                    foreach (string sOption in saOptions)
                    {
                        int iComma = sOption.IndexOf(@",");
                        if (iComma > -1)
                        {
                            string sSectionName = sOption.Substring(0, iComma);                               
                            string sbValue = sOption.Substring(iComma + 1);
                            // Reads the "True"/"False" text that Save writes; any other text makes
                            // Convert.ToBoolean throw a FormatException.
                            bool bValue = System.Convert.ToBoolean(sbValue);
                            if (!bOnlyChecked || bValue) // добавляем все, если bOnlyChecked = false, иначе - только с bValue == true
                            {
                                dictResult.Add(sSectionName, bValue);
                            }
                        }
                    }                    
                }
                rkModuleOptions.Close();
            }            

            return dictResult;
        }

        /// <summary>
        /// Rewrites the whole value each time, so sections missing from the dictionary are dropped;
        /// an empty dictionary stores an empty array, which LoadOptions returns as null.
        /// </summary>
        public bool Save(Dictionary<string, bool> lstOptions)
        {
            bool result = false;
            string pathOptions = Options.GetModuleOptionsKeyPath();
            Microsoft.Win32.RegistryKey rkModuleOptions = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(pathOptions);
            if (rkModuleOptions != null)
            {
                List<string> lstValues = new List<string>();
                foreach (KeyValuePair<string, bool> o in lstOptions)
                {
                    string sValue = o.Key + @"," + System.Convert.ToString(o.Value);
                    lstValues.Add(sValue);
                }

                rkModuleOptions.SetValue(_moduleType.ToString(), lstValues.ToArray(), Microsoft.Win32.RegistryValueKind.MultiString);
                result = true;
                rkModuleOptions.Close();
            }

            return result;
        }

        #endregion
    }
}
