/*
 * Declares logging entry points with empty bodies, each marked Conditional. Calls to them,
 * including the evaluation of their arguments, are removed at compile time unless the calling code
 * defines the named symbol: ADHOC_LOGGING_ON, IS_BUILD or IS_EDITOR.
 */
using System;
using System.Diagnostics;

public static class RemoteToolLog {

	[Conditional("ADHOC_LOGGING_ON")]
	public static void Write(string a_subsys, string a_event, string a_message){
	}

	[Conditional("ADHOC_LOGGING_ON")]
	public static void Write(string a_subsys, Exception a_ex, string a_message){
	}

	[Conditional("IS_BUILD")]
	public static void WriteIfBuild(string a_subsys, string a_event, string a_message){
	}

	[Conditional("IS_BUILD")]
	public static void WriteIfBuild(string a_subsys, Exception a_ex, string a_message){
	}

	[Conditional("IS_EDITOR")]
	public static void WriteIfEditor(string a_subsys, string a_event, string a_message){
	}

	[Conditional("IS_EDITOR")]
	public static void WriteIfEditor(string a_subsys, Exception a_ex, string a_message){
	}
}
