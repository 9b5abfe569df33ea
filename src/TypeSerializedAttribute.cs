using System;

/// <summary>
/// Marks a class whose serialized form names its type.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class TypeSerializedAttribute : Attribute
{
}
