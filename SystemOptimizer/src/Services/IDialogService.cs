/*
 * Both overloads return a nullable bool; one of them takes a view model of type T.
 */
namespace SystemOptimizer.Services
{
    public interface IDialogService<T>
    {
        bool? ShowDialog();
        bool? ShowDialog(T viewModel);
    }
}
