/*
 * Extends the asset factory with an asset-bundle patching pipeline and with asset loading that
 * tries bundles first. Callers request a stage through ChangeState. The Process coroutine then
 * steps a small state machine that loads the player root bundle manifest and may swap in a newer
 * root cached from an earlier run. Later stages fetch the next root version from the release URL
 * and download or verify bundles for the current unlock codes, recording the outcome in EndState.
 * The active manifest lives in Bundles, which the synchronous and asynchronous loaders consult
 * before falling back to the base factory. Download progress is republished on the static
 * PatchingUpdate event, and a static, time-cached client version check can send the player to an
 * update page and quit.
 */
#define DEBUG_OUTPUT

using System;
using System.Collections;
using System.Collections.Generic;

using Platform;
using FullSerializer;
using Platform.Utility;
using UnityEngine;
using Core;

public class AssetFactoryPatcher : AssetFactory
{
    /// <summary>
    /// Snapshot of a downloader's progress and error state, built in Callback and handed to
    /// PatchingUpdate handlers; Callback never fills EndState, so handlers see its default Unknown.
    /// </summary>
    public class PatchEventArgs : EventArgs
    {
        public AssetDownloader.DownloadEvent Event;
        public bool RequiresProgressBar;
        public long TotalDownloadBytes;
        public string FileName;
        public float FileProgress;
        public float OverallProgress;
        public PatcherEndState EndState;
        public AssetDownloader.ResultCode ErrorCode;
        public string ErrorMessage;
    }

    /// <summary>
    /// Outcome of the last patching stage. It is copied from Bundles.EndState at the end of the web
    /// and download stages and reset to Unknown by each accepted ChangeState.
    /// </summary>
    public enum PatcherEndState
    {
        Unknown = 0,
        BundleManifestNotValid,
        PlayerBundlesIncorrect,
        SuccessfulUpdatesButBundlesStillOutOfDate,
        PatchingComplete,
        ClientOutOfDate,
    }

    /// <summary>
    /// Numeric order matters: ChangeState accepts only values strictly between Ready and Locked,
    /// that is the four request states 4 to 7. Process turns each request state into the matching
    /// working state above Locked, and that working state runs the stage.
    /// </summary>
    public enum PatcherProcessState
    {
        Uninitialized = 0,
        Dead = 1,
        ReturnToReady = 2,
        Ready = 3,
        Initialize = 4,
        LoadPlayerBundles = 5,
        CheckForPatchOnWeb = 6,
        DownloadPatchedBundles = 7,

        /// <summary>
        /// Exclusive upper bound for the states ChangeState lets callers request.
        /// </summary>
        Locked = 8,
        Initializing = 9,
        LoadingPlayerBundles = 10,
        CheckingForPatchOnWeb = 11,
        DownloadingPatchedBundles = 12,
    }

    /// <summary>
    /// Ready between runs; Dead once the coroutine stopped without reaching ReturnToReady, for
    /// example after the player bundles fail verification, and ChangeState then refuses every later
    /// request.
    /// </summary>
    public PatcherProcessState ProcessState
    {
        get;
        private set;
    }

    public PatcherEndState EndState
    {
        get;
        private set;
    }



    /// <summary>
    /// When false, Initialize runs the base factory's initialization; when true that is skipped.
    /// This is separate from BundlesEnabled, which only checks the base URL.
    /// </summary>
    public static bool UseBundles {get;set;}

    /// <summary>
    /// Manifest used for all bundle lookups. It is null until a LoadPlayerBundles stage assigns the
    /// player manifest, and every loader below treats null as having no bundles.
    /// </summary>
    public BundleManifest Bundles { get; private set; }

    public override bool BundlesEnabled
    {
        get { return !String.IsNullOrEmpty(AssetFactory.BundleBaseURL); }
    }

    /// <summary>
    /// PlayerPrefs key for the last root bundle version requested from the web; it is advanced
    /// before each web check whatever that check's outcome.
    /// </summary>
    public const string NEXT_ROOT_VERSION_KEY = "NextRootVersion";
    /// <summary>
    /// PlayerPrefs key for the root bundle version last verified locally, built from the configured
    /// client version so each client version reads and writes its own entry. Built once on first
    /// read: a config version printing as 1.2 gives 1.2_RootVersion, and later changes to the
    /// config version are not picked up.
    /// </summary>
    public string RootVersionKey
    {
        get
        {
            if (m_rootVersionKey == null)
            {
                m_rootVersionKey = AssetFactory.ClientVersion.ConfigVersion.Version + "_RootVersion";
            }
            return m_rootVersionKey;
        }
    }


    public const string STREAMING_ASSET_BUNDLE_PREFIX = "Player_";
    public const string PLAYER_ROOT_BUNDLE = "Player_Root.ab";
    /// <summary>
    /// Format arguments are the file path inside the bundle, then the bundle name.
    /// </summary>
    const string FAILED_TO_LOAD = "Failed to load {0} from bundle {1}";
    const string NO_TEXT = "Manifest {0} contains no text";
    const float LOW_PRIORITY_TIMEOUT_LIMIT = 1f;
    /// <summary>
    /// Manifest read from the root bundle shipped with the player. It is loaded once and kept until
    /// a web check finishes, and its settings are imported into each cached or downloaded root
    /// manifest.
    /// </summary>
    BundleManifest m_playerBundleManifest;
    /// <summary>
    /// Valid cached root manifest found by the load stage, kept as the fallback when a web patch
    /// does not complete.
    /// </summary>
    BundleManifest m_currentBundleManifest;

    /// <summary>
    /// Static, so handlers hear progress from any patcher instance and receive the sender as first
    /// argument.
    /// </summary>
    public static event PatchEventHandler PatchingUpdate;

    public delegate void PatchEventHandler(AssetFactoryPatcher a_sender, PatchEventArgs a_args);


    string m_rootVersionKey;
    /// <summary>
    /// Unlock codes in insertion order, with no empties or duplicates; passed to VerifyContent and
    /// DownloadContent by the DownloadPatchedBundles stage and by IsPatchingNeeded.
    /// </summary>
    readonly List<string> m_unlockCodes = new List<string>();
    static bool sm_clientVersionOutOfDate;
    /// <summary>
    /// The expiry starts at type initialization time, so the first CheckClientVersion call always
    /// performs the download.
    /// </summary>
    static DateTime sm_useCachedClientVersionUntil = DateTime.UtcNow;
    const int CACHE_CLIENT_VERSION_RESULT_TIME = 60;

    /// <summary>
    /// Cached cast of the base factory singleton, filled by Instance.
    /// </summary>
    static AssetFactoryPatcher sm_instance;
    // Documentation setup in base class
    public override void Initialize()
    {
        // Either way the state becomes Ready, which ChangeState requires before it starts any
        // stage.
        if (!UseBundles)
        {
            base.Initialize();
        }
        ProcessState = PatcherProcessState.Ready;
    }

    public static AssetFactoryPatcher Instance()
    {
        // If the base instance is not an AssetFactoryPatcher the cast yields null, nothing is
        // cached, and the lookup repeats on the next call.
        return sm_instance ?? (sm_instance = AssetFactory.Instance() as AssetFactoryPatcher);
    }

    //
    // The primary function to call to initiate the build process
    //

    // Start the process; nothing happens if process state is not ready to start
    public void ChangeState(PatcherProcessState a_newPatcherProcessState)
    {
        // Rejects Uninitialized, Dead, ReturnToReady, Ready and every working state:
        // LoadPlayerBundles (5) passes, LoadingPlayerBundles (10) does not.
        if (a_newPatcherProcessState <= PatcherProcessState.Ready || a_newPatcherProcessState >= PatcherProcessState.Locked)
        {
            LogError("State " + a_newPatcherProcessState + " is not a valid state to request.");
            return;
        }

        // Only one run at a time: a running stage, or a Dead patcher, blocks new requests.
        if (ProcessState != PatcherProcessState.Ready)
        {
            LogError("State can only be changed when current state is " + PatcherProcessState.Ready + ". Current state is " + ProcessState + ".");
            return;
        }
        EndState = PatcherEndState.Unknown;
        ProcessState = a_newPatcherProcessState;

        // The stage runs over later frames, so callers watch ProcessState, EndState or
        // PatchingUpdate for the result.
        StartCoroutine(Process());
    }

    // Main coroutine
    public IEnumerator Process()
    {
        try
        {
            // Each pass runs one state step; a request state only switches to its working state,
            // and the next pass does the work. For LoadPlayerBundles, pass one logs, yields a
            // frame and sets LoadingPlayerBundles. Pass two yields, sets ReturnToReady and runs
            // the load stage, and then the loop ends.
            while (ProcessState != PatcherProcessState.ReturnToReady && ProcessState != PatcherProcessState.Dead)
            {
                foreach (object o in Process(ProcessState))
                {
                    yield return o;
                }
            }
        }
        finally
        {
            // Runs when the loop ends or an exception escapes a stage. Working states set
            // ReturnToReady before doing any work, so an exception mid-stage still ends in Ready,
            // while a stage that set Dead stays Dead.
            ProcessState = (ProcessState != PatcherProcessState.ReturnToReady)
                ? PatcherProcessState.Dead : PatcherProcessState.Ready;
        }
    }

    // Main process, broken into seperate state processes
    IEnumerable Process(PatcherProcessState a_state)
    {
        LogStatus("-------- === ProcessState {0}", a_state);

        // Every step waits at least one frame, so a requested stage starts its work only after two
        // frames.
        yield return null;

        switch (a_state)
        {
            // Not reachable through ChangeState, which refuses this value.
            case PatcherProcessState.Uninitialized:
                ProcessState = PatcherProcessState.Ready;

                if (!Application.isPlaying)
                {
                    yield return null;
                }
                break;

            case PatcherProcessState.Initialize:
                ProcessState = PatcherProcessState.Initializing;
                break;

            // Initialization has no work of its own, so the stage ends on this pass.
            case PatcherProcessState.Initializing:
                ProcessState = PatcherProcessState.ReturnToReady;
                break;

            case PatcherProcessState.LoadPlayerBundles:
                ProcessState = PatcherProcessState.LoadingPlayerBundles;
                break;

            case PatcherProcessState.LoadingPlayerBundles:
                // Set before the work so the outer loop stops after this stage, unless the work
                // sets Dead instead.
                ProcessState = PatcherProcessState.ReturnToReady;
                foreach (object o in Process_LoadingPlayerBundles())
                {
                    yield return o;
                }
                break;

            case PatcherProcessState.CheckForPatchOnWeb:
                ProcessState = PatcherProcessState.CheckingForPatchOnWeb;
                break;

            case PatcherProcessState.CheckingForPatchOnWeb:
                ProcessState = PatcherProcessState.ReturnToReady;
                foreach (object o in Process_CheckingForPatchOnWeb())
                {
                    yield return o;
                }
                break;

            case PatcherProcessState.DownloadPatchedBundles:
                ProcessState = PatcherProcessState.DownloadingPatchedBundles;
                break;

            case PatcherProcessState.DownloadingPatchedBundles:
                ProcessState = PatcherProcessState.ReturnToReady;
                foreach (object o in Process_DownloadingPatchedBundles())
                {
                    yield return o;
                }

                break;
        }
    }

    // Inner loop states
    IEnumerable Process_LoadingPlayerBundles()
    {
        // Unload any existing bundles
        if (Bundles != null)
        {
            // Lets a repeated load stage release the bundles held by the previous manifest before
            // Bundles is replaced.
            foreach (object o in Bundles.UnloadAsync())
            {
                yield return o;
            }
        }
        
        // Load the player bundle
        if (m_playerBundleManifest == null)
        {
            // Load the local player manifest
            m_playerBundleManifest = new BundleManifest(Callback);
            // Requests the player's own root bundle at version 0; LoadBundleManifest fills
            // m_playerBundleManifest from the manifest inside it.
            AssetDownloader.Request req = AssetDownloader.Request.FromPlayer(AssetDownloader.AssetType.AssetBundle, PLAYER_ROOT_BUNDLE, 0);
            foreach(object ret in LoadBundleManifest(req, m_playerBundleManifest, 0))
            {
                yield return ret;
            }

            // Verify content in the player bundle
            var verifyResult = m_playerBundleManifest.VerifyContent(null);
            // A player root that fails verification with no unlock codes is fatal. The stage sets
            // Dead, the outer loop ends, and the patcher accepts no further requests.
            if (verifyResult != BundleManifest.VerifyUnlockedContentResult.Valid)
            {
                EndState = PatcherEndState.PlayerBundlesIncorrect;
                ProcessState = PatcherProcessState.Dead;
                yield break;
            }
        }

        // From here on the player manifest is active, so later steps and asset loads have bundles
        // even if no cached root replaces it.
        Bundles = m_playerBundleManifest;

        // If there is a later version of the root bundle in cache, merge it into the player manifest
        if (m_currentBundleManifest == null)
        {
            // -999 marks a missing key. A stored version is used only while Unity's cache still
            // holds Root.ab at that version, so after a cache clear the player manifest stays
            // active.
            int rootVersion = PlayerPrefs.GetInt(RootVersionKey, -999);
            if (rootVersion != -999 && Caching.IsVersionCached("Root.ab", rootVersion))
            {
                BundleManifest currentBundleManifest = new BundleManifest(Callback);
                AssetDownloader.Request req = AssetDownloader.Request.FromUrl(AssetDownloader.AssetType.AssetBundle,
                    AssetFactory.BundleReleaseURL, "Root.ab", rootVersion, 0, 0);
                foreach(object ret in LoadBundleManifest(req, currentBundleManifest, rootVersion))
                {
                    yield return ret;
                }

                // Bundle manifest must be valid
                if (currentBundleManifest.IsValid)
                {
                    // Player settings are imported, and the manifest is kept as the web-patch
                    // fallback, whenever it is valid, even if it does not become active below.
                    currentBundleManifest.ImportPlayerManifestSettings(m_playerBundleManifest);
                    m_currentBundleManifest = currentBundleManifest;

                    // Check if the root bundle differs from the player version
                    if (Bundles.Crc != currentBundleManifest.Crc)
                    {
                        // Verify content in the cached bundle
                        var result = currentBundleManifest.VerifyContent(null);
                        // A cached root replaces the player manifest only when its CRC differs and
                        // it verifies with no unlock codes. InheritState is given the outgoing
                        // manifest, its return value becomes Bundles, and the version is written
                        // back under RootVersionKey.
                        if (result == BundleManifest.VerifyUnlockedContentResult.Valid)
                        {
                            LogStatus("Cached bundle manifest differs from player version. Substituting cached version.");
                            Bundles = currentBundleManifest.InheritState(Bundles);

                            // Update preferences to reflect this
                            PlayerPrefs.SetInt(RootVersionKey, rootVersion);
                            LogStatus("Set {0} to {1}", RootVersionKey, PlayerPrefs.GetInt(RootVersionKey));
                        }
                    }
                }
            }
        }

        // Load the asset manifest from the player pack
        foreach(object ret in LoadAssetManifest(Bundles))
        {
            yield return ret;
        }
    }

    /// <summary>
    /// Web stage; it expects an earlier load stage, since it reads Bundles.Version and imports
    /// settings from m_playerBundleManifest.
    /// </summary>
    IEnumerable Process_CheckingForPatchOnWeb()
    {
        // Attempt to download the next root bundle
        int updateVersion = PlayerPrefs.GetInt(NEXT_ROOT_VERSION_KEY, Bundles.Version);
        // Tries one past the last attempt, or one past the active manifest when nothing was
        // attempted yet. With no stored key and Bundles.Version 7 this requests Root.ab version 8
        // and stores 8, so the following check asks for 9 whatever happens to this one.
        ++updateVersion;
        PlayerPrefs.SetInt(NEXT_ROOT_VERSION_KEY, updateVersion);
        LogStatus("Set {0} to {1}", NEXT_ROOT_VERSION_KEY, PlayerPrefs.GetInt(NEXT_ROOT_VERSION_KEY));
        BundleManifest updatedBundleManifest = new BundleManifest(Callback);
        // Versioned request for the root bundle at the release URL. On a download error
        // LoadBundleManifest never calls Load on updatedBundleManifest.
        AssetDownloader.Request req = AssetDownloader.Request.FromUrl(AssetDownloader.AssetType.AssetBundle, AssetFactory.BundleReleaseURL, "Root.ab", updateVersion, 0, 0);

        foreach(object ret in LoadBundleManifest(req, updatedBundleManifest, updateVersion))
        {
            yield return ret;
        }

        // Attempt to download patch bundles
        if (updatedBundleManifest.IsValid)
        {
            // A valid web root becomes Bundles only when its CRC differs from the active one, but
            // AssetFactory.WebVersion.SetLocalRelease is called either way.
            updatedBundleManifest.ImportPlayerManifestSettings(m_playerBundleManifest);

            // Check if the root bundle differs from the player version
            if(Bundles.Crc != updatedBundleManifest.Crc)
            {
                LogStatus("Web bundle manifest differs from cached version. Substituting web version.");
                Bundles = updatedBundleManifest.InheritState(Bundles);
            }

            AssetFactory.WebVersion.SetLocalRelease();
        }

        // Download all patched
        foreach(object ret in Process_DownloadingPatchedBundles(null))
        {
            yield return ret;
        }
        // This outcome comes from patching with null instead of m_unlockCodes; the stored codes
        // are used by the DownloadPatchedBundles stage.
        EndState = Bundles.EndState;

        if (Bundles.EndState == PatcherEndState.PatchingComplete)
        {
        }

        // Revert back to last valid local manifest if things failed
        else if (m_currentBundleManifest != null
                 && m_currentBundleManifest.Version != Bundles.Version
                 && m_currentBundleManifest.VerifyContent(null) == BundleManifest.VerifyUnlockedContentResult.Valid)
        {
            // The fallback applies only when a cached root exists, its version differs from the
            // one just patched, and it still verifies. It then becomes Bundles and is patched
            // again, and its outcome replaces EndState.
            LogStatus("Web version of manifest download incomplete, falling back to prior manifest");
            Bundles = m_currentBundleManifest.InheritState(Bundles);
            foreach(object ret in Process_DownloadingPatchedBundles(null))
            {
                yield return ret;
            }
            EndState = Bundles.EndState;
        }

        // UnLoad manifests
        m_playerBundleManifest = null;
        // Both manifests are dropped, so the next load stage reads the player root bundle again
        // and searches the cache anew.
        m_currentBundleManifest = null;
    }

    /// <summary>
    /// DownloadPatchedBundles stage: patches the active manifest for the stored unlock codes and
    /// publishes the outcome.
    /// </summary>
    IEnumerable Process_DownloadingPatchedBundles()
    {
        foreach(object ret in Process_DownloadingPatchedBundles(m_unlockCodes))
        {
            yield return ret;
        }
        EndState = Bundles.EndState;
    }

    /// <summary>
    /// Shared patch step: verify, download only when verification fails, then verify again. A
    /// second failure ends with SuccessfulUpdatesButBundlesStillOutOfDate and leaves the asset
    /// manifest and RootVersionKey untouched.
    /// </summary>
    IEnumerable Process_DownloadingPatchedBundles(ICollection<string> a_unlockCodes)
    {
        // Patch the bundles if required
        if (Bundles.IsValid)
        {
            // Cleared first so a result from an earlier run does not survive; each path that runs
            // to its end sets a new one.
            Bundles.EndState = PatcherEndState.Unknown;
            var verifyResult = Bundles.VerifyContent(a_unlockCodes);
            if (verifyResult != BundleManifest.VerifyUnlockedContentResult.Valid)
            {
                foreach(object ret in Bundles.DownloadContent(a_unlockCodes))
                {
                    yield return ret;
                }

                verifyResult = Bundles.VerifyContent(a_unlockCodes);
                if (verifyResult != BundleManifest.VerifyUnlockedContentResult.Valid)
                {
                    LogError("Patch failed. Bundles for unlock codes not up-to-date.");
                    Bundles.EndState = PatcherEndState.SuccessfulUpdatesButBundlesStillOutOfDate;
                    yield break;
                }
            }

            if (verifyResult == BundleManifest.VerifyUnlockedContentResult.Valid)
            {
                foreach(object ret in LoadAssetManifest(Bundles))
                {
                    yield return ret;
                }
                // Recording the verified version lets the next load stage find this root in
                // Unity's cache and use it in place of the player root.
                PlayerPrefs.SetInt(RootVersionKey, Bundles.Version);
                LogStatus("Set {0} to {1}", RootVersionKey, PlayerPrefs.GetInt(RootVersionKey));
                Bundles.EndState = PatcherEndState.PatchingComplete;
            }
        }
        else
        {
            // An invalid manifest is neither verified nor downloaded.
            Bundles.EndState = PatcherEndState.BundleManifestNotValid;
        }
    }

    // Asset Manifest loading...
    IEnumerable LoadBundleManifest(AssetDownloader.Request a_request, BundleManifest a_bundleManifest, int a_version)
    {
        // Helper function to load our bundle manifest list
        {
            // Add the manifest file to our downloader
            AssetDownloader downloader = new AssetDownloader(Callback);
            // Fetches one root bundle and loads its binary manifest into a_bundleManifest with
            // a_version; passing Callback makes this download raise PatchingUpdate progress
            // events.
            downloader.AddRequest(a_request);

            // Download the request!
            foreach(object ret in downloader.BeginAsync(null))
            {
                yield return ret;
            }

            // Retrieve our manifests from the bundle
            if (downloader.Error)
            {
                // On a download error Load is never called and the caller carries on, so callers
                // test IsValid afterwards.
                ReportErrorToLog("Failed to load bundle manifest");
                yield break;
            }

            // Extract the boot strap bundle from the asset
            UnityEngine.AssetBundle bundle = a_request.Result.Object as UnityEngine.AssetBundle;
            AssetFactory.LogAssert(bundle != null, "Unable to extract PlayerRootList asset bundle");

            // The finally unloads the bundle with false, which frees the bundle but keeps objects
            // already loaded from it. In an iterator it runs when the code here completes, when an
            // exception escapes, or when the caller's foreach disposes the enumerator early.
            try
            {
                // Load the asset list
                ManifestType type = ManifestType.BINARY;
                {
                    // Load the asset
                    TextAsset assetList = bundle.Load(BundleManifest.MANIFEST_FILES[(int) type]) as TextAsset;
                    if (assetList == null)
                    {
                        string errtext = string.Format(FAILED_TO_LOAD, BundleManifest.MANIFEST_FILES[(int) type], a_request.AssetName);
                        AssetFactory.LogError(errtext);
                        throw new Exception(errtext);
                    }

                    // Yield cycle
                    yield return null;

                    // Error if its empty
                    if (assetList.bytes.IsNullOrEmpty())
                    {
                        string errtext = string.Format(NO_TEXT, BundleManifest.MANIFEST_FILES[(int) type]);
                        AssetFactory.LogError(errtext);
                        throw new Exception(errtext);
                    }

                    // Yield cycle
                    yield return null;

                    // Load the manifest
                    try
                    {
                        // XML errors are logged and rethrown, so like the missing and empty checks
                        // above they abort the whole stage through the caller chain.
                        a_bundleManifest.Load(assetList, type, a_version);
                    }
                    catch (System.Xml.XmlException e)
                    {
                        AssetFactory.LogError("Failed to load bundle manifests: " + e);
                        throw;
                    }
                }
            }
            finally
            {
                // Cleanup
                bundle.Unload(false);
            }
        }
    }

    // Asset Manifest loading...
    IEnumerable LoadAssetManifest(BundleManifest a_bundleManifest)
    {
        // Helper function to load our asset manifest list
        {
            // Find the bundle containing our manifest
            string path = AssetManifest.MANIFEST_FILES[0];
            // Both manifest files must come from one bundle, since a single request is built from
            // bundleName; empty names are logged and the asserts below check both names and that
            // they match.
            string bundleName = a_bundleManifest.GetBundleName(path);

            if (String.IsNullOrEmpty(bundleName))
            {
                AssetFactory.LogStatus("No bundle found for {0}",path);
            }

            // Find the bundle containing our ref manifest
            string refPath = AssetManifest.REF_MANIFEST_FILES[0];
            string refBundleName = a_bundleManifest.GetBundleName(refPath);

            if (String.IsNullOrEmpty(refBundleName))
            {
                AssetFactory.LogStatus("No bundle found for {0}",refPath);
            }

            AssetFactory.LogErrorAssert(!String.IsNullOrEmpty(bundleName), "No bundle found for AssetManifest");
            AssetFactory.LogErrorAssert(!String.IsNullOrEmpty(refBundleName), "No bundle found for RefAssetManifest");

            AssetFactory.LogErrorAssert(bundleName == refBundleName, "Bundle for {0} [{1}] and {2} [{3}] do not match.", path, bundleName, refPath, refBundleName);

            // Put together the asset list!
            AssetDownloader.Request request = a_bundleManifest.CreateDownloadRequest(bundleName);

            // Validate that the asset manifest *is* loaded
            bool hasChanged = (Assets == null || Assets.AssetCrc != request.AssetCrc);
            // The assert message covers the unchanged case: when the loaded Assets has the
            // request's AssetCrc, it is kept and nothing is loaded.
            AssetFactory.LogAssert(hasChanged, "Asset manifest is same. Continuing to use currently loaded version " + (Assets != null ? Assets.AssetCrc.ToString() : "<null>"));

            // If Asset Manifest has changed, load it
            if(hasChanged)
            {
                // Fetch it!
                UnityEngine.AssetBundle manifestBundle = a_bundleManifest[bundleName];

                // Load it
                AssetManifest assetManifest = new AssetManifest();
                // When the manifest's indexer returns a bundle for this name it is read directly;
                // otherwise the bundle is downloaded through the request built above.
                if (manifestBundle == null)
                {
                    // Download the manifests
                    foreach(object ret in LoadAssetManifest(request, assetManifest, ManifestType.BINARY))
                    {
                        yield return ret;
                    }
                }
                else
                {
                    // Load from the included asset bundle
                    foreach(object ret in LoadAssetManifest(assetManifest, manifestBundle, bundleName, ManifestType.BINARY))
                    {
                        yield return ret;
                    }
                }

                // Set as our currently used if we successfully loaded
                if (manifestBundle != null || request.HasResultObject)
                {
                    // Assets is replaced only when a source bundle was available, so a failed
                    // download keeps the previous asset manifest.
                    Assets = assetManifest;
                }
            }
        }
    }

    /// <summary>
    /// Downloads the asset manifest bundle and loads both manifest files from it; no Callback is
    /// passed to this downloader.
    /// </summary>
    IEnumerable LoadAssetManifest(AssetDownloader.Request a_request, AssetManifest a_assetManifest, ManifestType a_type)
    {
        // Add the manifest file to our downloader
        AssetDownloader downloader = new AssetDownloader(0.05f);
        downloader.AddRequest(a_request);

        // Download the request!
        foreach(object ret in downloader.BeginAsync(null))
        {
            yield return ret;
        }

        // Retrieve our manifests from the bundle
        if (downloader.Error)
        {
            ReportErrorToLog("Failed to load asset manifests");
            yield break;
        }

        // Extract the boot strap bundle from the asset
        UnityEngine.AssetBundle bundle = a_request.Result.Object as UnityEngine.AssetBundle;
        AssetFactory.LogAssert(bundle != null, "Unable to extract PlayerRootList asset bundle");

        // Same cleanup as LoadBundleManifest: the downloaded bundle is unloaded with false once
        // loading ends or fails.
        try
        {
            // Load the manifest
            foreach(object ret in LoadAssetManifest(a_assetManifest, bundle, a_request.AssetName, a_type))
            {
                yield return ret;
            }
        }
        finally
        {
            // Cleanup
            bundle.Unload(false);
        }
    }

    /// <summary>
    /// Reads the main and reference manifest text assets for a_type from an open bundle, throwing
    /// if either is missing or empty, and yields a frame between steps to spread the work. The
    /// caller owns a_bundle and unloads it.
    /// </summary>
    static IEnumerable LoadAssetManifest(AssetManifest a_assetManifest, UnityEngine.AssetBundle a_bundle, string a_bundleName, ManifestType a_type)
    {
        // Load the asset list
        TextAsset assetList = null;
        string path = AssetManifest.MANIFEST_FILES[(int) a_type];
        assetList = a_bundle.Load(path) as TextAsset;
        if (assetList == null)
        {
            string errtext = string.Format(FAILED_TO_LOAD, path, a_bundleName);
            AssetFactory.LogError(errtext);
            throw new Exception(errtext);
        }

        // Yield cycle
        yield return null;

        // Error if its empty
        if (assetList.bytes.IsNullOrEmpty())
        {
            string errtext = string.Format(NO_TEXT, path);
            AssetFactory.LogError(errtext);
            throw new Exception(errtext);
        }

        // Yield cycle
        yield return null;

        // Load the asset list
        TextAsset assetRefList = null;
        string refPath = AssetManifest.REF_MANIFEST_FILES[(int) a_type];
        assetRefList = a_bundle.Load(refPath) as TextAsset;
        if (assetRefList == null)
        {
            string errtext = string.Format(FAILED_TO_LOAD, refPath, a_bundleName);
            AssetFactory.LogError(errtext);
            throw new Exception(errtext);
        }

        // Yield cycle
        yield return null;

        // Error if its empty
        if (assetRefList.bytes.IsNullOrEmpty())
        {
            string errtext = string.Format(NO_TEXT, refPath);
            AssetFactory.LogError(errtext);
            throw new Exception(errtext);
        }

        // Yield cycle
        yield return null;

        // Load the manifest
        try
        {
            // Both lists go to the asset manifest together; an XML error is logged and rethrown.
            a_assetManifest.Load(assetList, assetRefList, a_type);
        }
        catch (System.Xml.XmlException e)
        {
            AssetFactory.LogError("Failed to load asset manifests: " + e);
            throw;
        }
    }


    //
    // Asset loaders in patcher
    //

    // synchronous
    public void LoadBundleForAssetByRefID(int a_refID, bool a_addToExistingLoadedBundles = false)
    {
        // All three bundle loaders do nothing until a load stage sets Bundles; this one resolves
        // the ref ID to an asset ID, then to a path, then to its bundle.
        if (Bundles == null)
        {
            return;
        }

        int assetID = FindIDByRefID(a_refID, false);
        LoadBundleForAsset(assetID, a_addToExistingLoadedBundles);
    }

    // synchronous
    public void LoadBundleForAsset(int a_id, bool a_addToExistingLoadedBundles = false)
    {
        if (Bundles == null)
        {
            return;
        }

        // Find the asset and load it
        AssetPath assetPath = FindAssetPath(a_id, false);
        LoadBundleForAsset(assetPath, a_addToExistingLoadedBundles);
    }

    // synchronous
    public void LoadBundleForAsset(AssetPath a_assetPath, bool a_addToExistingLoadedBundles = false)
    {
        if (Bundles == null)
        {
            return;
        }

        // Find the asset and load it
        string bundle = Bundles.GetBundleName(a_assetPath.FileName);
        // Assets in no bundle and bundles already loaded need no work; otherwise the bundle
        // coroutine is handed to Runnable under the label PatcherLoadBundle.
        if (!string.IsNullOrEmpty(bundle) && !Bundles.IsBundleLoaded(bundle))
        {
            Runnable.Run(Bundles.LoadBundle(bundle, a_addToExistingLoadedBundles, false), "PatcherLoadBundle");
        }
    }

    // synchronous
    protected override T LoadAssetNoValidate<T>(AssetPath a_assetPath, String a_callerName, bool localize = true)
    {
        // Localized once here; false is passed to the base loader so the path is not localized
        // twice.
        if(localize)
        {
            a_assetPath = GetLocalizedAssetPath(a_assetPath);
        }

        // Check in bundles first
        if (Bundles != null)
        {
            T obj = Bundles.LoadAsset<T>(a_assetPath.FileName);
            // A null from the bundles falls through to the base loader.
            if (obj != null)
            {
                return obj;
            }
        }

        // Fallback on base class loading
        return base.LoadAssetNoValidate<T>(a_assetPath, a_callerName, false);
    }


    public override IEnumerator AsyncLoadAsset<T>(AssetPath a_assetPath, LoadDelegate a_delegate = null)
    {
        //This doesn't validate the Asset until the load Coroutine has returned, so we have to validate it to throw the error earlier
        AssetFactory.ValidateLoadAssetPath(a_assetPath);

        // Localized once; AsyncLoadAssetNoValidate below gets false so it does not repeat it.
        a_assetPath = GetLocalizedAssetPath(a_assetPath);

        // Attempt to load it from a bundle first unless we have loaded into the asset manifest
        if (Bundles != null)
        {
            string bundle = Bundles.GetBundleName(a_assetPath.FileName);
            if (!string.IsNullOrEmpty(bundle))
            {
                // Loads the containing bundle first so the asset request below can read from it.
                IEnumerator load = Bundles.LoadBundle(bundle, false, false);
                while (load.MoveNext())
                {
                    yield return load.Current;
                }
            }
        }

        // Load the asset on request!
        AsyncOperation request = AsyncLoadAssetNoValidate<T>(a_assetPath, false);
        yield return request;

        // Validate the bundle being loaded hasn't been unloaded
        T obj = null;
        // While waiting, the bundle may have been unloaded elsewhere; the asset is then dropped
        // and the delegate gets null.
        if (Bundles != null && Bundles.GetBundleName(a_assetPath.FileName) != string.Empty && !Bundles.IsBundleLoaded(Bundles.GetBundleName(a_assetPath.FileName)))
        {
            LogStatus("Bundle has been unloaded; aborting AsyncLoadAsset request for {0}", a_assetPath);
        }
        else
        {
            // Retrieve the asset object
            obj = GetAssetFromAsyncRequest<T>(request);
            if (obj == null)
            {
                LogStatus("AsyncLoadAsset found no asset named {0}", a_assetPath);
            }
        }
        // The delegate runs in every outcome, with null when nothing was found or the bundle was
        // unloaded.
        if (a_delegate != null)
        {
            a_delegate(obj);
        }
    }

    protected override AsyncOperation AsyncLoadAssetNoValidate<T>(AssetPath a_assetPath, bool localize = true)
    {
        if(localize)
        {
            a_assetPath = GetLocalizedAssetPath(a_assetPath);
        }

        // Fetch our bundles first
        if (Bundles != null && Bundles.GetBundleName(a_assetPath.FileName) != string.Empty)
        {
            // Files listed in a bundle are requested from Bundles; the rest go to the base factory
            // with the path already localized.
            return Bundles.AsyncLoadAsset<T>(a_assetPath.FileName);
        }

        // Fallback to base class loading
        return base.AsyncLoadAssetNoValidate<T>(a_assetPath, false);
    }

    protected override T GetAssetFromAsyncRequest<T>(AsyncOperation a_request)
    {
        // Reading asset from a request whose bundle was unloaded can throw NullReferenceException,
        // which is turned into a null result; other request types go to the base factory.
        if (a_request is AssetBundleRequest)
        {
            // Catch error emitted when asset is unloaded before operation completes
            T obj = default(T);
            try
            {
                obj = (a_request as AssetBundleRequest).asset as T;
            }
            catch (NullReferenceException)
            {
            }

            return obj;
        }

        return base.GetAssetFromAsyncRequest<T>(a_request);
    }


    public BundleManifest.VerifyUnlockedContentResult VerifyUnlockedContent()
    {
        // Needs Bundles to be set; checks against the stored unlock codes.
        return Bundles.VerifyContent(m_unlockCodes);
    }

    /// <summary>
    /// Records the new codes even when Bundles is null, so later checks and download stages include
    /// them. Returns true only for MissingRequired or MissingOptional.
    /// </summary>
    public bool IsPatchingNeeded(IEnumerable<string> a_unlockCodesToAdd)
    {
        // Add any newly unlocked codes
        AddUnlockCodes(a_unlockCodesToAdd);

        if (Bundles == null)
        {
            return false;
        }
        BundleManifest.VerifyUnlockedContentResult verifyUnlockedContentResult = VerifyUnlockedContent();
        LogStatus("IsPatchingNeeded - UnlockResult - " + verifyUnlockedContentResult + " unlockCodes = " + this.GetUnlockCodesAsString(","));
        return verifyUnlockedContentResult == BundleManifest.VerifyUnlockedContentResult.MissingRequired || 
            verifyUnlockedContentResult == BundleManifest.VerifyUnlockedContentResult.MissingOptional;
    }

    //
    // Callback handlers
    //

    // Handle any calls back to the patcher
    void Callback(AssetDownloader a_downloader, AssetDownloader.DownloadEvent a_downloadEvent)
    {
        // Expects only Progress events, though others are still forwarded after the assert.
        AssetFactory.LogAssert(a_downloadEvent == AssetDownloader.DownloadEvent.Progress, a_downloadEvent + " " + a_downloader);
        

        // Create a progress event and notify handlers
        PatchEventArgs args = new PatchEventArgs
        {
            Event = a_downloadEvent,
            RequiresProgressBar = a_downloader.RequiresProgressBar,
            TotalDownloadBytes = a_downloader.TotalBytesToDownload,
            FileName = a_downloader.PatchingFile,
            FileProgress = a_downloader.PatchingFileProgress,
            OverallProgress = a_downloader.TotalDownloadProgress,
            ErrorCode = a_downloader.ErrorCode,
            ErrorMessage = a_downloader.ErrorMessage
        };

        if(PatchingUpdate != null)
        {
            PatchingUpdate(this, args);

        }
    }


    //
    //  Version checks
    //


    public delegate void VersionCheckCompleteDelegate(bool a_versionChecked, bool a_outOfDate);

    /// <summary>
    /// Fetches a text list of accepted client versions and compares it with the local version. The
    /// delegate gets (checked, outOfDate): (true, cached result) inside the cache window, (false,
    /// false) with no URL or no readable version, else the fresh result.
    /// </summary>
    public static IEnumerable CheckClientVersion(bool a_forceClientUpdate = false, VersionCheckCompleteDelegate a_delegate = null)
    {
        // Inside the cache window no download happens, and a_forceClientUpdate has no effect on
        // this path.
        if (DateTime.Compare(DateTime.UtcNow, sm_useCachedClientVersionUntil) < 0)
        {
            LogStatus("CheckClientVersion called again within {0} seconds, using cached result", CACHE_CLIENT_VERSION_RESULT_TIME);
            if (a_delegate != null)
            {
                a_delegate(true, sm_clientVersionOutOfDate);
            }
            yield break;
        }
        // Character 26 is split on too, so text made of a, CR, LF, b, LF gives the two entries a
        // and b, with empties removed.
        char[] newLineTrimChars = { '\n', '\r', (char)26 };

        // Get configured version
        ClientVersion configVersion = ClientVersion.ConfigVersion;
        LogStatus("Config version is " + configVersion);
        ClientVersion localVersion = configVersion.LocalVersion;
        LogStatus("Local version is " + localVersion);

        // Get URL to config file
        string sURL = ClientConfig.Instance().Get<string>(CLIENT_VERSION_URL_KEY, null);
        if (string.IsNullOrEmpty(sURL))
        {
            LogStatus("{0} not found in ClientConfig, skipping CheckClientVersion", CLIENT_VERSION_URL_KEY);
            if (a_delegate != null)
            {
                a_delegate(false, false);
            }
            yield break;
        }

        // Create downloader for request
        AssetDownloader downloader = new AssetDownloader();
        AssetDownloader.Request request = AssetDownloader.Request.FromUrlNoCaching(AssetDownloader.AssetType.Text, new Uri(sURL));
        downloader.AddRequest(request);

        foreach(object ret in downloader.BeginAsync())
        {
            yield return ret;
        }

        bool outOfDate = false;
        bool completedCheck = false;

        if (!downloader.Error && request.HasResultObject)
        {
            // Parse results into discrete versions
            string[] remoteVersions = request.Result.Object.ToString().Split(newLineTrimChars, StringSplitOptions.RemoveEmptyEntries);
            bool match = false;

            foreach(string vers in remoteVersions)
            {
                ClientVersion remoteVersion = ClientVersion.FromText(vers);

                // Ensure it actually had some data (and skip it if it doesn't)
                if (!remoteVersion.IsVersionEmpty)
                {
                    // Any entry that parses to a non-empty version completes the check; the first
                    // exact match with the local version stops the scan and becomes
                    // AssetFactory.WebVersion.
                    completedCheck = true;
                    LogStatus("CheckClientVersion - localVersion [" + localVersion + "] ; webVersion [" + remoteVersion + "]");
                    // Compare properly formed version values
                    if (localVersion.Version.Equals(remoteVersion.Version))
                    {
                        LogStatus("CheckClientVersion - *** version match [" + localVersion + "]");
                        // Store the remote version string for posting with PlayURL
                        AssetFactory.WebVersion = remoteVersion;
                        match = true;
                        break;
                    }
                }
            }
            if (!completedCheck)
            {
                LogWarning("Failed to find any remote versions, request text is \"{0}\"", request.Result.Object.ToString());
            }

            // If the list holds two non-empty versions and neither equals the local one, the check
            // completes with outOfDate true.
            if (completedCheck && !match) outOfDate = true;
        }
        else
        {
            LogStatus("Failed to check client version, URL = {0}, LocalVersion = {1}, Error = {2}", sURL, localVersion, downloader.ErrorCode + " " + downloader.ErrorMessage );
        }

        // Only completed checks are cached, so a download error or an unreadable list is retried
        // on the next call.
        if (completedCheck)
        {
            sm_clientVersionOutOfDate = outOfDate;
            sm_useCachedClientVersionUntil = DateTime.UtcNow.AddSeconds(CACHE_CLIENT_VERSION_RESULT_TIME);
        }

        // Call back with result
        if (a_delegate != null)
        {
            a_delegate(completedCheck, outOfDate);
        }

        // Quits only when the caller asked for it and this fresh check found no match.
        if (a_forceClientUpdate && outOfDate)
        {
            QuitForUpdate();
        }
    }

    /// <summary>
    /// Opens the configured update URL, else the native store page for the package name, else only
    /// logs an error; the application quits in all three cases.
    /// </summary>
    public static void QuitForUpdate()
    {
        string updateURL = ClientConfig.Instance().Get<string>(CLIENT_UPDATE_URL_KEY, null);

        if (string.IsNullOrEmpty(updateURL))
        {
            string packageName = ApplicationSettings.Instance()["proj.PackageName"];
            if (!string.IsNullOrEmpty(packageName))
            {
                Platform.Utility.NativeStore.Open(packageName);
            }
            else
            {
                LogError("Game Update Required: No ClientUpdateURLKey or PackageName defined");
            }
        }
        else
        {
            Application.OpenURL(updateURL);
        }
        Application.Quit();
    }

    //
    // Unlock Code management
    //

    public void AddUnlockCodes(params string[] a_codes)
    {
        // The cast selects the IEnumerable overload; without it the call would bind to this params
        // overload again and recurse.
        AddUnlockCodes((IEnumerable<string>)a_codes);
    }

    public void AddUnlockCodes(IEnumerable<string> a_codes)
    {
        if (a_codes != null)
        {
            foreach (string s in a_codes)
            {
                // Null, empty and already present codes are skipped, so the list keeps its
                // first-insertion order.
                if (!string.IsNullOrEmpty(s) && !m_unlockCodes.Contains(s))
                {
                    m_unlockCodes.Add(s);
                }
            }
        }
    }

    public bool TestUnlockCodes(params string[] a_codes)
    {
        return TestUnlockCodes((IEnumerable<string>)a_codes);
    }

    /// <summary>
    /// True when every non-empty code is already stored; a null input, an empty one, or one with
    /// only empty entries returns true.
    /// </summary>
    public bool TestUnlockCodes(IEnumerable<string> a_codes)
    {
        if (a_codes != null)
        {
            foreach (string s in a_codes)
            {
                if (!string.IsNullOrEmpty(s) && !m_unlockCodes.Contains(s))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Cleared codes are no longer passed to later verify and download stages.
    /// </summary>
    public void ClearUnlockCodes()
    {
        m_unlockCodes.Clear();
    }

    public string GetUnlockCodesAsString(string a_delimiter = ", ")
    {
        // An empty list gives an empty string.
        return string.Join(a_delimiter, m_unlockCodes.ToArray());
    }

}
