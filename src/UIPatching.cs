using System.Collections;
using UnityEngine;
using Logger = Platform.Logging.Logger;

/// <summary>
/// The patch screen's flow. It starts the game, brings the asset bundles up to date (the
/// player's, the version check, then the web's) with progress shown and a prompt for each
/// problem, waits for the login, then loads the next scene. Subclasses draw it; its texts are in
/// the "Patcher" string table, the prompts keyed by MessagePromptType.
/// </summary>
public abstract class UIPatching : MonoBehaviour
{
	public const string SUBSYSTEM = "Patcher";
	public const string TEXT_SECTION = "Patcher";

	public enum MessagePromptType
	{
		RESTART_REQUIRED,
		GAME_UPDATE_REQUIRED,
		FAILED_TO_VERIFY,
		CRC_MISMATCH,
		TIMED_OUT,
		WWW_ERROR,
		DATA_ERROR,
		REACHABILITY_NO_CONNECTION,
		REACHABILITY_LIMITED,
		REACHABILITY_MOBILE_FULL,
		FILE_NOT_FOUND,
		NOT_ENOUGH_DISK_SPACE,
	}

	public class MessagePromptData
	{
		public LocalizationText Text { get; private set; }

		public MessagePromptData(MessagePromptType a_type)
		{
			Text = new LocalizationText(TEXT_SECTION, a_type.ToString());
		}
	}

	[SerializeField]
	private bool m_loopingTextEnabled = true;

	[SerializeField]
	private LocalizationText[] m_loopingTexts = new LocalizationText[0];

	[SerializeField]
	private float m_loopingTextSeconds = 3f;

	[SerializeField]
	[Tooltip("The scene loaded once patched and logged in.")]
	private string m_nextScene;

	protected bool m_mobileDownloadAllowed;

	private bool m_awaitingPrompt;
	private bool m_patching;
	private int m_loopingTextIndex;
	private float m_nextLoopingTextTime;

	public virtual bool LoopingTextEnabled
	{
		get { return m_loopingTextEnabled && m_loopingTexts.Length > 0; }
	}

	protected float TotalProgressPercent { get; private set; }
	protected float FileProgress { get; private set; }
	protected string PatchingFile { get; private set; }
	protected bool PrivacyPolicyOptedIn { get; set; }

	private IEnumerator Start()
	{
		OnGameInitialize();
		EnableProgressUI(false);
		AssetFactoryPatcher patcher = AssetFactoryPatcher.Instance();
		if (patcher != null && patcher.BundlesEnabled)
		{
			AssetFactoryPatcher.PatchingUpdate += OnPatchingUpdate;
			m_patching = true;
			yield return StartCoroutine(Patch(patcher));
			m_patching = false;
			AssetFactoryPatcher.PatchingUpdate -= OnPatchingUpdate;
		}
		SetStatus("STATUS_LOGIN");
		yield return StartCoroutine(WaitForLogin());
		SetStatus("STATUS_COMPLETE");
		if (!string.IsNullOrEmpty(m_nextScene))
		{
			Application.LoadLevel(m_nextScene);
		}
	}

	private IEnumerator Patch(AssetFactoryPatcher a_patcher)
	{
		SetStatus("STATUS_LOADING");
		yield return StartCoroutine(RunState(a_patcher, AssetFactoryPatcher.PatcherProcessState.LoadPlayerBundles));
		if (a_patcher.ProcessState == AssetFactoryPatcher.PatcherProcessState.Dead)
		{
			yield return StartCoroutine(Prompt(MessagePromptType.RESTART_REQUIRED));
		}

		ClientVersionCheck versionCheck = new ClientVersionCheck();
		versionCheck.Run();
		while (!versionCheck.IsDone)
		{
			yield return null;
		}
		Logger.LogStatus(SUBSYSTEM, versionCheck.ToString());
		if (versionCheck.ClientOutOfDate)
		{
			yield return StartCoroutine(Prompt(MessagePromptType.GAME_UPDATE_REQUIRED));
		}

		while (true)
		{
			ReachabilityStatus reachability = Reachability.CurrentStatus;
			if (reachability == ReachabilityStatus.NotReachable)
			{
				yield return StartCoroutine(Prompt(MessagePromptType.REACHABILITY_NO_CONNECTION));
				continue;
			}
			if (reachability == ReachabilityStatus.Mobile_Full)
			{
				yield return StartCoroutine(Prompt(MessagePromptType.REACHABILITY_MOBILE_FULL));
			}

			SetStatus("STATUS_CHECKING");
			EnableProgressUI(true);
			yield return StartCoroutine(RunState(a_patcher, AssetFactoryPatcher.PatcherProcessState.CheckForPatchOnWeb));
			EnableProgressUI(false);
			Logger.LogStatus(SUBSYSTEM, "Patching ended: " + a_patcher.EndState);
			if (a_patcher.EndState == AssetFactoryPatcher.PatcherEndState.PatchingComplete)
			{
				yield break;
			}
			if (a_patcher.ProcessState == AssetFactoryPatcher.PatcherProcessState.Dead)
			{
				yield return StartCoroutine(Prompt(MessagePromptType.RESTART_REQUIRED));
			}
			yield return StartCoroutine(Prompt(PromptForError(a_patcher.Bundles.LastErrorCode)));
			yield return StartCoroutine(RunState(a_patcher, AssetFactoryPatcher.PatcherProcessState.LoadPlayerBundles));
		}
	}

	private static MessagePromptType PromptForError(AssetDownloader.ResultCode a_error)
	{
		switch (a_error)
		{
			case AssetDownloader.ResultCode.FileNotFound: return MessagePromptType.FILE_NOT_FOUND;
			case AssetDownloader.ResultCode.WWWError: return MessagePromptType.WWW_ERROR;
			case AssetDownloader.ResultCode.DataError: return MessagePromptType.DATA_ERROR;
			default: return MessagePromptType.FAILED_TO_VERIFY;
		}
	}

	private static IEnumerator RunState(AssetFactoryPatcher a_patcher, AssetFactoryPatcher.PatcherProcessState a_state)
	{
		a_patcher.ChangeState(a_state);
		while (a_patcher.ProcessState != AssetFactoryPatcher.PatcherProcessState.Ready && a_patcher.ProcessState != AssetFactoryPatcher.PatcherProcessState.Dead)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Shows the prompt and waits until it is confirmed; its other buttons leave the game.
	/// </summary>
	private IEnumerator Prompt(MessagePromptType a_promptType)
	{
		Logger.LogWarning(SUBSYSTEM, "Prompt " + a_promptType + ": " + GetMessagePrompt(a_promptType).Text.Text);
		m_awaitingPrompt = true;
		DisplayMessagePrompt(a_promptType);
		while (m_awaitingPrompt)
		{
			yield return null;
		}
	}

	private void SetStatus(string a_key)
	{
		LocalizationText status = new LocalizationText(TEXT_SECTION, a_key);
		Logger.LogStatus(SUBSYSTEM, status.Text);
		UpdateStatus(status);
	}

	private void OnPatchingUpdate(AssetFactoryPatcher a_sender, AssetFactoryPatcher.PatchEventArgs a_args)
	{
		TotalProgressPercent = a_args.OverallProgress;
		FileProgress = a_args.FileProgress;
		PatchingFile = a_args.FileName;
		OnValuesUpdated();
	}

	private void Update()
	{
		if (m_patching && LoopingTextEnabled && Time.time >= m_nextLoopingTextTime)
		{
			UpdateLoopingText(m_loopingTexts[m_loopingTextIndex++ % m_loopingTexts.Length].Text);
		}
	}

	protected MessagePromptData GetMessagePrompt(MessagePromptType a_promptType)
	{
		return new MessagePromptData(a_promptType);
	}

	/// <summary>
	/// Answers the prompt shown with its confirm button: the flow goes on (a retry for errors).
	/// </summary>
	protected void OnMessagePromptConfirm()
	{
		m_awaitingPrompt = false;
	}

	/// <summary>
	/// Starts what the game needs before patching.
	/// </summary>
	protected virtual void OnGameInitialize()
	{
		Logger.LogStatus(SUBSYSTEM, "Game initialized");
	}

	/// <summary>
	/// Waits until the player is logged in, the login being the subclass's, then lets the login go
	/// on to the player's saved data and wallet and waits for them.
	/// </summary>
	protected virtual IEnumerator WaitForLogin()
	{
		LoginManager login = LoginManager.Instance;
		login.StartPersistLogin = true;
		while (!login.PersitLoggedIn)
		{
			yield return null;
		}
		foreach (object step in login.InitializeWallet())
		{
			yield return step;
		}
		Logger.LogStatus(SUBSYSTEM, "Logged in");
	}

	protected virtual void OnDestroy()
	{
		AssetFactoryPatcher.PatchingUpdate -= OnPatchingUpdate;
	}

	protected virtual void EnableProgressUI(bool a_enabled)
	{
		TotalProgressPercent = 0f;
		FileProgress = 0f;
	}

	/// <summary>
	/// Shows the progress values; the base logs each file as it starts.
	/// </summary>
	protected virtual void OnValuesUpdated()
	{
		if (FileProgress == 0f)
		{
			Logger.LogStatus(SUBSYSTEM, string.Format("Patching {0} ({1:P0} done)", PatchingFile, TotalProgressPercent));
		}
	}

	/// <summary>
	/// Shows the next looping text; the one after follows m_loopingTextSeconds later.
	/// </summary>
	protected virtual void UpdateLoopingText(string a_text)
	{
		m_nextLoopingTextTime = Time.time + m_loopingTextSeconds;
	}

	protected abstract void DisplayMessagePrompt(MessagePromptType a_promptType);

	protected abstract void UpdateStatus(LocalizationText a_status);

	protected abstract void ShowPrivacyPolicy();
}
