using System;

namespace Platform.Serialization
{
	/// <summary>
	/// Serialized data of T that the game reads as one asset; m_pAsset holds it, of T or of a subclass.
	/// </summary>
	[Serializable]
	public class SerializedAsset<T> where T : class
	{
		public T m_pAsset;

		public T GetAsset()
		{
			return m_pAsset;
		}
	}
}
