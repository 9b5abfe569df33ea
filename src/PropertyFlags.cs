using System;

/// <summary>
/// Flags that say how a field or class takes part in serialization. A field without its own
/// PropertyFlags attribute takes its class's flags.
/// </summary>
[Flags]
public enum PropertyFlags
{
	PF_NONE	= 0,
	PF_SAVE	= 1,
}
