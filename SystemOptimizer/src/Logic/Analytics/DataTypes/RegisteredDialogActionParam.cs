/*
 * Registration dialog outcomes numbered 1 to 3; the default 0 is unnamed.
 */
namespace SystemOptimizer.Logic.Analytics.DataTypes
{
    public enum RegisteredDialogActionParam
    {
        SuccessRegistration = 1,
        UnsuccessfullRegistration,
        WentToBuyPage,
    }
}
