/// <summary>
/// #defines for development builds
/// </summary>
#define DEBUG_OUTPUT

using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// Content bundle manifest data maintenance and management class.
/// </summary>
public class BundleManifest
{
    /// <summary>
    /// Largest seen manifest size. This is a safeguard to prevent abnormal JSON doc sizes from causing exceptions.
    /// </summary>
    public const uint LARGEST_SEEN_MANIFEST_SIZE = 2097152; // 2MB

    /// <summary>
    /// Manifest file names
    /// </summary>
    public static readonly string[] MANIFEST_FILES = { "BundleManifest.bytes", "BundleManifestJSON.txt" };
    public const string MANIFEST_FILE = "BundleManifest";

    /// <summary>
    /// Expansion asset names and source paths
    /// Only here so a centralized location for all download/storage paths to all assets.
    /// </summary>
    public const string ROOT_NAME = "Root";
    public const string ROOT_BUNDLE = "Root.ab";
    public const string LANG_NAME = "Lang";
    public const string LANG_BUNDLE = "Lang.ab";

    /// <summary>
    /// The asset downloader status callback
    /// </summary>
    protected readonly AssetDownloader.StatusCallback m_statusCallback;

    /// <summary>
    /// Members are numbered by severity, from Valid = 1 to MissingRequired = 3. VerifyContent keeps
    /// the highest value it sees, so a single missing required bundle outweighs any number of
    /// missing optional ones.
    /// </summary>
    public enum VerifyUnlockedContentResult
    {
        Error = 0,
        Valid = 1,
        MissingOptional = 2,
        MissingRequired = 3
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="BundleManifest"/> is valid.
    /// </summary>
    /// <value><c>true</c> if is valid; otherwise, <c>false</c>.</value>
    public bool IsValid { get; private set; }

    /// <summary>
    /// CRC for the bundle manifest asset
    /// </summary>
    public int Crc { get; private set; }

    /// <summary>
    /// Version declared for the bundle manifest asset
    /// </summary>
    public int Version { get; private set; }

    /// <summary>
    /// Gets or sets the end state for the asset factory patching instance of this bundle manifest
    /// </summary>
    /// <value>The end state.</value>
    public AssetFactoryPatcher.PatcherEndState EndState { get; set; }

    /// <summary>
    /// Gets the last error code.
    /// </summary>
    /// <value>The last error code.</value>
    public AssetDownloader.ResultCode LastErrorCode { get; private set; }

    /// <summary>
    /// Gets the last error message.
    /// </summary>
    /// <value>The last error message.</value>
    public string LastErrorText { get; private set; }

    /// <summary>
    /// Indexer for retrieving assetbundles.
    /// </summary>
    /// <value>The assetbundle for the given name if it is loaded, null otherwise.</value>
    /// <param name="a_bundleName">The name of the assetbundle to retrieve.</param>
    public AssetBundle this[string a_bundleName]
    {
        get
        {
            // Load must have run far enough to create m_bundlesByName before this is used. The
            // result is null both for a name not in the manifest and for a known bundle whose
            // AssetBundle is not held.
            BMEntry be = null;

            return m_bundlesByName.TryGetValue(a_bundleName, out be) ? be.m_assetBundle : null;
        }
    }

    /// <summary>
    /// The list of bundles found in the assetbundle manifest loaded
    /// </summary>
    List<BMEntry> m_bundleList;

    /// <summary>
    /// The dictionary of bundles by bundle name.
    /// </summary>
    Dictionary<string, BMEntry> m_bundlesByName;

    /// <summary>
    /// The dictionary of bundles by scene name found in the asset bundle
    /// </summary>
    Dictionary<string, BMEntry> m_bundlesByScene;

    /// <summary>
    /// The dictionary of bundles by asset name found in the asset bundle
    /// </summary>
    Dictionary<string, BMEntry> m_bundlesByAssetName;

    /// <summary>
    /// Gets a list of boundles currently loading.
    /// </summary>
    /// <value>The pending bundles.</value>
    List<string> m_pendingBundles = new List<string>();

    /// <summary>
    /// Initializes a new instance of the <see cref="BundleManifest"/> class.
    /// </summary>
    /// <param name="a_statusCallback">The <see cref="AssetDownloader.StatusCallback"/> to use when downloading bundles.</param>
    public BundleManifest(AssetDownloader.StatusCallback a_statusCallback)
    {
        m_statusCallback = a_statusCallback;
    }

    /// <summary>
    /// Creates a download request for the specified bundle.
    /// </summary>
    /// <returns>The download request.</returns>
    /// <param name="a_bundleName">The bundle entry.</param>
    public AssetDownloader.Request CreateDownloadRequest(string a_bundleName)
    {
        BMEntry be;

        // Returns null when the name is not in the manifest. Otherwise it builds the request
        // against AssetFactory.BundleReleaseURL.
        return m_bundlesByName.TryGetValue(a_bundleName, out be) ? CreateDownloadRequest(be, AssetFactory.BundleReleaseURL) : null;
    }

    /// <summary>
    /// Creates a download request for the specified bundle.
    /// </summary>
    /// <returns>The download request.</returns>
    /// <param name="a_be">The bundle to create a download request for.</param>
    /// <param name="a_bundleUrl">Override URL AssetFactory.s_assetUrlPath.</param>
    public static AssetDownloader.Request CreateDownloadRequest(BMEntry a_be, string a_bundleUrl)
    {
        // Bundles shipped with the player are requested by name and size only. Other bundles also
        // carry version and crc, which a URL fetch can use for cache matching. The entry itself
        // goes in as user data, so the completion callback in DownloadBundles can cast it back.
        return a_be.IsPlayerBundle ?
            AssetDownloader.Request.FromPlayer(
                AssetDownloader.AssetType.AssetBundle,
                a_be.m_name,
                a_be.m_size,
                a_be) :
            AssetDownloader.Request.FromUrl(
                AssetDownloader.AssetType.AssetBundle,
                a_bundleUrl, // AssetFactory.BundleReleaseURL
                a_be.m_name,
                a_be.m_version,
                a_be.m_size,
                a_be.m_crc,
                a_be);
    }

    /// <summary>
    /// Load this instance.
    /// </summary>
    /// <param name="a_text">Input TextAsset Class.</param>
    /// <param name="a_manifestType">Manifest type.</param>
    /// <param name="a_version">Manifest version.</param>
    public void Load(TextAsset a_text, ManifestType a_manifestType, int a_version)
    {
        // asset factory bundle manifest - json/byte[] deserializer
        try
        {
            // The stopwatch is stopped right after parsing, so the logged time covers
            // deserialization only, not building the lookup tables.
            var timer = System.Diagnostics.Stopwatch.StartNew();
            // Crc and Version are set before parsing, so they keep these values even if parsing
            // later throws and IsValid is not set.
            Crc = new Ionic.Crc.CRC32().GetCrc32(new System.IO.MemoryStream(a_text.bytes));
            Version = a_version;

            BMList bundleList = null;

            Newtonsoft.Json.JsonSerializerSettings settings;
            // If the type is neither JSON nor BYTES, bundleList stays null and the exception below
            // is raised and then caught.
            if (a_manifestType == ManifestType.JSON)
            {
                settings = new Newtonsoft.Json.JsonSerializerSettings();
                // JSON members with no matching BMList field are skipped instead of causing a
                // deserialization error.
                settings.MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore;
                bundleList = Newtonsoft.Json.JsonConvert.DeserializeObject<BMList>(a_text.text, settings);
            }
            else if (a_manifestType == ManifestType.BYTES)
            {
                bundleList = BMList.FromByteArray(a_text.bytes);
            }

            timer.Stop();
            AssetFactory.LogStatus("BundleManifest load time : {0}ms", timer.ElapsedMilliseconds);
            if (bundleList == null)
            {
                AssetFactory.LogError("Failed to load BundleList class from asset.");
                throw new System.Exception("Failed to load BundleList class from asset.");
            }

            // debug output generation
            var debugOutput = new System.Text.StringBuilder();
            // In the log line, "*" marks a bundle included in the player and "+" an always-loaded
            // one, and each of its scenes follows after "/". For example, a Root bundle that ships
            // with the player, is always loaded and holds scene Menu is logged as " -
            // [Root*+]/Menu".
            debugOutput.Append("Bundles, Scenes, and order");

            // initialize bundle information from bundle manifest
            {
                // Every lookup is rebuilt from scratch, so a second Load on the same instance
                // discards the earlier entries and their loaded state. InheritState is what
                // carries loaded bundles across manifests.
                m_bundleList = new List<BMEntry>();
                m_bundlesByName = new Dictionary<string, BMEntry>();
                m_bundlesByScene = new Dictionary<string, BMEntry>();
                m_bundlesByAssetName = new Dictionary<string, BMEntry>();
                foreach (var be in bundleList.items)
                {
                    m_bundleList.Add(be);
                    // A repeated bundle name makes Add throw. The catch below then swallows the
                    // exception, leaving the tables partly filled and IsValid unchanged.
                    m_bundlesByName.Add(be.m_name, be);
                    debugOutput.Append(" - [").Append(be.m_name);
                    if (be.m_includedInPlayer)
                        debugOutput.Append("*");
                    if (be.m_alwaysLoaded)
                        debugOutput.Append("+");
                    debugOutput.Append("]");
                    if (be.m_zscenes != null)
                    {
                        foreach (var sceneName in be.m_zscenes)
                        {
                            // Scene names must be unique across bundles, since a duplicate makes
                            // Add throw just like a duplicate bundle name.
                            m_bundlesByScene.Add(sceneName, be);
                            debugOutput.Append("/").Append(sceneName);
                        }
                        // no longer need these
                        be.m_zscenes = null;
                    }
                    if (be.m_zassets != null)
                    {
                        foreach (var assetName in be.m_zassets)
                        {
                            // Asset names use the indexer rather than Add, so a repeated asset
                            // name does not throw. The bundle listed last in the manifest wins the
                            // lookup.
                            m_bundlesByAssetName[assetName] = be;
                        }
                    }
                    // Asset lists are always cleared once indexed, even when there were none.
                    // Scene lists are cleared only inside the branch above.
                    be.m_zassets = null;

                    // if the version is cached, mark it as used because it will not even attempt to check for updates via the web anymore but if we try to purge the cache it wont clean any dangling files.
                    if (Caching.IsVersionCached(be.m_name, be.m_version))
                    {
                        // Only versions already present in Unity's cache are touched here; marking
                        // them used keeps them from being treated as stale during a cache purge.
                        Caching.MarkAsUsed(be.m_name, be.m_version);
                    }
                }
            }

            // IsValid is only ever set here, after every entry was indexed without throwing.
            IsValid = true;
            AssetFactory.LogStatus(debugOutput.ToString());
        }
        catch (System.Exception ex)
        {
            // Exceptions do not propagate. Callers learn of a failure only through IsValid and the
            // logged error.
            AssetFactory.LogError("Bundle manifest loading failed: {0}", ex);
        }
    }

    /// <summary>
    /// Imports the player manifest settings to make sure the player bundles deployed with application doens't get updated to a newer version.
    /// </summary>
    /// <param name="a_playerBundleManifest">A_player bundle manifest.</param>
    public void ImportPlayerManifestSettings(BundleManifest a_playerBundleManifest)
    {
        // Only bundles present in both manifests are affected. Entries found only in the player
        // manifest are ignored, and entries found only here are left as they are.
        foreach (BMEntry be in a_playerBundleManifest.m_bundleList)
        {
            BMEntry initialized;
            if (this.m_bundlesByName.TryGetValue(be.m_name, out initialized) == true)
            {
                initialized.SetRootBundleVersion(be);
            }
        }
    }

    /// <summary>
    /// Called after a manifest is loaded to bring over the state of an existing manifest so re-downloads/loads aren't required and actual state is mirrored.
    /// </summary>
    /// <returns>Returns itself</returns>
    /// <param name="a_bundleManifest">Bundle manifest to brign state and data over from. Normally this is a new BundleManifest loaded from a new BundleManifestJson file recevied as a manifest update.</param>
    public BundleManifest InheritState(BundleManifest a_bundleManifest)
    {
        // Inheriting from itself is a no-op. This still returns the instance, so calls can be
        // chained.
        if (this != a_bundleManifest)
        {
            foreach (BMEntry me in this.m_bundleList)
            {
                BMEntry them = null;
                // Only bundles the other manifest reports as loaded are carried over. A bundle
                // that was dropped from this manifest by name simply loses that state here.
                if (a_bundleManifest.m_bundlesByName.TryGetValue(me.m_name, out them) && them.m_loadedInMemory)
                {
                    AssetFactory.LogStatus("Bundle " + me.m_name + " is currently loaded in memory. State saved.");
                    me.m_loadedInMemory = them.m_loadedInMemory;
                    // Both manifests' entries now refer to the same AssetBundle object. Unloading
                    // through either one releases it for both.
                    me.m_assetBundle = them.m_assetBundle;
                }
            }
        }
        return this;
    }

    /// <summary>
    /// Loads the asset from a bundle that has been loaded into ram.
    /// </summary>
    /// <param name="a_assetName">Asset name.</param>
    /// <typeparam name="T">Type to convert loaded asset as</typeparam>
    public T LoadAsset<T>(string a_assetName)
        where T : UnityEngine.Object
    {
        BMEntry bme;
        if (!string.IsNullOrEmpty(a_assetName) &&
            m_bundlesByAssetName.TryGetValue(a_assetName, out bme))
        {
            // The assert only logs an error; it does not stop execution. The bundle not being
            // loaded is still handled by returning null below.
            AssetFactory.LogErrorAssert(bme.m_assetBundle != null,
                                        "LoadAsset<{0}> for asset {1} found bundle {2}, but the bundle is not loaded.",
                                        typeof(T).Name, a_assetName, bme.m_name);
            // The result is null for an empty name, an asset not mapped to any bundle, or a mapped
            // bundle that is not currently held.
            return bme.m_assetBundle != null ? AssetFactory.ConvertToType<T>(bme.m_assetBundle.Load(a_assetName), false) : null;
        }
        return null;
    }

    /// <summary>
    /// Loads the asset from a bundle asynchronously that has been loaded in ram
    /// </summary>
    /// <returns>The AsyncOperation instance to monitor the status of the asset load</returns>
    /// <param name="a_assetName">Asset name.</param>
    /// <typeparam name="T">Type to convert loaded asset as</typeparam>
    public AsyncOperation AsyncLoadAsset<T>(string a_assetName)
        where T : UnityEngine.Object
    {
        BMEntry bme;
        if (!string.IsNullOrEmpty(a_assetName) &&
            m_bundlesByAssetName.TryGetValue(a_assetName, out bme))
        {
            AssetFactory.LogErrorAssert(bme.m_assetBundle != null,
                "AsyncLoadAsset<{0}> for asset {1} found bundle {2}, but the bundle is not loaded.",
                typeof(T).Name, a_assetName, bme.m_name);
            // Passing typeof(T) asks Unity to load only an asset of that type under the name. The
            // returned operation must be polled or yielded until it completes.
            return bme.m_assetBundle != null ? bme.m_assetBundle.LoadAsync(a_assetName, typeof(T)) : null;
        }
        return null;
    }

    /// <summary>
    /// Verifies required and optional bundles against list of active INAPP unlock codes.
    ///
    ///      Returns true and all bundles required for the given unlock code are present.
    ///      Returns false if a required bundle is missing.
    ///      Returns false if an optional bundle required for a given unlock code is missing
    ///      and appends messages and the names of the bundles to the given string builder.
    /// </summary>
    /// <returns>A result of whether the content is all valid, any optional content is missing or required content is missing.</returns>
    /// <param name="a_activeUnlockCodes">Set of active unlock codes.</param>
    public VerifyUnlockedContentResult VerifyContent(ICollection<string> a_activeUnlockCodes)
    {
        // Before a successful Load there is no bundle list, so all content is reported as missing
        // and required.
        if (m_bundleList == null) return VerifyUnlockedContentResult.MissingRequired;
        VerifyUnlockedContentResult result = VerifyUnlockedContentResult.Valid;
        var warns = new System.Text.StringBuilder(499);

        foreach (BMEntry be in m_bundleList)
        {
            VerifyUnlockedContentResult curBundleResult = VerifyUnlockedContentResult.Valid;
            // Bundles shipped with the player, always loaded or always downloaded count as
            // required whatever the unlock codes are. If any of them still needs patching, the
            // result is MissingRequired.
            if ((be.m_includedInPlayer || be.m_alwaysLoaded || be.m_alwaysDownloaded) && be.IsPatchingRequired)
            {
                AssetFactory.LogStatus(be.m_name + " required.");
                curBundleResult = VerifyUnlockedContentResult.MissingRequired;
            }
            else if (be.m_requiredCodes != null && be.m_requiredCodes.Length > 0 && a_activeUnlockCodes != null && a_activeUnlockCodes.Count > 0)
            {
                curBundleResult = VerifyContent_CheckCodes(warns, a_activeUnlockCodes, be);
            }

            // The overall result only rises. For example, Valid (1) then MissingOptional (2) gives
            // 2, a later MissingRequired (3) gives 3, and a later Valid (1) does not lower it.
            // Since result is never set to Error here, the first test always holds.
            if ((int)result > 0 && (int)result < (int)curBundleResult)
                result = curBundleResult;
        }

        // Names of code-gated bundles found missing are appended to warns by
        // VerifyContent_CheckCodes, each with a leading ", ". They therefore follow directly after
        // the result in the log line.
        AssetFactory.LogStatus("BundleManifest VerifyContent for unlock codes [{0}] result = {1}{2}",
            a_activeUnlockCodes != null && a_activeUnlockCodes.Count > 0 ? string.Join(",", a_activeUnlockCodes.ToArray()) : "<none>",
            result,
            warns.ToString());
        return result;
    }

    /// <summary>
    /// Verifies the contents of the played bundles based on the given list of active unlock codes.
    /// </summary>
    /// <returns>Result of invalididy. Valid result will appender contents of warns and return VerifyUnlockedContentResult.Valid.</returns>
    /// <param name="a_sb">String buffer to place verification result messages if result is not valid or MissingOptional.</param>
    /// <param name="a_activeUnlockCodes">Container with all active unlock codes.</param>
    /// <param name="a_be">Bundle entry to verify.</param>
    VerifyUnlockedContentResult VerifyContent_CheckCodes(StringBuilder a_sb, IEnumerable<string> a_activeUnlockCodes, BMEntry a_be)
    {
        IList<string> beReqAry = a_be.m_requiredCodes;
        // Stops at the first active code that unlocks this bundle and finds something missing. If
        // every matching code finds everything present, the loop runs on and the result is Valid.
        foreach (var code in a_activeUnlockCodes)
        {
            if (beReqAry.Contains(code))
            {
                // A bundle that is unlocked but not yet patched counts as missing optional
                // content, not as an error.
                if (a_be.IsPatchingRequired)
                {
                    a_sb.Append(", ").Append(a_be.m_name);
                    return VerifyUnlockedContentResult.MissingOptional;
                }
                else if (a_be.m_requiredBundleNames != null)
                {
                    BMEntry rbe;
                    foreach (var requiredBundleName in a_be.m_requiredBundleNames)
                    {
                        if (!m_bundlesByName.TryGetValue(requiredBundleName, out rbe))
                        {
                            // A dependency name missing from the manifest is logged but does not
                            // change the result. The check moves on to the next dependency.
                            AssetFactory.LogError(requiredBundleName + " required by " + a_be.m_name + " but not found.");
                        }
                        else if (rbe.IsPatchingRequired)
                        {
                            // What gets recorded is the name of the dependent bundle, not the name
                            // of the dependency that needs patching.
                            a_sb.Append(", ").Append(a_be.m_name);
                            return VerifyUnlockedContentResult.MissingOptional;
                        }
                    }
                }
            }
        }
        return VerifyUnlockedContentResult.Valid;
    }

    /// <summary>
    /// Verifies the required bundles for the specified bundle.
    /// </summary>
    /// <returns>true if all required bundles, including the bundle named for verification, have been loaded to memory.</returns>
    /// <param name="a_bundleName">Name of the bundle to verify.</param>
    /// <param name="a_mustBeInMemory">If set to <c>true</c> bundle must be in memory.</param>
    public bool VerifyRequiredBundles(string a_bundleName, bool a_mustBeInMemory = false)
    {
        // An empty name or a name not in the manifest gives false, just as unmet requirements do,
        // so callers cannot tell the two apart except from the log.
        if (string.IsNullOrEmpty(a_bundleName))
        {
            AssetFactory.LogError("VerifyRequiredBundles requested for an empty bundle name.");
            return false;
        }
        BMEntry be = null;
        if (!m_bundlesByName.TryGetValue(a_bundleName, out be))
        {
            AssetFactory.LogError("VerifyRequiredBundles " + a_bundleName + " requested but it does not exist in the bundle manifest.");
            return false;
        }

        // dlcIdx walks m_requiredBundleNames in step with m_bundleList, so required names must
        // appear in manifest order. With required [A, C] and list [A, B, C], both A and C match.
        // With required [C, A], C matches and A, already passed, is never checked.
        int dlcIdx = 0;
        foreach (BMEntry each in m_bundleList)
        {
            bool isRequiredBundle = be.m_requiredBundleNames != null && dlcIdx < be.m_requiredBundleNames.Length && be.m_requiredBundleNames[dlcIdx] == each.m_name;
            if (isRequiredBundle)
            {
                ++dlcIdx;
            }
            // The bundle being checked, its listed dependencies and every always-loaded bundle
            // must all be current. With a_mustBeInMemory they must also be loaded.
            if (isRequiredBundle || each.m_alwaysLoaded || each.m_name == a_bundleName)
            {
                if (a_mustBeInMemory && !each.m_loadedInMemory)
                    return false;
                if (each.IsPatchingRequired)
                    return false;
            }
        }
        // Reached only when no checked bundle is stale or, where required, unloaded.
        return true;
    }

    /// <summary>
    /// get the name of a bundle given an asset name
    /// </summary>
    /// <returns>Returns the bundle if it contains the asset.</returns>
    /// <param name="a_assetName">Asset name.</param>
    public string GetBundleName(string a_assetName)
    {
        BMEntry bme = null;
        if (!string.IsNullOrEmpty(a_assetName) &&
            m_bundlesByAssetName.TryGetValue(a_assetName, out bme) == true)
        {
            return bme.m_name;
        }
        // Unlike GetBundleNameForScene, which returns null, this returns an empty string when the
        // asset is unknown or the name is empty.
        return string.Empty;
    }

    /// <summary>
    /// Determines whether a bundle is loaded
    /// </summary>
    /// <returns><c>true</c> if is bundle loaded the specified a_bundleName; otherwise, <c>false</c>.</returns>
    /// <param name="a_bundleName">Bundle name.</param>
    public bool IsBundleLoaded(string a_bundleName)
    {
        BMEntry be;
        // A name not in the manifest gives false, the same as a known bundle that is not loaded.
        return m_bundlesByName.TryGetValue(a_bundleName, out be) && be.m_loadedInMemory;
    }

    /// <summary>
    /// Determines whether a bundle is in the process of beign loaded
    /// </summary>
    /// <returns><c>true</c> if is bundle loading the specified a_bundleName; otherwise, <c>false</c>.</returns>
    /// <param name="a_bundleName">Bundle name.</param>
    public bool IsBundleLoading(string a_bundleName)
    {
        // Names enter m_pendingBundles when LoadBundle begins its work and leave at its final
        // step, so this is true only while such a coroutine is in progress.
        return m_pendingBundles.Contains(a_bundleName);
    }

    /// <summary>
    /// Gets the name of the bundle containing the given scene name.
    /// </summary>
    /// <returns>The name of the bundle if it can be found; otherwise null.</returns>
    /// <param name="a_sceneName">Scene name to look for in loaded bundles.</param>
    public string GetBundleNameForScene(string a_sceneName)
    {
        if (string.IsNullOrEmpty(a_sceneName))
        {
            return null;
        }
        BMEntry be;
        return !m_bundlesByScene.TryGetValue(a_sceneName, out be) ? null : be.m_name;
    }

    /// <summary>
    /// Determines whether the scene bundle has been loaded for the given scene name.
    /// </summary>
    /// <returns><c>true</c> if is scene bundle loaded the specified a_sceneName; otherwise, <c>false</c>.</returns>
    /// <param name="a_sceneName">Scene name.</param>
    public bool IsSceneBundleLoaded(string a_sceneName)
    {
        var bundleName = GetBundleNameForScene(a_sceneName);
        // Scenes not mapped to any bundle give false.
        return !string.IsNullOrEmpty(bundleName) && IsBundleLoaded(bundleName);
    }

    /// <summary>
    /// Downloads all contents based on the given set of unlock codes.
    /// </summary>
    /// <returns>A coroutine.</returns>
    /// <param name="a_activeUnlockCodes">Set of active unlock codes. If this is NULL or is empty then all content is downloaded.</param>
    public IEnumerable DownloadContent(ICollection<string> a_activeUnlockCodes)
    {
        // Without any codes, only bundles that pass the predownload test and still need patching
        // are queued. The code-gated branch is skipped entirely.
        bool unlockCodesSupplied = a_activeUnlockCodes != null && a_activeUnlockCodes.Count > 0;
        AssetFactory.LogStatus("DownloadContent: " + (unlockCodesSupplied ? string.Join("; ", a_activeUnlockCodes.ToArray()) : "<empty>"));

        // create a list of all the bundles that need download first
        List<BMEntry> download = new List<BMEntry>();

        // default manifest
        foreach (BMEntry be in m_bundleList)
        {
            // pre-download eligible bundles (IE: normal language) will download regardless
            if (!download.Contains(be) && be.IsPredownloadEligible && be.IsPatchingRequired)
            {
                AssetFactory.LogStatus("... patching predownload eligible " + be.m_name);
                // The Contains checks keep a bundle from being queued twice, whether it is reached
                // through more than one code or as another bundle's dependency.
                download.Add(be);
            }
            else if (unlockCodesSupplied && be.HasRequiredCodes)
            {
                // this is an optional bundle, will require sku code patching or subsequent call to download with unlock codes at a later time to acquire
                IList<string> reqdCodes = be.m_requiredCodes;
                foreach (var code in a_activeUnlockCodes)
                {
                    if (reqdCodes.Contains(code))
                    {
                        if (!download.Contains(be) && be.IsPatchingRequired)
                        {
                            AssetFactory.LogStatus("... patching " + be.m_name + " reqd by code " + code);
                            download.Add(be);
                        }
                        // Dependencies are queued whenever their code-gated owner is unlocked,
                        // even if the owner itself is already up to date.
                        if (be.m_requiredBundleNames != null)
                        {
                            foreach (var requiredBundleName in be.m_requiredBundleNames)
                            {
                                BMEntry rbe = null;
                                if (!m_bundlesByName.TryGetValue(requiredBundleName, out rbe))
                                {
                                    // A dependency name missing from the manifest is logged and
                                    // skipped. The rest of the list is still processed.
                                    AssetFactory.LogError(requiredBundleName + " required by " + be.m_name + " but not found.");
                                }
                                else if (!download.Contains(rbe) && rbe.IsPatchingRequired)
                                {
                                    AssetFactory.LogStatus("... patching " + rbe.m_name + " reqd by code " + code);
                                    download.Add(rbe);
                                }
                            }
                        }
                    }
                }
            }
            // Yields once per manifest entry, so building the list is spread over several steps of
            // the coroutine.
            yield return null;
        }

        // download everything
        if (download.Count > 0)
        {
            // Passing true means downloaded bundles that are not always loaded are released as
            // soon as they arrive. This call therefore fills the download cache without keeping
            // that content in memory.
            foreach (var step in DownloadBundles(download, true))
            {
                yield return step;
            }
        }

        yield break;
    }

    /// <summary>
    /// Downloads the specified collection of bundles.
    /// </summary>
    /// <returns>A coroutine.</returns>
    /// <param name="a_download">collection of bundles to download.</param>
    /// <param name="a_doNotKeepLoaded">If set to <c>true</c> do not keep loaded.</param>
    IEnumerable DownloadBundles(ICollection<BMEntry> a_download, bool a_doNotKeepLoaded = false)
    {
        // A fresh downloader is used for each batch, and the callback below is the only place
        // where results reach the bundle entries.
        AssetDownloader downloader = new AssetDownloader(m_statusCallback);

        // create a list of download requests to be submitted by the downloader
        var todo = new List<AssetDownloader.Request>();
        foreach (BMEntry be in a_download)
        {
            todo.Add(CreateDownloadRequest(be, AssetFactory.BundleReleaseURL));

            // Yields once for each request built, before any download starts.
            yield return null;
        }

        // initiate downloads
        yield return downloader.Start(todo, (AssetDownloader a_downloader, AssetDownloader.Request a_request, ref bool a_cancel, ref string a_reason) =>
            {
                if (a_request.Result != null)
                {
                    if (a_request.Result.Error)
                    {
                        // A failed request only records the error code and text. It does not set
                        // a_cancel, so later requests still run.
                        this.LastErrorCode = a_request.Result.ErrorCode;
                        this.LastErrorText = a_request.Result.ErrorMessage;
                    }
                    else
                    {
                        BMEntry be = (BMEntry)a_request.UserData;

                        AssetBundle ab = a_request.Result.Object as AssetBundle;

                        // A request that reports success but yields no AssetBundle cancels the
                        // remaining downloads, and a_reason explains the stop.
                        if (ab == null)
                        {
                            a_cancel = true;
                            a_reason = "Download failed for - " + be.m_name + " Stopping downloads of further bundles";
                        }
                        else
                        {
                            // Always-loaded bundles are kept even when the caller asked not to
                            // keep bundles loaded. With a_doNotKeepLoaded false, nothing is
                            // unloaded here.
                            bool doUnload = !be.m_alwaysLoaded && a_doNotKeepLoaded;
                            if (doUnload)
                            {
                                AssetFactory.LogStatus("Unloading " + be.m_name);
                                // Unload(false) frees the bundle but leaves assets already loaded
                                // from it alive.
                                ab.Unload(false);
                                ab = null;
                                be.m_loadedInMemory = false;
                            }
                            be.m_assetBundle = ab;
                            // The loaded flag follows whether a bundle reference was kept, so an
                            // unloaded bundle ends up with m_loadedInMemory false.
                            be.m_loadedInMemory = be.m_assetBundle != null;
                        }
                    }
                }
            });
    }

    /// <summary>
    /// Loads the specified bundle, verifying all required dependencies are loaded and up-to-date
    /// </summary>
    /// <returns>The coroutine.</returns>
    /// <param name="a_bundleName">Bundle name.</param>
    /// <param name="a_addToExistingLoadedBundles">if set to <c>false</c> all other loaded bundles will be unloaded.</param>
    public IEnumerator LoadBundle(string a_bundleName, bool a_addToExistingLoadedBundles = false, bool a_reloadBundle = false)
    {
        // find the requested bundle
        BMEntry entry;
        // An unknown name ends the coroutine without touching m_pendingBundles.
        if (!m_bundlesByName.TryGetValue(a_bundleName, out entry))
        {
            AssetFactory.LogError("LoadBundle " + a_bundleName + " requested but it does not exist in the bundle manifest.");
            yield break;
        }

        // A second request for a bundle that is already being loaded waits here until the first
        // request finishes, then sees its result below.
        while (IsBundleLoading(a_bundleName))
        {
            // already attempting to load this bundle. wait
            yield return null;
        }

        if (entry.m_loadedInMemory && !a_reloadBundle)
        {
            // already loaded
            yield break;
        }

        // The coroutine must be run to its end. The name is removed only at the final step, and
        // until then any other LoadBundle call for it keeps waiting.
        m_pendingBundles.Add(a_bundleName);

        // download and unload lists
        List<BMEntry> download = new List<BMEntry>();
        List<BMEntry> load = new List<BMEntry>();
        List<BMEntry> unload = new List<BMEntry>();

        AssetFactory.LogStatus("LoadBundle requested for bundle " + a_bundleName);
        // dlcIdx carries the same manifest-order rule for m_requiredBundleNames as in
        // VerifyRequiredBundles.
        int dlcIdx = 0;
        foreach (BMEntry be in m_bundleList)
        {
            bool isRequestedBundle = be.m_name == a_bundleName;
            bool isRequiredBundle = entry.m_requiredBundleNames != null && dlcIdx < entry.m_requiredBundleNames.Length && entry.m_requiredBundleNames[dlcIdx] == be.m_name;
            if (isRequiredBundle)
            {
                ++dlcIdx;
            }

            // This branch puts the bundle in both lists, so it is released first and then fetched
            // again through the download path, because its m_assetBundle is cleared during the
            // unload pass.
            if (a_reloadBundle && isRequestedBundle != false && be.m_loadedInMemory)
            {
                unload.Add(be);
                load.Add(be);
            }
            else if (isRequiredBundle || be.m_alwaysLoaded || isRequestedBundle)
            {
                // should be loaded
                if (!be.m_loadedInMemory)
                {
                    // Only bundles not yet loaded are queued. Already loaded dependencies and
                    // always-loaded bundles stay as they are.
                    load.Add(be);
                    // don't yield since we have to catch all the requirements
                }
            }
            // unload unused
            else if (!a_addToExistingLoadedBundles && be.m_loadedInMemory)
            {
                // When not adding to the existing set, every loaded bundle that is not requested,
                // required or always loaded is released. For example, loading B with dependency A
                // while C is loaded unloads C.
                unload.Add(be);
            }
        }
        
        // Unloading runs before any download, so memory held by bundles being dropped is freed
        // first.
        foreach (BMEntry be in unload)
        {
            AssetFactory.LogStatus("LoadBundle unloading " + be.m_name);
            if (be.m_assetBundle != null)
            {
                be.m_assetBundle.Unload(false);
                be.m_assetBundle = null;
                // Yields once per bundle actually released, so unloading spreads over several
                // steps.
                yield return null;
            }
            be.m_loadedInMemory = false;
        }

        // now do downloads
        foreach (BMEntry be in load)
        {
            // An entry that still holds its AssetBundle is only marked loaded. Only entries
            // without one are fetched.
            if (be.m_assetBundle == null)
            {
                download.Add(be);
            }
            else
            {
                be.m_loadedInMemory = true;
                AssetFactory.LogStatus("Skipping already loaded " + be.m_name);
                yield return null;
            }
        }

        if (download.Count > 0)
        {
            var bundleDownloadOperationTime = System.Diagnostics.Stopwatch.StartNew();
            // Passing false keeps every downloaded bundle loaded. The callback then stores each
            // AssetBundle on its entry and sets m_loadedInMemory.
            var ie = DownloadBundles(download, false).GetEnumerator();
            while (ie.MoveNext())
            {
                yield return ie.Current;
            }
            bundleDownloadOperationTime.Stop();
            AssetFactory.LogStatus("bundle total download time : {0}ms", bundleDownloadOperationTime.ElapsedMilliseconds);
        }
        // After the downloads, the name is removed so that waiting callers can continue. Whether
        // loading succeeded must be read from IsBundleLoaded or LastErrorCode.
        m_pendingBundles.Remove(a_bundleName);

        yield break;
    }

    /// <summary>
    /// Loads the bundle containing the given scene.
    /// </summary>
    /// <returns>A coroutine.</returns>
    /// <param name="a_sceneName">Scene name.</param>
    public IEnumerator LoadBundleForScene(string a_sceneName)
    {
        var be = GetBundleNameForScene(a_sceneName);
        // A scene not mapped to any bundle is only logged as status, not as an error.
        if (string.IsNullOrEmpty(be))
        {
            AssetFactory.LogStatus("Scene {0} not found in bundles.", a_sceneName);
            yield break;
        }
        // Loads with add set to false, so other bundles that are not required are unloaded when
        // entering the scene.
        var ie = LoadBundle(be, false, false);
        while (ie.MoveNext())
        {
            yield return ie.Current;
        }
    }

    /// <summary>
    /// Unloads all bundles.
    /// The caller must still call Resources.UnloadUnusedAssets() accordingly depending on load scenarios.
    /// </summary>
    public void Unload()
    {
        foreach (BMEntry be in m_bundleList)
        {
            // Each bundle's unload enumerator is run to the end inside this call, with no frame
            // breaks between its steps.
            var e = UnloadBundle(be).GetEnumerator();
            do { }
            while (e.MoveNext());
        }
    }

    /// <summary>
    /// Unloads all bundles but limits the duration of a frame.
    /// The caller must still call Resources.UnloadUnusedAssets() accordingly depending on load scenarios.
    /// </summary>
    /// <returns>The async.</returns>
    public IEnumerable UnloadAsync()
    {
        foreach (BMEntry be in m_bundleList)
        {
            // Forwards each unload step so the caller can spread releasing bundles over several
            // frames. Nothing happens unless the result is enumerated.
            foreach (var step in UnloadBundle(be))
            {
                yield return step;
            }
        }
        yield break;
    }

    /// <summary>
    /// Unloads the specified bundle. This will leave references to assets acquired from the bundle invalid.
    /// The caller must still call Resources.UnloadUnusedAssets() accordingly depending on load scenarios.
    /// </summary>
    /// <returns>The async.</returns>
    /// <param name="a_be">Bundle entry to unload.</param>
    static IEnumerable UnloadBundle(BMEntry a_be)
    {
        // An entry not flagged as loaded is skipped entirely, even if it still holds an
        // AssetBundle reference.
        if (!a_be.m_loadedInMemory)
        {
            yield break;
        }
        // The flag is cleared before the bundle is released, so IsBundleLoaded reports false from
        // the first step on.
        a_be.m_loadedInMemory = false;
        if (a_be.m_assetBundle == null)
            yield break;

        AssetFactory.LogStatus("UnloadBundle unloading " + a_be.m_name);

        // Yields once before the bundle is released, so the release happens on a later step.
        yield return null;
        // Unload(false) leaves assets already taken from the bundle alive. The pass below then
        // frees any of them that are no longer referenced.
        a_be.m_assetBundle.Unload(false);
        a_be.m_assetBundle = null;

        var unload = Resources.UnloadUnusedAssets();
        // Hands the asynchronous unload on, so a coroutine waits for it. Unload() runs on without
        // waiting, as its callers must still unload unused assets themselves.
        yield return unload;

        System.GC.Collect();
    }
}
