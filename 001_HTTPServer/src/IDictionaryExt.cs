using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Typed reads of the values of a parsed JSON object. The plain forms throw when the key is
/// missing or its value has another type; the out forms return false instead, and log a warning
/// when asked to.
/// </summary>
public static class IDictionaryExt
{
    private static object GetValue(IDictionary dict, string key)
    {
        if (dict == null)
        {
            throw new ArgumentNullException("dict");
        }
        if (!dict.Contains(key))
        {
            throw new FormatException("No key '" + key + "'");
        }
        return dict[key];
    }

    private static int ToInt(object value, string key)
    {
        if (value is int)
        {
            return (int)value;
        }
        if (value is long || value is double || value is float || value is decimal || value is short || value is byte)
        {
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (number != Math.Floor(number) || number < int.MinValue || number > int.MaxValue)
            {
                throw new FormatException("'" + key + "' is not an int: " + value);
            }
            return (int)number;
        }
        string text = value as string;
        int result;
        if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        throw new FormatException("'" + key + "' is not an int: " + value);
    }

    private static bool ToBool(object value, string key)
    {
        if (value is bool)
        {
            return (bool)value;
        }
        if (value is int || value is long || value is double)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0.0;
        }
        string text = value as string;
        if (text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        if (text == "0" || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        throw new FormatException("'" + key + "' is not a bool: " + value);
    }

    private static string ToText(object value)
    {
        if (value == null)
        {
            return null;
        }
        string text = value as string;
        if (text != null)
        {
            return text;
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Dates come as text ("yyyy-MM-dd HH:mm:ss", UTC) or as Unix seconds.
    /// </summary>
    private static DateTime ToDateTime(object value, string key)
    {
        string text = value as string;
        if (text != null)
        {
            DateTime date;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
            {
                return date;
            }
            throw new FormatException("'" + key + "' is not a date: " + text);
        }
        long seconds = ToInt(value, key);
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
    }

    private static bool Fail(string key, Exception e, bool logError)
    {
        if (logError)
        {
            Debug.LogWarning("IDictionaryExt. Key '" + key + "': " + e.Message);
        }
        return false;
    }

    public static int GetInt(this IDictionary dict, string key)
    {
        return ToInt(GetValue(dict, key), key);
    }

    public static bool GetInt(this IDictionary dict, string key, out int value, bool logError = false)
    {
        try
        {
            value = dict.GetInt(key);
            return true;
        }
        catch (Exception e)
        {
            value = 0;
            return Fail(key, e, logError);
        }
    }

    public static bool GetBool(this IDictionary dict, string key)
    {
        return ToBool(GetValue(dict, key), key);
    }

    public static string GetString(this IDictionary dict, string key)
    {
        return ToText(GetValue(dict, key));
    }

    public static bool GetString(this IDictionary dict, string key, out string value, bool logError = false)
    {
        try
        {
            value = dict.GetString(key);
            if (value == null)
            {
                throw new FormatException("null");
            }
            return true;
        }
        catch (Exception e)
        {
            value = null;
            return Fail(key, e, logError);
        }
    }

    /// <summary>
    /// A Base64 text value as bytes.
    /// </summary>
    public static byte[] GetBytes(this IDictionary dict, string key)
    {
        string text = dict.GetString(key);
        if (text == null)
        {
            throw new FormatException("'" + key + "' is null");
        }
        return Convert.FromBase64String(text);
    }

    public static IList GetList(this IDictionary dict, string key)
    {
        object value = GetValue(dict, key);
        IList list = value as IList;
        if (list == null || value is string)
        {
            throw new FormatException("'" + key + "' is not a list");
        }
        return list;
    }

    public static bool GetList(this IDictionary dict, string key, out IList value, bool logError = false)
    {
        try
        {
            value = dict.GetList(key);
            return true;
        }
        catch (Exception e)
        {
            value = null;
            return Fail(key, e, logError);
        }
    }

    public static IDictionary GetDictionary(this IDictionary dict, string key)
    {
        IDictionary value = GetValue(dict, key) as IDictionary;
        if (value == null)
        {
            throw new FormatException("'" + key + "' is not an object");
        }
        return value;
    }

    public static bool GetDictionary(this IDictionary dict, string key, out IDictionary value, bool logError = false)
    {
        try
        {
            value = dict.GetDictionary(key);
            return true;
        }
        catch (Exception e)
        {
            value = null;
            return Fail(key, e, logError);
        }
    }

    public static DateTime GetDateTime(this IDictionary dict, string key)
    {
        return ToDateTime(GetValue(dict, key), key);
    }

    public static bool GetDateTime(this IDictionary dict, string key, out DateTime value, bool logError = false)
    {
        try
        {
            value = dict.GetDateTime(key);
            return true;
        }
        catch (Exception e)
        {
            value = DateTime.MinValue;
            return Fail(key, e, logError);
        }
    }
}
