/*
 * Provides the shared lifecycle for analysis modules: a started flag and a stopped flag, each
 * guarded by its own lock, and a per-module ModuleInfo2. GetModuleInfo2 creates that ModuleInfo2
 * lazily by loading saved issues, and StartAnalyse replaces it with an empty, unloaded one.
 * Subclasses supply ModuleType and GetModuleOptions, while SetModuleOptions saves choices through
 * ModuleOptionsKeeper for the same type.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using intfs;

namespace intfs
{
    public abstract class BaseModule : IModule
    {
        #region Fields

        /// <summary>
        /// Both flags start false, so before the first StartAnalyse the module counts as neither
        /// started nor stopped.
        /// </summary>
        private bool _isStarted = false;
        private bool _isStopped = false;
        private object StopLocker = new object();
        private object StartLocker = new object();
        
        /// <summary>
        /// Модуль обратного вызова для оповещения о найденных неисправностях
        /// </summary>
        protected IModuleCallback _mCallback;
        protected ModuleInfo2 _moduleInfo2;        

        #endregion

        #region Properties

        public abstract ModuleType ModuleType {get;}        

        #endregion

        #region Public Methods

        /// <summary>
        /// Получить объект ModuleInfo, содержащий общую информацию о модуле.
        /// </summary>
        public ModuleInfo2 GetModuleInfo2()
        {
            if (_moduleInfo2 == null)
                _moduleInfo2 = new ModuleInfo2(ModuleType, true);
            return _moduleInfo2;
        }        
        

        public void SetModuleCallback(IModuleCallback callback)
        {
            _mCallback = callback;
        }

        #region Control Methods

        /// <summary>
        /// A second call while started returns early and keeps the current ModuleInfo2. The new
        /// info is built with needLoad false, so its GetModuleParamValue returns -1 until it is
        /// loaded.
        /// </summary>
        public virtual void StartAnalyse()
        {
            if (IsStarted()) return;
            SetStarted(true);
            SetStopped(false);
            _moduleInfo2 = new ModuleInfo2(ModuleType, false);
        }        
        
        /// <summary>
        /// Stopped is set before started is cleared, so between the two calls a reader can see both
        /// flags true.
        /// </summary>
        public virtual void StopAnalyse()
        {
            SetStopped(true);
            SetStarted(false);
        }

        public abstract Dictionary<string, bool> GetModuleOptions();

        public virtual bool SetModuleOptions(Dictionary<string, bool> dictOptions)
        {
            ModuleOptionsKeeper moKeeper = new ModuleOptionsKeeper(ModuleType);
            bool result = moKeeper.Save(dictOptions);
            return result;
        }

        protected void SetStopped(bool stopped)
        {
            lock (StopLocker)
            {
                _isStopped = stopped;
            }
        }

        protected bool IsStopped()
        {
            bool result = false;
            lock (StopLocker)
            {
                result = _isStopped;
            }

            return result;
        }

        protected bool IsStarted()
        {
            bool result = false;
            lock (StartLocker)
            {
                result = _isStarted;
            }

            return result;
        }

        protected void SetStarted(bool bflag)
        {
            lock (StartLocker)
            {
                _isStarted = bflag;
            }
        }

        #endregion

        #endregion
    }
}
