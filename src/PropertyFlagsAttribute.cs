/*
 * Attaches a PropertyFlags value to classes or fields; it may be applied repeatedly and is
 * inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
public class PropertyFlagsAttribute : Attribute
{
    public PropertyFlags m_nFlags = PropertyFlags.PF_SAVE;

    /// <summary>
    /// With no argument, the flags default to PF_SAVE.
    /// </summary>
    public PropertyFlagsAttribute(PropertyFlags a_nFlags = PropertyFlags.PF_SAVE)
    {
        m_nFlags = a_nFlags;
    }
}
