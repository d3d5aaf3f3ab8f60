/*
 * NONE is 0 and VALID is 1; the error members count on from 2 to 6.
 */
namespace SystemOptimizer.Logic.RegEngine
{
	public enum LicenseCheckError
	{
		NONE = 0,
		VALID = 1,
		INVALID_KEY,
		MACHINE_COUNT_EXCEEDED,
		LICENSE_EXPIRATED,
		CONNECTION_ERROR,
		SERVER_ERROR
	};
}
