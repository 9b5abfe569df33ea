using UnityEngine;

namespace Platform.CSR
{
	public static class CSRManagerHelper
	{
		/// <summary>
		/// Makes the CSRManager, on an object that survives scene loads, unless one exists.
		/// </summary>
		public static void VerifyCSRManagerCreate()
		{
			if (CSRManager.Instance() == null)
			{
				GameObject owner = new GameObject("CSRManager");
				Object.DontDestroyOnLoad(owner);
				owner.AddComponent<CSRManager>();
			}
		}
	}
}
