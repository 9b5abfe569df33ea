/*
 * Contract for objects that build a value from a string and return it untyped.
 */
namespace Platform.CSR
{
	public interface IStringConvertible
	{
		object ConvertFromString(string a_string);
	}
}
