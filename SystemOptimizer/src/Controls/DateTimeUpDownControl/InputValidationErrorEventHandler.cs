/*
 * The handler signature for the InputValidationError event declared by IValidateInput.
 */
namespace SystemOptimizer.Controls.DateTimeUpDownControl
{
    public delegate void InputValidationErrorEventHandler(object sender, InputValidationErrorEventArgs e);
}
