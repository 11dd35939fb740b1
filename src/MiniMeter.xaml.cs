using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ReadyNasMonitor
{
   /// <summary>
   /// A small meter of one NAS device: its name, value and unit, a bar from Minimum to Maximum and three lines of information.
   /// </summary>
   public partial class MiniMeter : UserControl
   {
      private string deviceName = string.Empty;
      private MiniMeterThemeColor colorTheme;
      private double value;
      private string unit = string.Empty;
      private string info1 = string.Empty;
      private string info2 = string.Empty;
      private string info3 = string.Empty;
      private bool isActive;
      private bool isAlarmOn;

      /// <summary>
      /// Constructor.
      /// </summary>
      public MiniMeter()
      {
         this.InitializeComponent();

         this.ColorTheme = MiniMeterThemeColor.Gray;
         VisualStateManager.GoToState(this, "InactiveState", false);
         VisualStateManager.GoToState(this, "AlarmOffState", false);
      }

      public string DeviceName
      {
         get { return deviceName; }
         set { deviceName = value; txtDeviceName.Text = value; }
      }

      /// <summary>
      /// Color of the bar.
      /// </summary>
      public MiniMeterThemeColor ColorTheme
      {
         get { return colorTheme; }
         set
         {
            colorTheme = value;
            switch (value)
            {
               case MiniMeterThemeColor.Red:
                  bar.Foreground = Brushes.IndianRed;
                  break;
               case MiniMeterThemeColor.Green:
                  bar.Foreground = Brushes.MediumSeaGreen;
                  break;
               case MiniMeterThemeColor.Blue:
                  bar.Foreground = Brushes.SteelBlue;
                  break;
               default:
                  bar.Foreground = Brushes.Gray;
                  break;
            }
         }
      }

      public double Minimum
      {
         get { return bar.Minimum; }
         set { bar.Minimum = value; }
      }

      public double Maximum
      {
         get { return bar.Maximum; }
         set { bar.Maximum = value; }
      }

      public double Value
      {
         get { return this.value; }
         set { this.value = value; bar.Value = value; showValue(); }
      }

      public string Unit
      {
         get { return unit; }
         set { unit = value; showValue(); }
      }

      public string Info1
      {
         get { return info1; }
         set { info1 = value; txtInfo1.Text = value; }
      }

      public string Info2
      {
         get { return info2; }
         set { info2 = value; txtInfo2.Text = value; }
      }

      public string Info3
      {
         get { return info3; }
         set { info3 = value; txtInfo3.Text = value; }
      }

      /// <summary>
      /// Indicates whether the device is watched and present.
      /// </summary>
      public bool IsActive
      {
         get { return isActive; }
         set
         {
            isActive = value;
            VisualStateManager.GoToState(this, value ? "ActiveState" : "InactiveState", true);
         }
      }

      /// <summary>
      /// Indicates whether the value reached its alarm.
      /// </summary>
      public bool IsAlarmOn
      {
         get { return isAlarmOn; }
         set
         {
            isAlarmOn = value;
            VisualStateManager.GoToState(this, value ? "AlarmOnState" : "AlarmOffState", true);
         }
      }

      private void showValue()
      {
         txtValue.Text = this.value.ToString("#0.#", CultureInfo.InvariantCulture) + " " + unit;
      }
   }
}
