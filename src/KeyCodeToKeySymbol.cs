using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Handles convertion from <see cref="KeyCode"/> to symbols that are actual representation in other words it displys '#' instad of key code 'Hash'
/// </summary>
public static class KeyCodeToKeySymbol
{
    private static Dictionary<string, string> _codeToSymbol;
    /// <summary>
    /// Static constructor to init dictionary
    /// </summary>
    static KeyCodeToKeySymbol()
    {
        _codeToSymbol = new Dictionary<string, string>
        {
            {"Exclaim", "!"},
            {"DoubleQuote", "\""},
            { "Hash", "#" },
            { "Ampersand", "&" },
            { "Quote", "'" },
            { "LeftParen", "(" },
            { "RightParen", ")" },
            { "Asterisk", "*" },
            { "Comma", "," },
            { "Period", "." },
            { "Colon", ":" },
            { "Semicolon", ";" },
            { "Minus", "-" },
            { "Slash", "/" },
            { "Less", "<" },
            { "Equals", "=" },
            { "Greater", ">" },
            { "Question", "?" },
            { "At", "@" },
            { "LeftBracket", "[" },
            { "RightBracket", "]" },
            { "Backslash", @"\" },
            { "Caret", "^" },
            { "Underscore", "_" },
            { "BackQuote", "`" },
            { "LeftCurlyBracket", "{" },
            { "RightCurlyBracket", "}" },
            { "Pipe", "|" },
            { "Tilde", "~" }

        };
    }

    /// <summary>
    /// Returns Visualy oriented symbol for <paramref name="keyCode"/> 
    /// </summary>
    /// <param name="keyCode">Input <see cref="string"/> keyCode</param>
    /// <return>Symbol f.i. '#' </return>
    public static string GetKeySymbolFromKeyCode(string keyCode)
    {
        // Returns the input unchanged when no symbol is known.
        string value = string.Empty;
        _codeToSymbol.TryGetValue(keyCode, out value);

        return string.IsNullOrEmpty(value) ? keyCode : value;
    }

}
