using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// String helpers of the game: checks, resource paths, roman numerals, random ids.
/// </summary>
public static class StringUtils
{
    private const string sm_resourcesFolder = "Resources/";
    private const string sm_randomChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
    private static readonly Regex sm_emailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    private static System.Random sm_random = new System.Random();

    public static bool IsEmpty(string text)
    {
        return text == null || text.Trim().Length == 0;
    }

    public static bool IsEmail(string text)
    {
        return !IsEmpty(text) && sm_emailRegex.IsMatch(text.Trim());
    }

    /// <summary>
    /// An asset path as Resources.Load takes it: the part after "Resources/", without the extension.
    /// For example "Assets/Resources/Prefabs/Sword.prefab" gives "Prefabs/Sword".
    /// </summary>
    public static string ToResourcePath(this string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return path;
        }
        string result = path.Replace('\\', '/');
        int index = result.LastIndexOf(sm_resourcesFolder, StringComparison.OrdinalIgnoreCase);
        if (index >= 0)
        {
            result = result.Substring(index + sm_resourcesFolder.Length);
        }
        int dot = result.LastIndexOf('.');
        if (dot > result.LastIndexOf('/'))
        {
            result = result.Substring(0, dot);
        }
        return result;
    }

    /// <summary>
    /// The folder for the game's own save files, ending with a slash.
    /// </summary>
    public static string SavePath()
    {
        string path = Application.persistentDataPath;
        if (!path.EndsWith("/"))
        {
            path += "/";
        }
        return path;
    }

    /// <summary>
    /// 1..3999 as a roman numeral (18 gives "XVIII"); other numbers as digits.
    /// </summary>
    public static string ConvertToRomeDigit(int number)
    {
        if (number <= 0 || number >= 4000)
        {
            return number.ToString();
        }
        int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        string[] digits = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < values.Length; ++i)
        {
            while (number >= values[i])
            {
                builder.Append(digits[i]);
                number -= values[i];
            }
        }
        return builder.ToString();
    }

    public static string RandomString(int length)
    {
        StringBuilder builder = new StringBuilder(length);
        lock (sm_random)
        {
            for (int i = 0; i < length; ++i)
            {
                builder.Append(sm_randomChars[sm_random.Next(sm_randomChars.Length)]);
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Puts replacement in place of each character the font can't draw.
    /// </summary>
    public static string ReplaceUnsupportedCharacters(string text, Font font, string replacement)
    {
        if (font == null || string.IsNullOrEmpty(text))
        {
            return text;
        }
        StringBuilder builder = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (char.IsWhiteSpace(c) || font.HasCharacter(c))
            {
                builder.Append(c);
            }
            else
            {
                builder.Append(replacement);
            }
        }
        return builder.ToString();
    }
}
