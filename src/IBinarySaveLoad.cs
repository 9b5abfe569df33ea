/// <summary>
/// A value that writes itself to a BinaryBuffer and reads itself back.
/// </summary>
public interface IBinarySaveLoad
{
	/// <summary>Reads the value from a_Buffer; returns the object read (this).</summary>
	object Load(BinaryBuffer a_Buffer);

	void Save(BinaryBuffer a_Buffer);
}
