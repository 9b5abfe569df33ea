/*
 * Holds one read-only log entry, stamped with the UTC time at construction, and formats it as a
 * fixed-width text line. ToString pads the stamp to 18 columns and adds a bracketed four-letter
 * severity tag. It then fits the subsystem into 16 columns ahead of the message.
 */
using System;
using System.Collections.Generic;
using Platform.Logging;

namespace Platform.Logging
{
    /// <summary>
    /// An individual entry in the log. Each log contains a record, a time stamp, log LogLevel (severity), subsystem and a message.
    /// </summary>
    public class LogRecord
    {
        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
        }

        public LogLevel Severity
        {
            get { return m_level; }
        }

        public string Message
        {
            get { return m_message; }
        }

        public string Subsystem
        {
            get { return m_subsystem; }
        }

        public LogRecord(string a_subsystem, LogLevel a_level, string a_message)
        {
            m_timeStamp = DateTime.UtcNow;
            m_level = a_level;
            m_message = a_message;
            m_subsystem = a_subsystem;
        }

        public override string ToString()
        {
            // The subsystem is padded to 16 characters, cut to 15, then padded back to 16, so at
            // least one space always precedes the message. For example, a 20-character name keeps
            // its first 15 characters plus one space. The 17-character date stamp gains one
            // trailing space.
            return TimeStampToString(false).PadRight(18)
                 + "[" + LogLevelToString() + "] "
                 + Subsystem.PadRight(16).Remove(15).PadRight(16) 
                 + Message;
        }

        public string LogLevelToString()
        {
            switch (m_level)
            {
                case LogLevel.Trace:
                case LogLevel.Status:
                case LogLevel.Warning:
                case LogLevel.Error:
                case LogLevel.Critical:
                case LogLevel.Abort:
                    // Each of these names has at least four letters, so Remove(4) keeps exactly
                    // the first four, and the result is upper-cased: Warning becomes WARN and
                    // Trace becomes TRAC.
                    return m_level.ToString().Remove(4).ToUpper();
                case LogLevel.DebugHigh:
                    return "DBGH";
                case LogLevel.DebugMed:
                    return "DBGM";
                case LogLevel.DebugLow:
                    return "DBGL";
                // Levels not listed above, such as None or All, print as four question marks, so
                // the column keeps its width.
                default:
                    return "????";
            }
        }

        public string TimeStampToString(bool a_utc)
        {
            // Because the stored stamp is UTC, passing false converts it to the machine's local
            // time zone.
            DateTime localTime = a_utc ? TimeStamp.ToUniversalTime() : TimeStamp.ToLocalTime();
            return localTime.ToString("MM/dd/yy HH:mm:ss");
        }

        DateTime m_timeStamp;
        LogLevel m_level = LogLevel.None;
        string m_message = string.Empty;
        string m_subsystem = string.Empty;
    }
}
