// Stand-in for the platform's analytics client (Platform.Analytics.Analytics): records each event it
// is sent, with its fields and the account it was initialized for, instead of uploading it.
using System.Collections.Generic;

namespace Platform.Analytics
{
	public class Analytics
	{
		public class Event
		{
			public string CID;
			public string Name;
			public object[] Fields;
		}

		public readonly List<Event> Events = new List<Event>();

		public string CID { get; private set; }

		public void Init(string a_cid)
		{
			CID = a_cid;
		}

		public void LogEvent(string a_name, params object[] a_fields)
		{
			Events.Add(new Event { CID = CID, Name = a_name, Fields = a_fields });
		}
	}
}
