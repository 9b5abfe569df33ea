using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

/// <summary>
/// Fetches a batch of assets, bundles or text files, one after another: from the player's own
/// files (StreamingAssets, bundles named with the Player_ prefix) or from a URL, bundles through
/// the versioned download cache. Progress and errors go to a StatusCallback.
/// </summary>
public class AssetDownloader
{
	public delegate void StatusCallback(AssetDownloader a_downloader, DownloadEvent a_event);

	/// <summary>
	/// Called after each request of Start; setting a_cancel stops the batch, for a_reason.
	/// </summary>
	public delegate void RequestCallback(AssetDownloader a_downloader, Request a_request, ref bool a_cancel, ref string a_reason);

	public enum DownloadEvent
	{
		Progress,
		Error,
	}

	public enum AssetType
	{
		AssetBundle,
		Text,
	}

	public enum ResultCode
	{
		Success,
		Cancelled,
		FileNotFound,
		WWWError,
		DataError,
	}

	public class Result
	{
		/// <summary>The AssetBundle or the text fetched.</summary>
		public object Object;
		public bool Error;
		public ResultCode ErrorCode;
		public string ErrorMessage;
	}

	public class Request
	{
		public AssetType Type { get; private set; }
		public string AssetName { get; private set; }
		/// <summary>The URL, or null for a file of the player.</summary>
		public string Url { get; private set; }
		/// <summary>The cached version, or -1 to bypass the cache.</summary>
		public int Version { get; private set; }
		public uint Size { get; private set; }
		public uint AssetCrc { get; private set; }
		public object UserData { get; private set; }
		public Result Result { get; internal set; }

		public bool HasResultObject
		{
			get { return Result != null && Result.Object != null; }
		}

		public static Request FromPlayer(AssetType a_type, string a_name, uint a_size, object a_userData = null)
		{
			return new Request { Type = a_type, AssetName = a_name, Version = -1, Size = a_size, UserData = a_userData };
		}

		public static Request FromUrl(AssetType a_type, string a_baseUrl, string a_name, int a_version, uint a_size, uint a_crc, object a_userData = null)
		{
			return new Request { Type = a_type, AssetName = a_name, Url = a_baseUrl + a_name, Version = a_version, Size = a_size, AssetCrc = a_crc, UserData = a_userData };
		}

		public static Request FromUrlNoCaching(AssetType a_type, Uri a_uri)
		{
			return new Request { Type = a_type, AssetName = Path.GetFileName(a_uri.AbsolutePath), Url = a_uri.ToString(), Version = -1 };
		}
	}

	private readonly List<Request> m_requests = new List<Request>();
	private readonly StatusCallback m_statusCallback;
	private readonly float m_timeSlice;

	public bool Error { get; private set; }
	public ResultCode ErrorCode { get; private set; }
	public string ErrorMessage { get; private set; }
	/// <summary>Whether the batch fetches from a URL what the cache doesn't hold.</summary>
	public bool RequiresProgressBar { get; private set; }
	public long TotalBytesToDownload { get; private set; }
	public string PatchingFile { get; private set; }
	public float PatchingFileProgress { get; private set; }
	public float TotalDownloadProgress { get; private set; }

	public AssetDownloader()
	{
	}

	public AssetDownloader(StatusCallback a_statusCallback)
	{
		m_statusCallback = a_statusCallback;
	}

	/// <summary>
	/// A downloader that fetches on in the same frame until it has worked a_timeSlice seconds.
	/// </summary>
	public AssetDownloader(float a_timeSlice)
	{
		m_timeSlice = a_timeSlice;
	}

	public void AddRequest(Request a_request)
	{
		m_requests.Add(a_request);
	}

	/// <summary>
	/// Fetches the requests added; a coroutine to run to its end.
	/// </summary>
	public IEnumerable BeginAsync(StatusCallback a_statusCallback = null)
	{
		return Run(null, a_statusCallback ?? m_statusCallback);
	}

	/// <summary>
	/// Fetches a_requests, handing each to a_onRequest when it is done; a coroutine.
	/// </summary>
	public IEnumerator Start(List<Request> a_requests, RequestCallback a_onRequest)
	{
		m_requests.AddRange(a_requests);
		foreach (object step in Run(a_onRequest, m_statusCallback))
		{
			yield return step;
		}
	}

	private IEnumerable Run(RequestCallback a_onRequest, StatusCallback a_statusCallback)
	{
		Error = false;
		ErrorCode = ResultCode.Success;
		ErrorMessage = null;
		TotalBytesToDownload = 0;
		foreach (Request request in m_requests)
		{
			if (request.Url != null && !(request.Version >= 0 && Caching.IsVersionCached(request.Url, request.Version)))
			{
				RequiresProgressBar = true;
				TotalBytesToDownload += request.Size;
			}
		}
		Stopwatch frame = Stopwatch.StartNew();
		for (int i = 0; i < m_requests.Count; ++i)
		{
			Request request = m_requests[i];
			PatchingFile = request.AssetName;
			PatchingFileProgress = 0f;
			Report(a_statusCallback, DownloadEvent.Progress);
			if (frame.Elapsed.TotalSeconds >= m_timeSlice)
			{
				yield return null;
				frame.Restart();
			}

			request.Result = Fetch(request);
			PatchingFileProgress = 1f;
			TotalDownloadProgress = (i + 1) / (float)m_requests.Count;
			if (request.Result.Error)
			{
				Error = true;
				ErrorCode = request.Result.ErrorCode;
				ErrorMessage = request.Result.ErrorMessage;
				AssetFactory.LogWarning("AssetDownloader failed to fetch {0}: {1}", request.AssetName, ErrorMessage);
			}
			Report(a_statusCallback, request.Result.Error ? DownloadEvent.Error : DownloadEvent.Progress);

			bool cancel = false;
			string reason = null;
			if (a_onRequest != null)
			{
				a_onRequest(this, request, ref cancel, ref reason);
			}
			if (cancel)
			{
				Error = true;
				ErrorCode = ResultCode.Cancelled;
				ErrorMessage = reason;
				AssetFactory.LogWarning("AssetDownloader cancelled: {0}", reason);
				break;
			}
		}
		m_requests.Clear();
	}

	private void Report(StatusCallback a_statusCallback, DownloadEvent a_event)
	{
		if (a_statusCallback != null)
		{
			a_statusCallback(this, a_event);
		}
	}

	private static Result Fetch(Request a_request)
	{
		Result result = new Result();
		string error = null;
		if (a_request.Url == null)
		{
			string name = a_request.AssetName.StartsWith(AssetFactoryPatcher.STREAMING_ASSET_BUNDLE_PREFIX) || a_request.Type != AssetType.AssetBundle ? a_request.AssetName : AssetFactoryPatcher.STREAMING_ASSET_BUNDLE_PREFIX + a_request.AssetName;
			string path = Path.Combine(Application.streamingAssetsPath, name);
			if (a_request.Type == AssetType.AssetBundle && Directory.Exists(path))
			{
				result.Object = AssetBundle.LoadFromFile(path);
			}
			else if (a_request.Type == AssetType.Text && File.Exists(path))
			{
				result.Object = File.ReadAllText(path);
			}
			else
			{
				error = "404 Not Found: " + path;
			}
		}
		else
		{
			WWW www = a_request.Type == AssetType.AssetBundle && a_request.Version >= 0 ? WWW.LoadFromCacheOrDownload(a_request.Url, a_request.Version, a_request.AssetCrc) : new WWW(a_request.Url);
			error = www.error;
			if (error == null)
			{
				result.Object = a_request.Type == AssetType.AssetBundle ? (object)www.assetBundle : www.text;
				if (result.Object == null)
				{
					result.Error = true;
					result.ErrorCode = ResultCode.DataError;
					result.ErrorMessage = a_request.Url + " holds no asset bundle";
				}
			}
		}
		if (error != null)
		{
			result.Error = true;
			result.ErrorCode = error.StartsWith("404") ? ResultCode.FileNotFound : ResultCode.WWWError;
			result.ErrorMessage = error;
		}
		return result;
	}
}
