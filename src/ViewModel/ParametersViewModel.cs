/*
 * Exposes the application's default settings object as a property, together with two commands. One
 * restores every setting to its default and saves at once, and the other opens the log folder
 * through Logger.
 */
using ReadyNasMonitor.Logic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ReadyNasMonitor.ViewModel
{
    public class ParametersViewModel : ViewModelBase
    {
        public ParametersViewModel()
        {
            ResetCommand = new RelayCommand(resetParameters);
            OpenLogFolder = new RelayCommand(openLogFolder);
        }

        #region Properties

        public Properties.Settings Settings => Properties.Settings.Default;

        public RelayCommand ResetCommand { get; private set; }

        public RelayCommand OpenLogFolder { get; private set; }

        #endregion

        #region Private methods

        private void resetParameters()
        {
            // Reset changes only the in-memory values, and Save persists them so the defaults
            // survive a restart.
            Properties.Settings.Default.Reset();
            Properties.Settings.Default.Save();
        }

        private void openLogFolder()
        {
            Logger.OpenLogFolder();
        }

        #endregion
    }
}
