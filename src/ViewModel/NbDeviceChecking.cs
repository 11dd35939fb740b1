#pragma warning disable 1591

namespace ReadyNasMonitor.ViewModel
{
	public enum NbDeviceChecking
	{
		NbDisk,
		NbVolumes,
		NbFans,
		NbPowers,
		NbUps
	}
}
