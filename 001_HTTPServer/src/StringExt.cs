/// <summary>
/// String extensions: translation through the text manager, prefix and suffix removal.
/// </summary>
public static class StringExt
{
    /// <summary>
    /// The text of key in the current language; the key itself when there is none.
    /// </summary>
    public static string Translate(this string key)
    {
        return SingletonGameObject<TextManager>.Instance.GetText(key);
    }

    /// <summary>
    /// Whether key has a text in the current language.
    /// </summary>
    public static bool HasTranslate(this string key)
    {
        return SingletonGameObject<TextManager>.Instance.HasText(key);
    }

    public static string DeleteSuffix(this string text, string suffix)
    {
        if (text != null && !string.IsNullOrEmpty(suffix) && text.EndsWith(suffix))
        {
            return text.Substring(0, text.Length - suffix.Length);
        }
        return text;
    }

    public static string DeletePrefix(this string text, string prefix)
    {
        if (text != null && !string.IsNullOrEmpty(prefix) && text.StartsWith(prefix))
        {
            return text.Substring(prefix.Length);
        }
        return text;
    }
}
