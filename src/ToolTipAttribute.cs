/*
 * Marks fields with an editor tooltip; the constructor is obsolete in favour of Unity's Tooltip.
 */
using System.Diagnostics;
using UnityEngine;

[Conditional("UNITY_EDITOR")]
public class ToolTipAttribute : TooltipAttribute
{
    [System.Obsolete("SelnoDex [ToolTip] attribute is obsolete. Please change to Unity standard [Tooltip] (lower case 'tip').")]
    public ToolTipAttribute(string text) : base(text)
    {

    }
}
