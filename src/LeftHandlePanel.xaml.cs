using System.Windows.Controls;

namespace ReadyNasMonitor
{
   /// <summary>
   /// The handle on the left of the main window, lit while the mouse is over it (states MouseOverState and NormalState).
   /// </summary>
   public partial class LeftHandlePanel : UserControl
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public LeftHandlePanel()
      {
         this.InitializeComponent();
      }
   }
}
