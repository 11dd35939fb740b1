using System;
using System.Linq;
using System.Windows;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.Logic.Enumerations;
using System.Windows.Threading;
using System.Threading;

namespace ReadyNasMonitor
{
   /// <summary>
   /// Interactions logic for App.xaml
   /// This is the main entry point for this WPF application
   /// </summary>
   public partial class App : Application
   {
      #region singleton code to avoid running multiple instances
      private const string MUTEX_NAME = "ReadyNas Monitor";
      private Mutex mutex;

      #endregion

      /// <summary>
      /// Static Constructor
      /// </summary>
      static App()
      {
         //Init Dispatcher
         GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
      }

      /// <summary>
      /// On loading application we check that only one instance of the application
      /// is running if user has not requested multiple ones
      /// </summary>
      /// <param name="e"></param>
      protected override void OnStartup(StartupEventArgs e)
      {
         if (!ReadyNasMonitor.Properties.Settings.Default.AllowMultipleInstances)
         {
            // check if the process is already running
            try
            {
               // OpenExisting throws when no mutex of this name exists, and that exception is how
               // "no other instance" is detected.
               mutex = Mutex.OpenExisting(MUTEX_NAME);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
               mutex = null;
            }

            // no other instance running, create the mutex and run the application
            if (mutex == null)
            {
               // Created with initial ownership, so this process holds the mutex until OnExit
               // releases it.
               mutex = new Mutex(true, MUTEX_NAME);
               GC.KeepAlive(mutex);
            }
            // Another instance is running. Exit.
            else
            {
               // Only this process's handle is closed; the running instance keeps its mutex. The
               // field is nulled so OnExit does not release a mutex this process never owned.
               mutex.Close();
               mutex = null;
               MessageBox.Show("Application is already running. Only one instance allowed.");
               // Exit code 1 signals a refused start.
               this.Shutdown(1);
            }
         }

         //call base
         base.OnStartup(e);
      }

      /// <summary>
      /// On closing the application, we release mutex is it was created
      /// </summary>
      /// <param name="e"></param>
      protected override void OnExit(ExitEventArgs e)
      {
         //release any existing mutex to avoid running mutliple instances
         if (mutex != null)
            mutex.ReleaseMutex();

         //call base
         base.OnExit(e);
      }

      /// <summary>
      /// Handles unhandled exceptions in order to log them
      /// </summary>
      private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
      {
         // Logging failures are swallowed so the handler itself cannot throw.
         try
         {
            // Full trace is forced on just for this entry so the exception is logged in full, then
            // the user's setting is restored.
            bool oldFullTrace = Logger.FullTrace;
            if (!oldFullTrace)
               Logger.FullTrace = true;
            Logger.Append("Unhandled Exception", e.Exception, LogLevel.Error);
            Logger.FullTrace = oldFullTrace;
         }
         catch { }
         // Marking it handled keeps the application running instead of terminating.
         e.Handled = true;
         MessageBox.Show("An unhandled exception occurred.\nDebug message has been written in application log file.\nPlease report this error to support@monitor.example");
      }
   }
}
