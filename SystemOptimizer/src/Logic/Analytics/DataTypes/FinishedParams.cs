/*
 * ByPressingStop is 1 and CompletellyFinished is 2; 0 has no name.
 */
namespace SystemOptimizer.Logic.Analytics.DataTypes
{
	public enum FinishedParams
	{
		ByPressingStop = 1,
		CompletellyFinished
	}
}
