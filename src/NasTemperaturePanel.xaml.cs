/*
 * A user control that shows one temperature reading and switches visual states from three
 * dependency properties. Setting Temperature rewrites the text of TxtNasTemperature, while
 * IsInError and IsActive each move the control between a pair of named visual states. The
 * constructor starts it in InactiveState without a transition. WPF runs a change callback only
 * when the effective value really changes, so the registered defaults never reach these callbacks
 * on their own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Globalization;

namespace ReadyNasMonitor
{
   /// <summary>
   /// Implements the NAS temperature panel as a dependency object.
   /// </summary>
   public partial class NasTemperaturePanel : UserControl
   {
      #region dependency properties

      /// <summary>
      /// The text is written only once a value other than the 0.0 default is set, because setting
      /// 0.0 on a fresh control is not a change and raises no callback.
      /// </summary>
      public static readonly DependencyProperty TemperatureProperty =
         DependencyProperty.Register("Temperature", typeof(double), typeof(NasTemperaturePanel),
         new PropertyMetadata(0.0, onTemperaturePropertyChanged));

      [System.ComponentModel.Description("NAS main temperature")]
      [System.ComponentModel.Category("Data")]
      public double Temperature
      {
         get { return (double)GetValue(TemperatureProperty); }
         set { SetValue(TemperatureProperty, value); }
      }

      /// <summary>
      /// Toggling this moves the control between InErrorState and NoErrorState with animated
      /// transitions; the false default raises no callback, so no error state is entered at
      /// construction.
      /// </summary>
      public static readonly DependencyProperty IsInErrorProperty =
         DependencyProperty.Register("IsInError", typeof(bool), typeof(NasTemperaturePanel),
         new PropertyMetadata(false, onIsInErrorPropertyChanged));
      /// <summary>
      /// Manages the IsInError dependency property.
      /// </summary>
      private static void onIsInErrorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         // The cast guards against the callback being raised for another type of object, in which
         // case nothing happens.
         NasTemperaturePanel c = d as NasTemperaturePanel;
         if (c == null)
            return;

         bool inError = (bool)e.NewValue;
         VisualStateManager.GoToState(c, inError ? "InErrorState" : "NoErrorState", true);
      }

      [System.ComponentModel.Description("Indicates whether the current instance is in error")]
      [System.ComponentModel.Category("Data")]
      public bool IsInError
      {
         get { return (bool)GetValue(IsInErrorProperty); }
         set { SetValue(IsInErrorProperty, value); }
      }

      [System.ComponentModel.Category("Data")]
      [System.ComponentModel.Description("Indicates whether this instance is active.")]
      public bool IsActive
      {
         get { return (bool)GetValue(IsActiveProperty); }
         set { SetValue(IsActiveProperty, value); }
      }

      /// <summary>
      /// Declared after its wrapper, which is harmless since the wrapper only reads this field at
      /// run time, after static initialization.
      /// </summary>
      public static readonly DependencyProperty IsActiveProperty =
         DependencyProperty.Register("IsActive", typeof(bool), typeof(NasTemperaturePanel),
         new PropertyMetadata(false, onIsActivePropertyChanged));
      /// <summary>
      /// Manages the IsActive dependency property.
      /// </summary>
      private static void onIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         NasTemperaturePanel c = d as NasTemperaturePanel;
         if (c == null)
            return;

         bool isActive = (bool)e.NewValue;
         VisualStateManager.GoToState(c, isActive ? "ActiveState" : "InactiveState", true);
      }

      /// <summary>
      /// Manages the Temperature dependency property.
      /// </summary>
      private static void onTemperaturePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         NasTemperaturePanel c = d as NasTemperaturePanel;
         if (c == null)
            return;

         double temperature = (double)e.NewValue;
         // Formats with one decimal in en-US so the separator is always a dot whatever the user's
         // culture; for example 41.26 shows as 41.3° and 5 shows as 5.0°.
         c.TxtNasTemperature.Text = temperature.ToString("#0.0", new CultureInfo("en-US")) + "°";
      }

      #endregion

      /// <summary>
      /// Constructor.
      /// </summary>
      public NasTemperaturePanel()
      {
         this.InitializeComponent();

         // The initial state has to be set here because the IsActive default of false never
         // reaches onIsActivePropertyChanged.
         VisualStateManager.GoToState(this, "InactiveState", false);
      }
   }
}
