/*
 * Orders problem severity from None to Highest; None is 0, the default value.
 */
using System;

namespace intfs
{
    [Serializable]
    public enum ProblemLevel
    {
        None,
        Lowest,
        Low,
        Medium,
        High,
        Highest
    }
}
