using System;
using System.Collections.Generic;

namespace Platform.Logging
{
	/// <summary>
	/// The game's log. Each call builds a LogRecord, writes it to standard output from Status up,
	/// and hands it to every active LogReactor, which filters it by subsystem.
	/// </summary>
	public static class Logger
	{
		private static List<LogReactor>	s_reactors				= new List<LogReactor>();
		private static LogLevel			s_consoleLevel			= LogLevel.Status;
		private static LogLevel			s_globalTriggerLevel	= LogLevel.Status;

		/// <summary>
		/// Activates a reactor and sends it the records from now on.
		/// </summary>
		public static bool AddReactor(LogReactor a_reactor)
		{
			if (s_reactors.Contains(a_reactor) || !a_reactor.Activate())
			{
				return false;
			}
			s_reactors.Add(a_reactor);
			UpdateGlobalTriggerLevel();
			return true;
		}

		/// <summary>
		/// Stops sending records to a reactor and deactivates it.
		/// </summary>
		public static bool RemoveReactor(LogReactor a_reactor)
		{
			if (!s_reactors.Remove(a_reactor))
			{
				return false;
			}
			a_reactor.Deactivate();
			UpdateGlobalTriggerLevel();
			return true;
		}

		/// <summary>
		/// Works out the lowest level that anything listening takes. Reactors call this when their filters change.
		/// </summary>
		public static void UpdateGlobalTriggerLevel()
		{
			LogLevel level = s_consoleLevel;
			foreach (LogReactor reactor in s_reactors)
			{
				if (reactor.MinTriggerLevel < level)
				{
					level = reactor.MinTriggerLevel;
				}
			}
			s_globalTriggerLevel = level;
		}

		public static void Log(string a_subsystem, LogLevel a_level, string a_message)
		{
			if (a_level == LogLevel.None || a_level < s_globalTriggerLevel)
			{
				return;
			}

			LogRecord record = new LogRecord(a_subsystem ?? string.Empty, a_level, a_message ?? string.Empty);
			if (a_level >= s_consoleLevel)
			{
				Console.WriteLine(record.ToString());
			}
			foreach (LogReactor reactor in s_reactors.ToArray())
			{
				reactor.ProcessLog(record);
			}
		}

		public static void LogStatus(string a_subsystem, string a_message)
		{
			Log(a_subsystem, LogLevel.Status, a_message);
		}

		public static void LogWarning(string a_subsystem, string a_message)
		{
			Log(a_subsystem, LogLevel.Warning, a_message);
		}

		public static void LogError(string a_subsystem, string a_message)
		{
			Log(a_subsystem, LogLevel.Error, a_message);
		}

		public static void LogCritical(string a_subsystem, string a_message)
		{
			Log(a_subsystem, LogLevel.Critical, a_message);
		}
	}
}
