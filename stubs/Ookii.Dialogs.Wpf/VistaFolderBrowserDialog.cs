// Stand-in for Ookii.Dialogs.Wpf's VistaFolderBrowserDialog (not served by NuGet here).
// Only the members ReadyNasMonitor calls; the dialog is handed on to Windows Forms' FolderBrowserDialog.
namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// Lets the user pick a folder.
    /// </summary>
    public class VistaFolderBrowserDialog
    {
        public string Description { get; set; }

        public string SelectedPath { get; set; }

        public bool UseDescriptionForTitle { get; set; }

        /// <summary>
        /// Shows the dialog; true when the user chose a folder, which is then in SelectedPath.
        /// </summary>
        public bool? ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = Description;
                dialog.SelectedPath = SelectedPath;
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }

                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
