/*
 * Runs a fixed list of registry-scanning sub-modules one after another and gathers what they
 * report into issue categories for this module. Start walks the array in order, opens a fresh
 * category for each enabled sub-module and passes itself to it as the callback. The sub-modules
 * then call SetProgress and ValueForDelete, which read the fields _mCurWorkingSubModule,
 * _mCurrentModuleProgress and _mCurCategory. A category joins the module's results only when its
 * first issue arrives, so a sub-module that finds nothing leaves no category behind.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using intfs;
using rf.SubModules;
using NLog;

namespace rf
{
    public class RegistryFixer : BaseModule, ISubModuleCallback
    {
        /// <summary>
        /// Index into _mArrSubmodules of the running sub-module. Start advances it after each one,
        /// so once the loop ends it equals the array length, which StopAnalyse and ValueForDelete
        /// guard against.
        /// </summary>
        private int _mCurWorkingSubModule;
        /// <summary>
        /// Part of the overall 0 to 100 percent already covered by finished sub-modules;
        /// SetProgress adds the running sub-module's share on top of it.
        /// </summary>
        private float _mCurrentModuleProgress;
        /// <summary>
        /// Category that ValueForDelete fills. Start replaces it only for enabled sub-modules, just
        /// before starting each one.
        /// </summary>
        private CategoryListIssues _mCurCategory;

        /// <summary>
        /// Static, so the same sub-module instances serve every RegistryFixer and every run. The
        /// order here is both the scan order and the order of the progress slices.
        /// </summary>
        private static SubModuleBase[] _mArrSubmodules 
            = { 
                  new RFAutoRunSM(),
                  new RFHelpFilesSM(),
                  new RFFontsSM(),
                  new RFDriversSM(),
                  new RFSharedDlls(),
                  new RFMuiCacheSM(),
                  new RFUnusedFilesExtSM(),
                  new RFOpenWithSM(),
                  new RFDefaultIconSM(),
                  new RFTypeLibSM(),
                  new RFAppPathSM(),
                  new RFInstallerSM(),
                  new RFObsoleteSoftwareSM(),
                  new RFServicesAndDriversSM(),
                  new RFSoundsSM(),
                  new RFActiveXSM()
              };

        /// <summary>
        /// Each sub-module's equal slice of 100 percent; with the 16 entries above this is 6.25.
        /// </summary>
        private static float _mProgressOnSubModule = 100.0f / _mArrSubmodules.Length;
        private static Logger _sLogger = LogManager.GetLogger("rf");

        #region IModule Members

        public override void StartAnalyse()
        {
            base.StartAnalyse();
            // Start runs on the calling thread, so this call returns only after every sub-module
            // has finished or the scan has stopped.
            this.Start();
        }

        public override ModuleType ModuleType
        {
            get { return ModuleType.RegistryFixer; }
        }

        public override void StopAnalyse()
        {
            // завершить текущий работающий процесс или если его нет - то завершить весь модуль
            base.StopAnalyse();
            // Only the current sub-module is flagged; after the last one there is none to flag.
            if (_mCurWorkingSubModule < _mArrSubmodules.Length)
                _mArrSubmodules[_mCurWorkingSubModule].SetStopped(true);
        }

        /// <summary>
        /// Loads the saved on/off switches, keyed by each sub-module's SubModuleAction. Any
        /// sub-module missing from them is added as enabled, and saved entries, including false
        /// ones, are kept. A null load yields a dictionary in which all are true. Start relies on
        /// every sub-module having an entry, because it indexes the result directly.
        /// </summary>
        public override Dictionary<string, bool> GetModuleOptions()
        {
            ModuleOptionsKeeper loader = new ModuleOptionsKeeper(ModuleType);
            Dictionary<string, bool> options = loader.LoadOptions(false);
            if (options == null)
            {
                options = new Dictionary<string, bool>();
            }

            foreach (SubModuleBase sm in _mArrSubmodules)
            {
                if (!options.ContainsKey(sm.SubModuleAction))
                {
                    options.Add(sm.SubModuleAction, true);
                }
            }

            return options;
        }

        #endregion

        #region ISubModuleCallback Members

        /// <summary>
        /// Maps a sub-module's own 0 to 100 percent onto the whole scan. Example: the third
        /// sub-module (index 2) at 40 percent gives 2 * 6.25 = 12.5 plus 6.25 * 40 / 100 = 2.5, so
        /// 15 is reported. The sum is truncated, not rounded.
        /// </summary>
        public void SetProgress(int progress)
        {
            // прогресс - это прогрес субмодуля только (в процентах)
            // переводим прогресс в общий прогресс с учетом доли субмодуля
            // и кол-ва субмодулей 
            // текущая доля субмодуля в прогрессе + кусочек приращения
            float progressIncrement = _mProgressOnSubModule * progress / 100.0f;
            _mCallback.SetProgress((int)(this._mCurrentModuleProgress + progressIncrement));
        }

        public void ValueForDelete(String root, String subkey, String valueName, Object valueValue, RegistryValueKind rvk)
        {             
            // если ни одна запись не найдена - добавляем категорию в модуль
            if ((Int64)_mCurCategory.GetCategoryParamValue(ModuleParam.IssuesCount) == 0)
            {
                // The category is registered with the module's results right before its first
                // issue is added, while its issue count is still zero. A category that never gets
                // an issue is never registered.
                this._moduleInfo2.AddCategoryListIssues(this._mCurCategory);
            }

            // если поле не задано - значит объект - это ключ
            // если задано - поле со значением - это логично
            EObjectType type = EObjectType.otRegistryValue;
			String valName = valueName;
            String path = root + @"\" + subkey;
            // Only null means a whole key; an empty value name is the key's default value and
            // stays a value. For a key, the joined path is split at its last backslash: root
            // HKEY_CLASSES_ROOT and subkey .xyz give the name .xyz and the path HKEY_CLASSES_ROOT.
            if (valueName == null)
            {
                type = EObjectType.otRegistryKey;
                int pos = path.LastIndexOf("\\");
                valName = path.Substring(pos + 1);
                path = path.Substring(0, pos);
            }
            
            ObjectForDelete object2Del = new ObjectForDelete(type, valName, path, 0, true, false, valueValue, rvk);
            
            this._mCurCategory.Add(object2Del);

            // Guarded because the index equals the array length once Start's loop has ended.
            if (this._mCurWorkingSubModule < _mArrSubmodules.Length)
            {
                String subModuleAction = _mArrSubmodules[this._mCurWorkingSubModule].SubModuleAction;
                _mCallback.NewIssue(subModuleAction, 0);
            }
        }

        /// <summary>
        /// Formats one debug line as name: root\subkey(value). A null value shows as null, and an
        /// empty value name shows as DefaultValue.
        /// </summary>
        private static void Log(String strSubModuleName, String root, string subkey, String value)
        {
            String val = "";
            if (value == null)
            {
                val = "null";
            }
            else if (value.Length == 0)
            {
                val = "DefaultValue";
            }
            else
            {
                val = value;
            }
            _sLogger.Debug(strSubModuleName + ": " + root + @"\" + subkey + @"(" + val + ")");
        }
        #endregion

        /// <summary>
        /// Resets progress and the index, then runs each enabled sub-module in array order. A
        /// StopException thrown out of a sub-module ends the loop, and results are saved whichever
        /// way the loop ends.
        /// </summary>
        private void Start()
        {
            this._mCurrentModuleProgress = 0;
            this._mCurWorkingSubModule = 0;
            // Every sub-module has an entry here, so the lookup below cannot miss a key.
            Dictionary<String, Boolean> options = this.GetModuleOptions();
            try
            {
                foreach (SubModuleBase sm in _mArrSubmodules)
                {
                    // A stop that the last sub-module did not see ends the scan here.
                    if (this.IsStopped())
                        break;
                    this._mCallback.SetCurrentOperation(sm.SubModuleAction);
                    // A disabled sub-module gets no category and is not started, but it still
                    // advances the index and progress below, so the bar moves past it.
                    if (options[sm.SubModuleAction])
                    {
                        _mCurCategory = new CategoryListIssues(sm.SubModuleAction, new List<ObjectForDelete>());
                        sm.Start(this);
                    }
                    this._mCurWorkingSubModule += 1;
                    this._mCurrentModuleProgress = this._mCurWorkingSubModule 
                        * _mProgressOnSubModule;
                    _mCallback.SetProgress((int)_mCurrentModuleProgress);
                }
            }
            catch (StopException) { }
            // Reached after both a normal end and a StopException, so partial results are saved as
            // well.
            this._moduleInfo2.Save();
            
            // IsStopped decides which closing callback fires; SetStarted(false) comes last in both
            // cases.
            if (this.IsStopped())
            {
                _mCallback.ModuleAnalyzingStopped();
            }
            else
            {
                _mCallback.ModuleAnalyzingFinished();
            }
            this.SetStarted(false);
        }
    }
}
