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
