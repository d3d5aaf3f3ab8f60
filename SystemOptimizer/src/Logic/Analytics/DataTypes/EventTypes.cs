/*
 * Analytics event codes counted from 1. RegisterDialogShown is set to 12, so 9–11 are unused and
 * the later members continue from 13 to 26. Inserting a member shifts every value after it.
 */
namespace SystemOptimizer.Logic.Analytics.DataTypes
{
	public enum EventTypes
	{
		ProgramStarted = 1,
		ProgramClosed,

		ScanningStarted,

		ScanningFinished, // after scanning
		CleaningStarting, // after going to settings, after scanning
		CleaningFinished,

		DetailedStatsDialogShown,
		DetailedStatsDialogClosed,

		RegisterDialogShown = 12,
		RegisterDialogClosed,

		RegisteredDialogAction,

		AboutDialogShown,
		AboutDialogClosed,

		WentToManualPage,
		WentToSupportPage,
		WentToCheckForUpdates,

		SettingDialogShown,
		SettingDialogClosed,

		ClickToGeneralOptions,
		ClickToBackupRegistryOptions,
		ClickToRegistryFixerOptions,
		ClickToDiskCleanerOptions,
		ClickToPrivacySweeperOptions // tabs in settings dialog
	}
}
