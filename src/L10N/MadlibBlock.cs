using System;
using System.Collections.Generic;
using System.Globalization;

namespace L10N
{
	/// <summary>
	/// The arguments of a localized string: each {KEY} in the text is replaced by the value added under KEY.
	/// </summary>
	[Serializable]
	public class MadlibBlock
	{
		private Dictionary<string, string> m_args = new Dictionary<string, string>();

		public void AddArg<T>(string a_key, T a_value)
		{
			m_args[a_key] = Convert.ToString(a_value, CultureInfo.InvariantCulture);
		}

		public void Clear()
		{
			m_args.Clear();
		}

		/// <summary>a_text with every {KEY} of an added argument replaced by its value.</summary>
		public string Apply(string a_text)
		{
			foreach (KeyValuePair<string, string> arg in m_args)
			{
				a_text = a_text.Replace("{" + arg.Key + "}", arg.Value);
			}
			return a_text;
		}
	}
}
