/// <summary>
/// Empty class marked TypeSerialized; it has no fields or behaviour of its own.
/// </summary>
[TypeSerialized]
public class TypeSerializedObject
{
}
