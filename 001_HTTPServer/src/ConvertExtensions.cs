/*
 * Extension methods that convert strings to bytes and back through UTF-8 and Base64, and write
 * bytes as hex; each one stands alone.
 */
using System;
using System.Text;

/// <summary>
/// Conversions between strings and bytes (UTF-8, Base64, hex).
/// </summary>
public static class ConvertExtensions
{
    public static byte[] ToBytesFromUTF8(this string text)
    {
        // A null string gives an empty array, where GetBytes alone would throw.
        return Encoding.UTF8.GetBytes(text ?? string.Empty);
    }

    public static string ToUTF8String(this byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes);
    }

    public static string ToBase64String(this byte[] bytes)
    {
        return Convert.ToBase64String(bytes);
    }

    public static byte[] ToBytesFromBase64(this string text)
    {
        return Convert.FromBase64String(text);
    }

    /// <summary>
    /// Lower-case hex, two digits a byte.
    /// </summary>
    public static string ToHexString(this byte[] bytes)
    {
        // The capacity is exact because each byte becomes two digits: { 0x0A, 0xFF } gives "0aff".
        StringBuilder builder = new StringBuilder(bytes.Length * 2);
        for (int i = 0; i < bytes.Length; ++i)
        {
            builder.Append(bytes[i].ToString("x2"));
        }
        return builder.ToString();
    }
}
