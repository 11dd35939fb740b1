namespace ReadyNasMonitor.Messaging
{
	enum MessageConstants
	{
		FirewallOk,
		FirewallFailed,
		ActivateMeters,
		DeactivateMeters,
		BuildMetersUi,
        NewNasInformation,
        StartMonitor
	}

}
