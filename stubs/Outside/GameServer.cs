// Stand-in for the game's server and the platform's network client: KIServiceClient sends a request
// to the in-process services (the invasion service in InvasionService.cs) as JSON and hands back
// their JSON answer, ClientAPI decodes it; KIWWW is the HTTP layer (local files only, no network)
// that also raises the session-error events; Reachability watches Application.internetReachability;
// PingService checks the server; CGSServerTime is the server's clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

public enum ReachabilityStatus
{
	NotReachable,
	Mobile_Full,
	WiFi_Full
}

/// <summary>Watches the network and tells when its state changes.</summary>
public static class Reachability
{
	private static Action<ReachabilityStatus> s_statusChanged;
	private static ReachabilityStatus s_lastStatus;
	private static Watcher s_watcher;

	public static event Action<ReachabilityStatus> StatusChanged
	{
		add
		{
			if (s_watcher == null)
			{
				GameObject owner = new GameObject("Reachability");
				UnityEngine.Object.DontDestroyOnLoad(owner);
				s_watcher = owner.AddComponent<Watcher>();
				s_lastStatus = CurrentStatus;
			}
			s_statusChanged += value;
		}
		remove { s_statusChanged -= value; }
	}

	public static ReachabilityStatus CurrentStatus
	{
		get
		{
			switch (Application.internetReachability)
			{
				case NetworkReachability.ReachableViaCarrierDataNetwork: return ReachabilityStatus.Mobile_Full;
				case NetworkReachability.ReachableViaLocalAreaNetwork: return ReachabilityStatus.WiFi_Full;
				default: return ReachabilityStatus.NotReachable;
			}
		}
	}

	private class Watcher : MonoBehaviour
	{
		private void Update()
		{
			ReachabilityStatus status = CurrentStatus;
			if (status != s_lastStatus)
			{
				s_lastStatus = status;
				if (s_statusChanged != null)
				{
					s_statusChanged(status);
				}
			}
		}
	}
}

/// <summary>Runs a service's answer on the next frame, as one that came back over the network.</summary>
internal class NextFrame : MonoBehaviour
{
	private static NextFrame s_runner;
	private readonly List<Action> m_pending = new List<Action>();

	public static void Run(Action a_answer)
	{
		if (s_runner == null)
		{
			GameObject owner = new GameObject("ServiceAnswers");
			UnityEngine.Object.DontDestroyOnLoad(owner);
			s_runner = owner.AddComponent<NextFrame>();
		}
		s_runner.m_pending.Add(a_answer);
	}

	private void Update()
	{
		Action[] answers = m_pending.ToArray();
		m_pending.Clear();
		foreach (Action answer in answers)
		{
			answer();
		}
	}
}

/// <summary>Sends requests to the game's services and hands back their answers.</summary>
public static class KIServiceClient
{
	public class ServiceResponse
	{
		public ServiceResponse(string a_api, string a_body)
		{
			Api = a_api;
			Body = a_body;
		}

		public string Api { get; private set; }

		/// <summary>The answer, as JSON.</summary>
		public string Body { get; private set; }

		public override string ToString()
		{
			return Api + " " + Body;
		}
	}

	internal static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

	private static readonly Dictionary<string, Func<string, string, string>> s_services = new Dictionary<string, Func<string, string, string>>
	{
		{ "InvasionAPI", InvasionService.Handle }
	};

	/// <summary>
	/// Sends a_params to a_api ("Service/Operation"); false when it can't be sent (no network, no
	/// session, or a device the sign-in service refuses). An operation the service doesn't know
	/// gets a null answer.
	/// </summary>
	public static bool Request(string a_api, Dictionary<string, object> a_params, Action<ServiceResponse> a_callback)
	{
		if (Reachability.CurrentStatus == ReachabilityStatus.NotReachable || !LoginClient.HasInstance || !LoginClient.Instance().IsLoggedIn())
		{
			return false;
		}
		if (KIWWW.RaiseSessionError(PlayerPrefs.GetString("CID", string.Empty)))
		{
			return false;
		}
		CGSServerTime.Instance.TimeUpdatedAtLeastOnce = true;
		string[] parts = a_api.Split('/');
		Func<string, string, string> service;
		string answer = null;
		if (parts.Length == 2 && s_services.TryGetValue(parts[0], out service))
		{
			object data;
			a_params.TryGetValue("a_data", out data);
			answer = service(parts[1], JsonSerializer.Serialize(data, s_json));
		}
		if (a_callback != null)
		{
			a_callback(answer == null ? null : new ServiceResponse(a_api, answer));
		}
		return true;
	}
}

public static class ClientAPI
{
	/// <summary>The answer decoded as a T, or null when it isn't one.</summary>
	public static T ValidateResponse<T>(KIServiceClient.ServiceResponse a_response) where T : class
	{
		try
		{
			return a_response == null ? null : JsonSerializer.Deserialize<T>(a_response.Body, KIServiceClient.s_json);
		}
		catch (JsonException)
		{
			return null;
		}
	}
}

/// <summary>The HTTP layer: reads local files (no network here) and raises the session errors.</summary>
public static class KIWWW
{
	public enum Status
	{
		Success,
		NotFound,
		NoNetwork
	}

	public class Request
	{
		public bool isDone;
		public Status Status;
		public string error;
		public Texture2D texture;
	}

	public static event Action InvalidTokenEvent;
	public static event Action DeviceBannedEvent;
	public static event Action ClientOutOfDateEvent;
	public static event Action DataOutOfDateEvent;

	/// <summary>Fetches a_url: a local path or file:// URL gives a blank texture; others fail.</summary>
	public static Request RequestContents(string a_url)
	{
		Request request = new Request();
		request.isDone = true;
		string path = a_url.StartsWith("file://") ? a_url.Substring(7) : a_url;
		if (a_url.Contains("://") && !a_url.StartsWith("file://"))
		{
			request.Status = Status.NoNetwork;
			request.error = "no network: " + a_url;
		}
		else if (!File.Exists(path))
		{
			request.Status = Status.NotFound;
			request.error = "not found: " + a_url;
		}
		else
		{
			request.texture = new Texture2D(100, 100);
		}
		return request;
	}

	/// <summary>Raises the event for a device the sign-in service refuses; true if it did.</summary>
	internal static bool RaiseSessionError(string a_cid)
	{
		LoginResult refusal;
		if (!LoginClient.IsRefused(a_cid, out refusal))
		{
			return false;
		}
		Action raise = refusal == LoginResult.LR_BANNED ? DeviceBannedEvent
			: refusal == LoginResult.LR_CLIENT_OUT_OF_DATE ? ClientOutOfDateEvent
			: refusal == LoginResult.LR_DATA_OUT_OF_DATE ? DataOutOfDateEvent
			: InvalidTokenEvent;
		if (raise != null)
		{
			raise();
		}
		return true;
	}
}

namespace Platform.Utility
{
	/// <summary>One round trip to the server.</summary>
	public class PingService
	{
		public bool IsDone { get; private set; }

		public bool Succeeded { get; private set; }

		public void Ping()
		{
			Succeeded = Reachability.CurrentStatus != ReachabilityStatus.NotReachable;
			if (Succeeded)
			{
				CGSServerTime.Instance.TimeUpdatedAtLeastOnce = true;
			}
			IsDone = true;
		}

		public override string ToString()
		{
			return "Ping " + (!IsDone ? "pending" : Succeeded ? "answered" : "failed");
		}
	}
}

/// <summary>The server's clock, known once the server has answered.</summary>
public class CGSServerTime
{
	public static readonly CGSServerTime Instance = new CGSServerTime();

	public bool TimeUpdatedAtLeastOnce { get; internal set; }

	public DateTime GetServerTime()
	{
		return DateTime.UtcNow;
	}
}
