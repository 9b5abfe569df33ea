namespace Platform
{
	/// <summary>
	/// The PropertyFlags attribute as Platform names it; its flag values are the global
	/// PropertyFlags enum's, so Platform.PropertyFlags.PF_SAVE is PropertyFlags.PF_SAVE.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
	public class PropertyFlags : global::PropertyFlagsAttribute
	{
		public const global::PropertyFlags PF_NONE	= global::PropertyFlags.PF_NONE;
		public const global::PropertyFlags PF_SAVE	= global::PropertyFlags.PF_SAVE;

		public PropertyFlags(global::PropertyFlags a_nFlags = global::PropertyFlags.PF_SAVE) : base(a_nFlags)
		{
		}
	}
}
