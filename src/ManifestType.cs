/// <summary>
/// The form of a manifest file, and its index in the MANIFEST_FILES lists.
/// </summary>
public enum ManifestType
{
	BINARY = 0,
	BYTES = BINARY,
	JSON = 1,
}
