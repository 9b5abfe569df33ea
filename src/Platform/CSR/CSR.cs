/*
 * Holds a constant string that names the CSR subsystem.
 */
namespace Platform.CSR
{
	public static class CSR
	{
		public const string SUBSYSTEM = "CSR";
	}
}
