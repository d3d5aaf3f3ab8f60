/*
 * Shows the message-box window modally through several overloads that all build a
 * MessageBoxWindowVM and end in the view-model overload. That overload centres the window, keeps
 * it off the taskbar and makes ParentWindow its owner. It stores the window in OwnerWindow before
 * blocking until the window closes.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class MessageBoxDialogService : IDialogService<MessageBoxWindowVM>
    {
        public bool? ShowDialog()
        {
            // Overloads without a buttons argument default to the Yes/No layout.
            var model = new MessageBoxWindowVM(MessageBoxWindowVM.MessageBoxButtons.YesNo);
            return ShowDialog(model);
        }

        public bool? ShowDialog(Window parentWindow)
        {
            var model = new MessageBoxWindowVM(MessageBoxWindowVM.MessageBoxButtons.YesNo);
            model.ParentWindow = parentWindow;
            return ShowDialog(model);
        }

        public bool? ShowDialog(MessageBoxWindowVM viewModel)
        {
            var dialog = new MessageBoxWindow();
            dialog.DataContext = viewModel;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowInTaskbar = false;
            dialog.Owner = viewModel.ParentWindow;
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }

        /// <summary>
        /// Header, message and parent go in through an object initializer, and the buttons default
        /// to Yes/No when omitted.
        /// </summary>
        public bool? ShowDialog(string header, string message, Window parentWindow, MessageBoxWindowVM.MessageBoxButtons buttons = MessageBoxWindowVM.MessageBoxButtons.YesNo)
        {
            var model = new MessageBoxWindowVM(buttons)
                        {
                            Message = message, 
                            Header = header, 
                            ParentWindow = parentWindow
                        };
            return ShowDialog(model);
        }

        public bool? ShowDialog(string header, string message, Window parentWindow, string yesButtonTitle, string noButtonTitle)
        {
            // Custom button texts are offered only with the Yes/No layout, whose Yes and No labels
            // they replace.
            var model = new MessageBoxWindowVM(MessageBoxWindowVM.MessageBoxButtons.YesNo)
            {
                Message = message,
                Header = header,
                ParentWindow = parentWindow,
                YesButtonText = yesButtonTitle,
                NoButtonText = noButtonTitle
            };
            return ShowDialog(model);
        }
    }
}
