namespace SystemOptimizer.Logic.Scanner
{
    using intfs;

    /// <summary>
    /// Receives scan progress and results. Total progress and module progress are separate values,
    /// each in 0..100.
    /// </summary>
    public interface IScannerCallback
    {
        void ScanFinished();
        void ScanStopped();
        /// <summary>
        /// можно использоваться отдельно, а можно в пределах модуля
        /// </summary>
        /// <param name="progress">0..100</param>
        void SetTotalProgress(int progress);
        /// <summary>
        /// только в пределах одного модуля ModuleType
        /// </summary>
        /// <param name="progress">0..100</param>
        void SetModuleProgress(int progress);

        void ChangeModule(ModuleType moduleType);

        void ChangeOperation(string moduleOperation);
        void SetModuleIssuesCount(ModuleType mt, int issuesCnt);
        void SetModuleSize(ModuleType mt, long size);
        void SetTotalIssuesCount(int issuesCnt);
        void SetTotalSize(long size);
        /// <summary>
        /// по умолчанию добавляется новый параметр, но если такой параметр уже есть, то он редактируется
        /// </summary>
        /// <returns>количество проблем в категории</returns>
        int AddNewIssue(ModuleType moduleType = ModuleType.None, string categoryName = "", long size = -1, bool checkthread = true);
    }
}
