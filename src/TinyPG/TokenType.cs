/*
 * Numbers the parser's symbols: 0 and 1 mean none and undetermined, 2–11 name grammar rules, and
 * 12–24 name terminal tokens.
 */
using System;

namespace TinyPG
{
    // our parser only accepts blocks of optional parameter specifications: {{ ... }}
    

    public enum TokenType
	{
		/// <summary>
		/// Because _NONE_ is zero, a default TokenType reads as no token.
		/// </summary>
		_NONE_ = 0,
		_UNDETERMINED_ = 1,
		Start = 2,
		Top = 3,
		Index = 4,
		OptionBlock = 5,
		Option = 6,
		ParamBlock = 7,
		FormatNumber = 8,
		EscapeTags = 9,
		BasicText = 10,
		TagsAsText = 11,
		INDEX = 12,
		OPTION_BLOCK_START = 13,
		OPTION_BLOCK_END = 14,
		OPTION_SET = 15,
		OPTION_PARAM_BLOCK = 16,
		OPTION_PARAM_SEP = 17,
		PARAMETER = 18,
		FORMAT = 19,
		ESCAPE = 20,
		TAGS = 21,
		NOT_TAGS = 22,
		EOF = 23,
		WHITESPACE = 24,
	}
	
}
