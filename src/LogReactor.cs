using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Platform.Logging;
using Platform.Utility;


/// <summary>
/// Base class for log reactors. Filters log records by severity, per subsystem, and hands
/// the records that pass to the derived reactor for processing.
/// </summary>
public abstract class LogReactor
{
    /// <summary>
    /// The log LogLevel used as the threshold for sending to this reactor if no filter is defined for the subsystem.
    /// </summary>
    public LogLevel DefaultTriggerLevel
    {
        get { return m_defaultTriggerLevel; }
        set
        {
            m_defaultTriggerLevel = value;
            UpdateLogLevel();
        }
    }

    /// <summary>
    /// The lowest log LogLevel any subsystem will send to this reactor.
    /// </summary>
    public LogLevel MinTriggerLevel { get; private set; }

    /// <summary>
    /// The name of this reactor.
    /// </summary>
    public string Name
    {
        get { return m_name; }
    }

    public LogReactor(string a_name, LogLevel a_defaultTriggerLevel = LogLevel.All)
    {
        m_name = a_name;
        DefaultTriggerLevel = a_defaultTriggerLevel;
        AddFilter(Name, LogLevel.None);
    }


    /// <summary>
    /// Add a trigger LogLevel to filter for a particular subsystem.
    /// </summary>
    /// <param name="a_subsystem">Subsystem name of this filter</param>
    /// <param name="a_triggerLevel">Log LogLevel trigger for this subsystem</param>
    public void AddFilter(string a_subsystem, LogLevel a_triggerLevel)
    {
        m_filters[a_subsystem] = a_triggerLevel;
        UpdateLogLevel();
    }

    /// <summary>
    /// Add a trigger LogLevel to filter for a list of specified subsystems.
    /// </summary>
    /// <param name="a_subsystems">Subsystem names of this filter</param>
    /// <param name="a_triggerLevel">Log LogLevel trigger for this subsystem</param>
    public void AddFilterList(string a_subsystems, LogLevel a_triggerLevel)
    {
        string[] list = ParseFilterList(a_subsystems);
        foreach (var subsystem in list)
        {
            m_filters[subsystem] = a_triggerLevel;
        }

        UpdateLogLevel();
    }

    /// <summary>
    /// Parse a filter list for subsystems
    /// </summary>
    /// <param name="a_subsystems">Subsystem names of this filter</param>
    /// <returns>An array of subsystem names</returns>
    protected string[] ParseFilterList(string a_subsystems)
    {
        char[] delim = new char[] { ',', ';', '|', ' ' };
        return a_subsystems.Split(delim, System.StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Remove all subsystem filters from this reactor.
    /// Records will pass to process only based on the pass-all default trigger leve.
    /// </summary>
    public void RemoveAllFilters()
    {
        m_filters = new Dictionary<string, LogLevel>();
        UpdateLogLevel();
    }

    /// <summary>
    /// Remove a filter for a specific subsystem.
    /// </summary>
    /// <param name="a_subsystem">Subsystem name</param>
    public void RemoveFilter(string a_subsystem)
    {
        m_filters.Remove(a_subsystem);
        UpdateLogLevel();
    }

    /// <summary>
    /// Remove filter from a list of specified subsystems.
    /// </summary>
    /// <param name="a_subsystems">Subsystem names of this filter</param>
    public void RemoveFilterList(string a_subsystems)
    {
        string[] list = ParseFilterList(a_subsystems);
        foreach (var subsystem in list)
        {
            m_filters.Remove(subsystem);
        }
        UpdateLogLevel();
    }

    /// <summary>
    /// Called to activate processing in this reactor.
    /// </summary>
    /// <returns>True if the reactor was activated successfully, False otherwise</returns>
    public bool Activate()
    {
        return OnActivate();
    }

    /// <summary>
    /// Called to deactivate processing in this reactor.
    /// </summary>
    /// <returns>True if the reactor was deactivated successfully, False otherwise</returns>
    public bool Deactivate()
    {
        // Stop all routines started for this reactor when we deactivate
        Runnable.Stop(Name);
        return OnDeactivate();
    }

    /// <summary>
    /// Called when derived/reactor classes are activated to handle activation.
    /// </summary>
    protected abstract bool OnActivate();

    /// <summary>
    /// Called when derived/reactor classes are deactivated to handle deactivation.
    /// </summary>
    protected abstract bool OnDeactivate();

    /// <summary>
    /// Start a coroutine under the Runnable.
    /// </summary>
    protected Coroutine StartCoroutine(IEnumerator a_routine)
    {
        if (!Runnable.HasInstance)
            return null;

        return Runnable.Run(a_routine, Name);
    }

    /// <summary>
    /// Handle a log record and let a reactor process it.
    /// </summary>
    /// <param name="a_record">Record to process</param>
    /// <returns>True if the reactor handled the record successfully, False otherwise</returns>
    public bool ProcessLog(LogRecord a_record)
    {
        if (a_record.Severity == LogLevel.None)
            return false;

        LogLevel levelToTest = DefaultTriggerLevel;
        if (m_filters.ContainsKey(a_record.Subsystem))
        {
            levelToTest = m_filters[a_record.Subsystem];
        }

        return a_record.Severity >= levelToTest && DoProcessLog(a_record);
    }

    /// <summary>
    /// Called by derived Reactor classes to handle processing a log record.
    /// </summary>
    /// <param name="a_record">Record to process</param>
    /// <returns>True if the record was handled successfully, False otherwise</returns>
    protected abstract bool DoProcessLog(LogRecord a_record);

    /// <summary>
    /// Update the LogLevel trigger level and notify the Logger that an update is necessary.
    /// </summary>
    protected void UpdateLogLevel()
    {
        MinTriggerLevel = DefaultTriggerLevel;
        foreach (var level in m_filters.Values)
        {
            if (level < MinTriggerLevel)
            {
                MinTriggerLevel = level;
            }
        }

        Platform.Logging.Logger.UpdateGlobalTriggerLevel();     // Notify Logger a change was made
    }

    private LogLevel m_defaultTriggerLevel;
    private Dictionary<string, LogLevel> m_filters = new Dictionary<string, LogLevel>();
    private string m_name = string.Empty;
}
