/*
 * License states numbered from Unregistered at 0 up to Registered at 5.
 */
namespace SystemOptimizer.Logic.RegEngine
{
	public enum LicenseType
	{
		Unregistered = 0,
		UnregisteredButFull,
		UnregisteredButFullButExpired,
		RegisteredButExpired,
		RegisteredButMachineCntExceeded,
		Registered
	};
}
