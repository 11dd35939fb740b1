using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Logic.Utils;
using ReadyNasMonitor.Messaging;
using ReadyNasMonitor.ViewModel;
using LogLevel = ReadyNasMonitor.Logic.Enumerations.LogLevel;

#pragma warning disable 1591

namespace ReadyNasMonitor
{
    public enum MiniMeterThemeColor
    {
        Red,
        Green,
        Blue,
        Gray,
    }
}
