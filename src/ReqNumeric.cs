using System;

/// <summary>
/// A requirement on a float read from the participant (health, an attribute, ...).
/// </summary>
[Serializable]
public abstract class ReqNumeric : ReqNumericT<float>
{
}
