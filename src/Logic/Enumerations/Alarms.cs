using System;

#pragma warning disable 1591

namespace ReadyNasMonitor.Logic.Enumerations
{
	[Serializable]
	public enum AlarmLifeCycle
	{
		AlwaysActive = 0,
		AutoDeactivation,
		PauseAGivenTime
	}

	[Serializable]
	public enum AlarmSound
	{
		Off,
		Internal,
		External,
		Continuous
	}

	[Serializable]
	public enum CaseSensitivity
	{
		Sensitive,
		NotSensitive,
	}
}
