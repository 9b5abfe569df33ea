/*
 * Activation opens an appending writer on the file and deactivation disposes it; each processed
 * record becomes one line, its ToString, and returns false while no writer is open.
 */
using System.IO;
using Platform.Logging;
using UnityEngine;

/// <summary>
/// Appends the log records that pass its filters to &lt;Name&gt;.log under persistentDataPath.
/// </summary>
public class FileLogReactor : LogReactor
{
	private StreamWriter m_writer;

	public FileLogReactor(string a_name, LogLevel a_defaultTriggerLevel = LogLevel.All) : base(a_name, a_defaultTriggerLevel)
	{
	}

	public string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, Name + ".log"); }
	}

	protected override bool OnActivate()
	{
		m_writer = new StreamWriter(FilePath, true);
		// Each line reaches the file as it is written, not only when the writer is disposed.
		m_writer.AutoFlush = true;
		return true;
	}

	protected override bool OnDeactivate()
	{
		if (m_writer == null)
		{
			return false;
		}
		m_writer.Dispose();
		m_writer = null;
		return true;
	}

	protected override bool DoProcessLog(LogRecord a_record)
	{
		if (m_writer == null)
		{
			return false;
		}
		m_writer.WriteLine(a_record.ToString());
		return true;
	}
}
