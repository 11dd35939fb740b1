namespace ReadyNasMonitor.ViewModel
{
   /// <summary>
   /// Holds the view models of the application; App.xaml declares it as the resource "Locator"
   /// so that the views can bind to it.
   /// </summary>
   public class ViewModelLocator
   {
      private static MainViewModel main;
      private static ParametersViewModel parameters;

      /// <summary>
      /// The main view model, created on first use
      /// </summary>
      public static MainViewModel MainStatic
      {
         get
         {
            if (main == null)
               main = new MainViewModel();

            return main;
         }
      }

      /// <summary>
      /// The main view model, for the bindings
      /// </summary>
      public MainViewModel Main
      {
         get { return MainStatic; }
      }

      /// <summary>
      /// The view model of the parameters window, created on first use
      /// </summary>
      public ParametersViewModel Parameters
      {
         get
         {
            if (parameters == null)
               parameters = new ParametersViewModel();

            return parameters;
         }
      }

      /// <summary>
      /// Ends the view model of the parameters window
      /// </summary>
      public static void ClearParameters()
      {
         if (parameters == null)
            return;

         parameters.Cleanup();
         parameters = null;
      }

      /// <summary>
      /// Ends all view models
      /// </summary>
      public static void Cleanup()
      {
         ClearParameters();

         if (main == null)
            return;

         main.Cleanup();
         main = null;
      }
   }
}
