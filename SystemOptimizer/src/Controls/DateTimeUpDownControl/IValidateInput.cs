/*
 * CommitInput reports success as a bool, and failures are raised through InputValidationError.
 */
namespace SystemOptimizer.Controls.DateTimeUpDownControl
{
    public interface IValidateInput
    {
        event InputValidationErrorEventHandler InputValidationError;
        bool CommitInput();
    }
}
