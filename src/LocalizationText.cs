using System;
using localization;

/// <summary>
/// A string of the game named by its string table (section) and key. Text is the key's text in that
/// table, or the key itself where the table or the key is missing.
/// </summary>
[Serializable]
public class LocalizationText
{
	/// <summary>Separates section and key in SectionKey.</summary>
	public const char SECTION_KEY_SEPARATOR = '/';

	/// <summary>The key of a text that was never given one.</summary>
	public const string NO_LOCALIZATION_KEY = "??NO_LOCALIZATION_KEY??";

	public string m_localizationSection;
	public string m_localizationKey = NO_LOCALIZATION_KEY;

	public LocalizationText()
	{
	}

	/// <summary>From a SectionKey ("section/key"); a string with no section is a key alone.</summary>
	public LocalizationText(string a_sectionKey)
	{
		int separator = a_sectionKey.IndexOf(SECTION_KEY_SEPARATOR);
		m_localizationSection = separator < 0 ? null : a_sectionKey.Substring(0, separator);
		m_localizationKey = a_sectionKey.Substring(separator + 1);
	}

	public LocalizationText(string a_section, string a_key)
	{
		m_localizationSection = a_section;
		m_localizationKey = a_key;
	}

	public string Key
	{
		get { return m_localizationKey; }
	}

	/// <summary>Section and key in one string, which the one-string constructor reads back.</summary>
	public string SectionKey
	{
		get { return m_localizationSection + SECTION_KEY_SEPARATOR + m_localizationKey; }
	}

	public string Text
	{
		get { return GenerateText(); }
	}

	/// <summary>Looks the text up again, so it follows the tables now loaded.</summary>
	public string GenerateText()
	{
		return StringTable.Lookup(m_localizationSection, m_localizationKey) ?? m_localizationKey ?? string.Empty;
	}

	/// <summary>The text with the madlib arguments filled in.</summary>
	public string GetStringWithFormat(L10N.MadlibBlock a_madlibs)
	{
		return a_madlibs == null ? Text : a_madlibs.Apply(Text);
	}
}
