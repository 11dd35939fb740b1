using System;

#pragma warning disable 1591

namespace ReadyNasMonitor.Logic.Enumerations
{
	[Serializable]
	public enum DiskState { Unknown, Running, Sleeping, Resyncing, NotPresent }

	[Serializable]
	public enum FanType { System, Cpu, }

	[Serializable]
	public enum LogLevel { All = 128, Info = 4, Alarm = 2, Error = 1, Off = 0 }

	[Serializable]
	public enum RequesterState { Running, Stopped, Pausing, InError, TimeOut, Idle, Success, }

	[Serializable]
	public enum StringTestType { Match, Contained, StartsWith, EndsWith, IsDifferent, DoesNotContained, RegEx, }

	[Serializable]
	public enum UpsPresenceTest { Absence, Presence }
}
