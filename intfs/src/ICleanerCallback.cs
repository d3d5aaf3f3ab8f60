/*
 * Declares notifications for a cleanup run: fixed or failed issues per category, total and
 * per-module progress, module and operation changes, and finish or stop.
 */
namespace intfs
{
    public interface ICleanerCallback
    {
        void IssueFixed(ModuleType moduleType, string strCategory, long size);
        void IssueFixedError(ModuleType moduleType, string strCategory);
        void SetTotalProgress(int progress);
        void SetModuleProgress(int progress);
        void ChangeModule(ModuleType moduleType);
        void ChangeOperation(string moduleOperation);
        void CleanupFinished();
        void CleanupStopped();
    }
}
