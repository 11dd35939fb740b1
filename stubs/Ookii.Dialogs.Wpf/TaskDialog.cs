// Stand-in for Ookii.Dialogs.Wpf's TaskDialog (not served by NuGet here).
// Only the members ReadyNasMonitor calls; the dialog is handed on to WPF's MessageBox.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Ookii.Dialogs.Wpf
{
    public enum ButtonType
    {
        Ok,
    }

    public enum TaskDialogIcon
    {
        Error,
    }

    /// <summary>
    /// A button of a task dialog (only OK exists, so its type is not kept).
    /// </summary>
    public class TaskDialogButton
    {
        public TaskDialogButton(ButtonType type)
        {
        }
    }

    /// <summary>
    /// A message dialog shown as a WPF message box with an OK button.
    /// </summary>
    public class TaskDialog
    {
        private readonly Collection<TaskDialogButton> buttons = new Collection<TaskDialogButton>();

        public bool AllowDialogCancellation { get; set; }

        public bool CenterParent { get; set; }

        public string Content { get; set; }

        public TaskDialogIcon MainIcon { get; set; }

        public string WindowTitle { get; set; }

        public Collection<TaskDialogButton> Buttons
        {
            get { return buttons; }
        }

        /// <summary>
        /// Shows the dialog, centered on the main window when CenterParent is set, and returns the button that closed it.
        /// </summary>
        public TaskDialogButton ShowDialog()
        {
            MessageBoxImage image = MainIcon == TaskDialogIcon.Error ? MessageBoxImage.Error : MessageBoxImage.None;
            Window owner = CenterParent && Application.Current != null ? Application.Current.MainWindow : null;
            if (owner != null)
            {
                MessageBox.Show(owner, Content, WindowTitle, MessageBoxButton.OK, image);
            }
            else
            {
                MessageBox.Show(Content, WindowTitle, MessageBoxButton.OK, image);
            }

            return buttons.FirstOrDefault();
        }
    }
}
