using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in the current language, read from the TextAsset "Texts/&lt;Language&gt;" whose
/// lines are "key=text" ("\n" in a text is a line break). A key without a text reads as itself.
/// </summary>
public class TextManager : SingletonGameObject<TextManager>
{
    private const string sm_textsFolder = "Texts/";

    private Dictionary<string, string> m_texts = new Dictionary<string, string>();
    private SystemLanguage m_currentLanguage = SystemLanguage.English;

    public SystemLanguage CurrentLanguage
    {
        get { return m_currentLanguage; }
        set
        {
            m_currentLanguage = value;
            LoadTexts();
        }
    }

    protected override void Init()
    {
        base.Init();
        CurrentLanguage = Application.systemLanguage;
    }

    public string GetText(string key)
    {
        string text;
        if (key != null && m_texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    public bool HasText(string key)
    {
        return key != null && m_texts.ContainsKey(key);
    }

    private void LoadTexts()
    {
        m_texts.Clear();
        TextAsset asset = Resources.Load(sm_textsFolder + m_currentLanguage, typeof(TextAsset)) as TextAsset;
        if (asset == null || string.IsNullOrEmpty(asset.text))
        {
            return;
        }
        foreach (string line in asset.text.Split('\n'))
        {
            int separator = line.IndexOf('=');
            if (separator <= 0)
            {
                continue;
            }
            string key = line.Substring(0, separator).Trim();
            m_texts[key] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
        }
    }
}
