/*
 * Tests for the game's infrastructure: the reflective serializers, the bundle manifest and asset
 * patcher, the patch screen's network, missing-data, privacy and out-of-date flows, the client
 * version check, the JSON type binder, the CSR touch gesture and log filtering. The constructor
 * clears the cache, resets the patcher singleton through reflection and serves the content host
 * from the cdn folder under resources. Some tests point the host at a temporary folder instead.
 * Flows that take several frames are stepped by RunUntil until a condition holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Platform.CSR;
using Platform.Logging;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InfraTests : SceneTest, IDisposable
{
	public enum Rank { Cadet, Captain }

	/// <summary>
	/// Classes marked PF_SAVE have their fields written and read back by the serializers, including
	/// nested Crew objects, lists and arrays.
	/// </summary>
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class Crew
	{
		public string m_name;
		public int m_level;
	}

	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class Sample
	{
		public int m_count;
		public float m_speed;
		public string m_label;
		public Rank m_rank;
		public int[] m_scores;
		public List<string> m_tags;
		public Crew m_captain;
		public List<Crew> m_crew;
		public Crew[] m_reserve;
		public Vector3 m_position;
		public Quaternion m_rotation;
		/// <summary>
		/// PF_NONE leaves this field out of the save, so it loads back as 0 even though Fill sets
		/// it to 9.
		/// </summary>
		[PropertyFlags(PropertyFlags.PF_NONE)]
		public int m_notSaved;
	}

	/// <summary>
	/// Adds Bounds and DateTime fields, which only the binary serializer is tested with.
	/// </summary>
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class BinarySample : Sample
	{
		public Bounds m_bounds;
		public DateTime m_when;
	}

	public InfraTests()
	{
		Caching.CleanCache();
		// Clearing the static instance makes AssetFactory.Instance() build a new patcher for this
		// test rather than reuse one that is already patched.
		typeof(AssetFactoryPatcher).GetField("sm_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Requests to content.local are answered from this folder.
		WWW.ServedFolders["content.local"] = Path.Combine(Resources.RootPath, "infra", "cdn");
	}

	/// <summary>The login that the patch screen runs keeps its persistence static; a later test starts its own.</summary>
	public override void Dispose()
	{
		PersistenceLoginManager.sm_instance = null;
		base.Dispose();
	}

	/// <summary>
	/// Sets every saved field of the base class to a known value, m_notSaved included, and leaves
	/// m_reserve null; AssertLoadedBack checks these same values.
	/// </summary>
	private static T Fill<T>(T a_sample) where T : Sample
	{
		a_sample.m_count = 42;
		a_sample.m_speed = 1.5f;
		a_sample.m_label = "Nebula";
		a_sample.m_rank = Rank.Captain;
		a_sample.m_scores = new int[] { 3, 1, 4 };
		a_sample.m_tags = new List<string> { "fast", "brave" };
		a_sample.m_captain = new Crew { m_name = "Whiskers", m_level = 7 };
		a_sample.m_crew = new List<Crew> { new Crew { m_name = "Mittens", m_level = 2 } };
		a_sample.m_position = new Vector3(1f, 2f, 3f);
		a_sample.m_rotation = new Quaternion(0f, 0.5f, 0f, 1f);
		a_sample.m_notSaved = 9;
		return a_sample;
	}

	private static void AssertLoadedBack(Sample a_loaded)
	{
		Assert.Equal(42, a_loaded.m_count);
		Assert.Equal(1.5f, a_loaded.m_speed);
		Assert.Equal("Nebula", a_loaded.m_label);
		Assert.Equal(Rank.Captain, a_loaded.m_rank);
		Assert.Equal(new int[] { 3, 1, 4 }, a_loaded.m_scores);
		Assert.Equal(new List<string> { "fast", "brave" }, a_loaded.m_tags);
		Assert.Equal("Whiskers", a_loaded.m_captain.m_name);
		Assert.Equal(7, a_loaded.m_captain.m_level);
		Assert.Equal("Mittens", Assert.Single(a_loaded.m_crew).m_name);
		Assert.Equal(new Vector3(1f, 2f, 3f), a_loaded.m_position);
		Assert.Equal(0.5f, a_loaded.m_rotation.y);
		// 0 and not 9 shows the PF_NONE field was skipped on save.
		Assert.Equal(0, a_loaded.m_notSaved);
	}

	[Fact]
	public void SerializersSaveAGameObjectAndLoadItBackEqual()
	{
		// The binary round trip must hold both with and without the versionable flag.
		foreach (bool versionable in new bool[] { false, true })
		{
			BinarySample sample = Fill(new BinarySample());
			sample.m_bounds = new Bounds(new Vector3(1f, 1f, 1f), new Vector3(4f, 2f, 6f));
			sample.m_when = new DateTime(2016, 9, 19, 12, 0, 0);
			SerializerBinary writer = new SerializerBinary(versionable);
			writer.Save(sample);
			SerializerBinary reader = new SerializerBinary(versionable);
			// The reader is a separate instance given only the writer's data, so the loaded object
			// comes from the bytes alone.
			reader.SetData(writer.GetData());

			BinarySample loaded = (BinarySample)reader.Load();

			AssertLoadedBack(loaded);
			Assert.Equal(new Vector3(4f, 2f, 6f), loaded.m_bounds.size);
			Assert.Equal(sample.m_when, loaded.m_when);
		}

		// The array serializer is tested with the base Sample only.
		SerializerArray arrayWriter = new SerializerArray();
		arrayWriter.Save(Fill(new Sample()));
		SerializerArray arrayReader = new SerializerArray();
		arrayReader.SetData(arrayWriter.GetData());
		AssertLoadedBack((Sample)arrayReader.Load());
	}

	[Fact]
	public void SerializersKeepTheItemsAfterANullItem()
	{
		Sample sample = Fill(new Sample());
		// A null first item, in both a list and an array, must neither drop nor shift the item
		// after it.
		sample.m_crew = new List<Crew> { null, new Crew { m_name = "Tom" } };
		sample.m_reserve = new Crew[] { null, new Crew { m_name = "Tom" } };
		SerializerArray arrayWriter = new SerializerArray();
		arrayWriter.Save(sample);
		SerializerArray arrayReader = new SerializerArray();
		arrayReader.SetData(arrayWriter.GetData());

		Sample loaded = (Sample)arrayReader.Load();

		Assert.Equal(2, loaded.m_crew.Count);
		Assert.Null(loaded.m_crew[0]);
		Assert.Equal("Tom", loaded.m_crew[1].m_name);
		Assert.Equal("Tom", loaded.m_reserve[1].m_name);
		// Checked to show that the rest of the object still loads after the null items.
		Assert.Equal(new Vector3(1f, 2f, 3f), loaded.m_position);

		BinarySample binary = Fill(new BinarySample());
		binary.m_tags = new List<string> { null, "last" };
		binary.m_crew = new List<Crew> { null, new Crew { m_name = "Tom" } };
		binary.m_reserve = new Crew[] { null, new Crew { m_name = "Tom" } };
		SerializerBinary writer = new SerializerBinary();
		writer.Save(binary);
		SerializerBinary reader = new SerializerBinary();
		reader.SetData(writer.GetData());

		BinarySample loadedBinary = (BinarySample)reader.Load();

		// The binary serializer gives back the null string in the list as an empty string.
		Assert.Equal(new List<string> { "", "last" }, loadedBinary.m_tags);
		Assert.Equal("Tom", loadedBinary.m_crew[1].m_name);
		Assert.Equal("Tom", loadedBinary.m_reserve[1].m_name);
		Assert.Equal(new Vector3(1f, 2f, 3f), loadedBinary.m_position);
	}

	private static BundleManifest LoadWebManifest()
	{
		// Reads the bytes manifest out of the 1.0.0 Root bundle straight from the served folder,
		// without going through the patcher.
		AssetBundle root = AssetBundle.LoadFromFile(Path.Combine(Resources.RootPath, "infra", "cdn", "1.0.0", "Root.ab"));
		BundleManifest manifest = new BundleManifest(null);
		manifest.Load((TextAsset)root.Load(BundleManifest.MANIFEST_FILES[(int)ManifestType.BYTES]), ManifestType.BYTES, 1);
		return manifest;
	}

	private static void RunUntil(Func<bool> a_done)
	{
		// Steps up to 600 frames; the final assert fails the test if the condition still does not
		// hold.
		for (int i = 0; i < 600 && !a_done(); ++i)
		{
			Frames(1);
		}
		Assert.True(a_done());
	}

	[Fact]
	public void BundleManifestVerifiesContentAndLoadsTheBundleOfAScene()
	{
		BundleManifest manifest = LoadWebManifest();
		Assert.True(manifest.IsValid);
		// Before the scene's bundle is loaded, verification reports required content missing; once
		// it is loaded, verification reports Valid.
		Assert.Equal(BundleManifest.VerifyUnlockedContentResult.MissingRequired, manifest.VerifyContent(null));

		Runnable.Run(manifest.LoadBundleForScene("StarMap"), "test");
		RunUntil(() => manifest.IsSceneBundleLoaded("StarMap"));

		Assert.NotNull(manifest["StarMap.ab"]);
		Assert.Equal(BundleManifest.VerifyUnlockedContentResult.Valid, manifest.VerifyContent(null));
	}

	[Fact]
	public void PatcherGoesFromPlayerBundlesThroughTheWebCheckToPatchingComplete()
	{
		AssetFactoryPatcher patcher = (AssetFactoryPatcher)AssetFactory.Instance();
		patcher.ChangeState(AssetFactoryPatcher.PatcherProcessState.LoadPlayerBundles);
		// Loading only the bundles shipped with the player leaves no bundle name for StarMap; the
		// web check then fetches the manifest that maps it to StarMap.ab.
		RunUntil(() => patcher.ProcessState == AssetFactoryPatcher.PatcherProcessState.Ready);
		Assert.Null(patcher.Bundles.GetBundleNameForScene("StarMap"));

		List<float> progress = new List<float>();
		// Progress values are collected to confirm an update reporting 1, full progress, was
		// raised.
		AssetFactoryPatcher.PatchEventHandler onUpdate = (a_sender, a_args) => progress.Add(a_args.OverallProgress);
		AssetFactoryPatcher.PatchingUpdate += onUpdate;
		patcher.ChangeState(AssetFactoryPatcher.PatcherProcessState.CheckForPatchOnWeb);
		RunUntil(() => patcher.ProcessState == AssetFactoryPatcher.PatcherProcessState.Ready);
		// PatchingUpdate is static, so the handler is removed before the assertions.
		AssetFactoryPatcher.PatchingUpdate -= onUpdate;

		Assert.Equal(AssetFactoryPatcher.PatcherEndState.PatchingComplete, patcher.EndState);
		Assert.Equal("StarMap.ab", patcher.Bundles.GetBundleNameForScene("StarMap"));
		Assert.Contains(1f, progress);

		// Assets outside the bundles still load, synchronously and in the background.
		UnityEngine.Object loaded = null;
		// The prefab is outside any bundle, yet AsyncLoadAsset still hands it to the callback over
		// later frames.
		Runnable.Run(patcher.AsyncLoadAsset<GameObject>(new AssetPath("infra/PatchScreen.prefab"), a_asset => loaded = a_asset), "test");
		RunUntil(() => loaded != null);
	}

	private static GameObject StartPatchScreen()
	{
		GameObject screen = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("infra/PatchScreen"));
		return screen;
	}

	private static void Click(GameObject a_screen, string a_path)
	{
		// Invokes the button's onClick directly, as a tap would, looking the button up by its path
		// under the screen.
		a_screen.transform.Find(a_path).GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void PatchScreenPromptsWithoutANetworkThenPatchesAndLogsIn()
	{
		// With no network, the screen shows an error and a Confirm button. Restoring reachability
		// and confirming lets it patch, load Title and log in. Reachability is static, so finally
		// restores it.
		Application.internetReachability = NetworkReachability.NotReachable;
		try
		{
			GameObject screen = StartPatchScreen();
			Text error = screen.transform.Find("Error").GetComponent<Text>();
			RunUntil(() => error.gameObject.activeSelf);
			Assert.StartsWith("No internet connection", error.text);
			Assert.True(screen.transform.Find("Confirm").gameObject.activeSelf);

			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Click(screen, "Confirm");
			RunUntil(() => Application.loadedLevelName == "Title");
			Assert.True(Platform.Utility.MonoSingleton<LoginManager>.Instance.HasLoggedIn);
		}
		finally
		{
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	[Fact]
	public void PatchScreenRetriesAfterAMissingPatchFileIsBack()
	{
		string served = Path.Combine(Path.GetTempPath(), "cdn-" + Guid.NewGuid().ToString("N"));
		string starMap = Path.Combine(served, "1.0.0", "StarMap.ab");
		// Bundles on the served host are folders here, so Root.ab is a directory holding the
		// manifest. StarMap.ab is left out, and patching stops with the data-not-found error.
		Directory.CreateDirectory(Path.Combine(served, "1.0.0", "Root.ab"));
		File.Copy(Path.Combine(Resources.RootPath, "infra", "cdn", "versions.txt"), Path.Combine(served, "versions.txt"));
		File.Copy(Path.Combine(Resources.RootPath, "infra", "cdn", "1.0.0", "Root.ab", "BundleManifest.bytes"), Path.Combine(served, "1.0.0", "Root.ab", "BundleManifest.bytes"));
		WWW.ServedFolders["content.local"] = served;

		GameObject screen = StartPatchScreen();
		Text error = screen.transform.Find("Error").GetComponent<Text>();
		RunUntil(() => error.gameObject.activeSelf);
		Assert.StartsWith("The game data could not be found", error.text);

		// Creating the missing bundle and confirming lets the retry patch through and reach the
		// title level.
		Directory.CreateDirectory(starMap);
		Click(screen, "Confirm");
		RunUntil(() => Application.loadedLevelName == "Title");
		Directory.Delete(served, true);
	}

	[Fact]
	public void PatchScreenWaitsForThePrivacyPolicyInAnOptInCountry()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The de-DE culture puts the player in an opt-in country, so the screen stops at the
		// privacy policy.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			GameObject screen = StartPatchScreen();
			GameObject privacy = screen.transform.Find("PrivacyPolicy").gameObject;
			RunUntil(() => privacy.activeSelf);
			Assert.Contains("http://content.local/privacy.html", privacy.transform.Find("Body").GetComponent<Text>().text);
			// Five more frames with the policy open still create no LoginManager, so login waits
			// for the player to accept.
			Frames(5);
			Assert.False(Platform.Utility.MonoSingleton<LoginManager>.HasInstance);

			Click(screen, "PrivacyPolicy/Accept");
			RunUntil(() => Application.loadedLevelName == "Title");
			bool updateRequired;
			// After Accept, the opt-in is recorded with no update required.
			Assert.True(PrivacyPolicy.HasOptedIn(out updateRequired));
			Assert.False(updateRequired);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void ClientOutOfDateAtLoginSendsThePlayerToTheStore()
	{
		GameObject screen = StartPatchScreen();
		// Waits until the login manager exists and has set its out-of-date handler, then calls
		// that handler directly.
		RunUntil(() => Platform.Utility.MonoSingleton<LoginManager>.HasInstance && Platform.Utility.MonoSingleton<LoginManager>.Instance.OnClientOutOfDate != null);

		Platform.Utility.MonoSingleton<LoginManager>.Instance.OnClientOutOfDate();
		Assert.True(screen.transform.Find("Ok").gameObject.activeSelf);
		Assert.StartsWith("This version of the game is out of date", screen.transform.Find("Error").GetComponent<Text>().text);
		Click(screen, "Ok");

		// Ok must open the store page for the game's own ID, which is the last page opened, and
		// request that the application quit.
		Assert.Equal("com.SelnoDex.Cats", Platform.Utility.NativeStore.Opened[Platform.Utility.NativeStore.Opened.Count - 1]);
		Assert.True(Application.isQuitRequested);
	}

	[Fact]
	public void AVersionsFileWithNoVersionLeavesTheClientCheckUndoneAndTheGameRunning()
	{
		string served = Path.Combine(Path.GetTempPath(), "cdn-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(served);
		// The file's only line has nothing readable before the colon, so no client version can be
		// read from it.
		File.WriteAllText(Path.Combine(served, "versions.txt"), " :1\n");
		WWW.ServedFolders["content.local"] = served;
		typeof(AssetFactoryPatcher).GetField("sm_useCachedClientVersionUntil", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.UtcNow);

		(bool, bool)? result = null;
		Runnable.Run(AssetFactoryPatcher.CheckClientVersion(true, (a_checked, a_outOfDate) => result = (a_checked, a_outOfDate)).GetEnumerator(), "test");
		RunUntil(() => result != null);
		// The check reports (false, false), not done and not out of date, and does not ask the
		// application to quit.
		Assert.Equal((false, false), result);
		Assert.False(Application.isQuitRequested);
		Directory.Delete(served, true);
	}

	[Fact]
	public void JsonTypeBinderResolvesServerTypeNames()
	{
		JsonTypeAbstractorClient binder = new JsonTypeAbstractorClient();

		// Server type names use the ClientMeta assembly and namespace; generic names with
		// bracketed arguments resolve their element types through the same mapping.
		Assert.Equal(typeof(AssetPath), binder.BindToType("ClientMeta", "ClientMeta.AssetPath"));
		Assert.Equal(typeof(List<string>), binder.BindToType("mscorlib", "System.Collections.Generic.List`1[[System.String]]"));
		Assert.Equal(typeof(List<AssetPath>), binder.BindToType("mscorlib", "System.Collections.Generic.List`1[[ClientMeta.AssetPath, ClientMeta]]"));
	}

	[Fact]
	public void TwoFingerHoldOpensTheCSRMenu()
	{
		CSRManagerHelper.VerifyCSRManagerCreate();
		new GameObject("Hud").AddComponent<CSRTouchSupport>();
		// Two touches are held from here on; the menu is still closed after 60 frames and open
		// after 210, so the hold has to last between those counts.
		Input.Touches.Add(new Touch());
		Input.Touches.Add(new Touch());
		try
		{
			Frames(60);
			Assert.False(CSRManager.Instance().IsMenuShown);
			Frames(150);
			Assert.True(CSRManager.Instance().IsMenuShown);
		}
		finally
		{
			Input.Touches.Clear();
		}
	}

	[Fact]
	public void LogFilterMutesAndUnmutesASubsystem()
	{
		FileLogReactor reactor = new FileLogReactor("InfraTest");
		// Deleted first, so the file holds only this test's lines.
		File.Delete(reactor.FilePath);
		Platform.Logging.Logger.AddReactor(reactor);
		try
		{
			Platform.Logging.Logger.LogStatus("Bundles", "one");
			// A LogLevel.None filter drops even an error for this subsystem; removing it lets
			// later status lines through again.
			reactor.AddFilter("Bundles", LogLevel.None);
			Platform.Logging.Logger.LogError("Bundles", "two");
			reactor.RemoveFilter("Bundles");
			Platform.Logging.Logger.LogStatus("Bundles", "three");
		}
		finally
		{
			// The logger's reactor list is static, so the reactor is removed in finally.
			Platform.Logging.Logger.RemoveReactor(reactor);
		}

		string log = File.ReadAllText(reactor.FilePath);
		// The subsystem name is padded with spaces before the message in each written line.
		Assert.Contains("[STAT] Bundles         one", log);
		Assert.DoesNotContain("two", log);
		Assert.Contains("three", log);
	}
}
