/*
 * Gathers small static UI helpers that share no state. The popup helper builds a fresh
 * confirmation popup from the GlobalRules prefab for each call. The time helpers round up and
 * clamp before formatting. The SetActive and SetMadlibArgs overloads skip null targets, and the
 * madlib overloads all convert their value to a string and pass it to the string version.
 */
using System;
using UI.Confirmation;
using UnityEngine;

namespace Platform.Utility
{
	/// <summary>
	/// UI helpers: notification popups, time texts, null-safe activation and madlib arguments.
	/// </summary>
	public static class UIUtils
	{
		/// <summary>
		/// Opens the confirmation popup with a_text. Confirming calls a_onYes, rejecting a_onNo; with
		/// a_notifyOnly the popup has no reject button.
		/// </summary>
		public static ConfirmationUI CreateNotificationWindow(LocalizationText a_text, Action a_onYes = null, Action a_onNo = null, bool a_notifyOnly = true, bool a_addNavigation = true, bool a_hideImmediately = false)
		{
			// With no prefab set, nothing is shown; the error is logged and callers get null
			// rather than a popup.
			ConfirmationUI prefab = GlobalRules.Instance().m_ConfirmUI;
			if (prefab == null)
			{
				Logging.Logger.LogError("UIUtils", "No confirmation popup to show: " + (a_text != null ? a_text.Text : string.Empty));
				return null;
			}
			ConfirmationUI popup = ((GameObject)UnityEngine.Object.Instantiate(prefab.gameObject)).GetComponent<ConfirmationUI>();
			ConfirmationUI.ConfirmOptions options = new ConfirmationUI.ConfirmOptions(string.Empty);
			options.Prompt = a_text != null ? a_text.Text : string.Empty;
			if (a_onYes != null)
			{
				options.OnSuccess = () => a_onYes();
			}
			if (a_onNo != null)
			{
				options.OnFail = () => a_onNo();
			}
			popup.Show(options, a_addNavigation, a_notifyOnly, a_hideImmediately);
			return popup;
		}

		/// <summary>a_seconds as "M:SS", or "H:MM:SS" with a_showHours.</summary>
		public static string FormatTime(float a_seconds, bool a_showHours)
		{
			// Rounding up means 59.2 seconds shows as "1:00", and negative input shows as zero.
			// For example, 3725 seconds gives "1:02:05" with hours and "62:05" without, because
			// TotalMinutes carries the hours.
			TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, Math.Ceiling(a_seconds)));
			return a_showHours ? string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds) : string.Format("{0}:{1:00}", (int)time.TotalMinutes, time.Seconds);
		}

		/// <summary>a_seconds in its two largest units, for example "2d 5h", "1h 05m" or "3m 09s".</summary>
		public static string GenerateTimeTextForSeconds(float a_seconds)
		{
			TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, Math.Ceiling(a_seconds)));
			if (time.TotalDays >= 1)
			{
				// TotalDays is truncated, and the hours are what remains within the day. For
				// example, 190000 seconds is 2 days and 17200 seconds, which gives "2d 4h".
				return string.Format("{0}d {1}h", (int)time.TotalDays, time.Hours);
			}
			if (time.TotalHours >= 1)
			{
				return string.Format("{0}h {1:00}m", time.Hours, time.Minutes);
			}
			if (time.TotalMinutes >= 1)
			{
				return string.Format("{0}m {1:00}s", time.Minutes, time.Seconds);
			}
			return string.Format("{0}s", time.Seconds);
		}

		public static void SetActive(Component a_component, bool a_active)
		{
			if (a_component != null)
			{
				a_component.gameObject.SetActive(a_active);
			}
		}

		public static void SetActive(GameObject a_object, bool a_active)
		{
			if (a_object != null)
			{
				a_object.SetActive(a_active);
			}
		}

		/// <summary>
		/// With a_refresh false, a caller can add several arguments and refresh the text once,
		/// after the last one.
		/// </summary>
		public static void SetMadlibArgs(LocalizedText a_text, string a_key, string a_value, bool a_refresh)
		{
			if (a_text != null)
			{
				a_text.m_madLibs.AddArg(a_key, a_value);
				if (a_refresh)
				{
					a_text.RefreshText();
				}
			}
		}

		public static void SetMadlibArgs(LocalizedText a_text, string a_key, int a_value, bool a_refresh)
		{
			SetMadlibArgs(a_text, a_key, a_value.ToString(), a_refresh);
		}

		/// <summary>
		/// A null localization value becomes an empty argument rather than being skipped.
		/// </summary>
		public static void SetMadlibArgs(LocalizedText a_text, string a_key, LocalizationText a_value, bool a_refresh)
		{
			SetMadlibArgs(a_text, a_key, a_value != null ? a_value.Text : string.Empty, a_refresh);
		}
	}
}
