/*
 * Values start at 1, so the default 0 matches no named member.
 */
namespace SystemOptimizer.Logic.Analytics.DataTypes
{
	public enum DetailedScanStatsDialogClosedParam
	{
		JustClose = 1, // закрыли простым крестиком
		WithStartCleaner = 2
	}
}
