using UnityEngine;

namespace Platform.CSR
{
	/// <summary>
	/// The customer-service tools in a running game. Staff open its menu with the HUD's CSR button
	/// (shown when ClientConfig's "CSREnabled" is set) or a two-finger hold. One lives at a time,
	/// made by CSRManagerHelper.VerifyCSRManagerCreate; Instance() is null before that.
	/// </summary>
	public class CSRManager : MonoBehaviour
	{
		private static CSRManager sm_instance;

		public static bool CSREnabled
		{
			get { return ClientConfig.Instance().Get<bool>("CSREnabled", false); }
		}

		public bool IsMenuShown { get; private set; }

		public static CSRManager Instance()
		{
			return sm_instance;
		}

		private void Awake()
		{
			sm_instance = this;
		}

		private void OnDestroy()
		{
			if (sm_instance == this)
			{
				sm_instance = null;
			}
		}

		public void ShowCSRMenu()
		{
			IsMenuShown = true;
			Platform.Logging.Logger.LogStatus(CSR.SUBSYSTEM, "CSR menu shown");
		}
	}
}
