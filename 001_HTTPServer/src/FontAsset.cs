/*
 * Chooses font sizes per language. Each LanguageCollection lists a font path and its sizes. Fonts
 * load lazily from the path plus a two-digit size and stay cached until UnloadAllFonts. FontAsset
 * caches the index of the current language on first use, and DeInit unloads all fonts and clears
 * that index so the language is looked up again. The sizing methods measure text with the index 0
 * font, scale its size to the target, and let FindFont snap to a listed size, which only works if
 * m_sizes is in ascending order.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class FontAsset : ScriptableObject
{
	[System.Serializable]
	public class LanguageCollection
	{
		public SystemLanguage	m_language = SystemLanguage.English;
		public string			m_fontPath = string.Empty;
		public List<int>		m_sizes = new List<int>();

		//DON'T register there fonts by asset
		private List<Font> m_fontsRefs = new List<Font>();

		/// <summary>
		/// Unloads each cached font and empties the cache, so the next GetFont reloads from
		/// resources.
		/// </summary>
		public void UnloadAllFonts()
		{
			foreach (Font f in m_fontsRefs)
			{
				if (f != null)
				{
					ResourcesProvider.UnloadAsset(f);
				}
			}
			m_fontsRefs.Clear();
		}

		public Font GetFont(int sizeIndex)
		{
			// Pads the cache with nulls until it has one slot per listed size, so it can be
			// indexed by sizeIndex.
			if (m_fontsRefs.Count != m_sizes.Count)
			{
				m_fontsRefs.Capacity = m_sizes.Count;
				while (m_fontsRefs.Count < m_fontsRefs.Capacity)
				{
					m_fontsRefs.Add(null);
				}
			}
			
			if (m_fontsRefs[sizeIndex] == null)
			{
				// The size is zero-padded to two digits: a size of 8 appends "08" and 12 appends
				// "12".
				string fontPath = m_fontPath + m_sizes[sizeIndex].ToString("D2");
				m_fontsRefs[sizeIndex] = ResourcesProvider.LoadSync(fontPath) as Font;
			}
			return m_fontsRefs[sizeIndex];
		}

		/// <summary>
		/// Scans from the largest index for the first size not above the request: sizes {10,14,20}
		/// and 16 give 1, 5 gives -1.
		/// </summary>
		public int FindFont( int size )
		{
			for (int i = m_sizes.Count - 1; i > -1; i--)
			{
				if (m_sizes[i] <= size)
					return i;
			}

			return -1;
		}
	}

	[SerializeField] private List<LanguageCollection>	m_langs = new List<LanguageCollection>();
	private int m_curLang = -1;
    #region Temp Render Fields
	/// <summary>
	/// A single glyph whose measured height stands for one line of text.
	/// </summary>
	private static GUIContent m_multiLineContent = new GUIContent("8");
	private GUIStyle m_tempGuiStyle = new GUIStyle();
	#endregion
	#region Logs
	[Conditional("DEBUG_LOG_FONT_ASSET")]
	private void Log(string msg, Object context)
	{
	}
	#endregion
	#region Logs
	/// <summary>
	/// Outlines the part of rect that text in this style fills, placed by the style alignment.
	/// Calls are compiled out unless DEBUG_DRAW_FONT_ASSET is defined.
	/// </summary>
	[Conditional("DEBUG_DRAW_FONT_ASSET")]
	public static void DebugDrawTextRect(Rect rect, string name, GUIStyle style)
	{
		GUIContent content = new GUIContent(name);
		Vector2 textSize = style.CalcSize(content);
		Rect drawRect = new Rect();

		drawRect.width = Mathf.Min(rect.width, textSize.x);
		switch (style.alignment)
		{
			case TextAnchor.LowerLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.UpperLeft:
			{
				drawRect.x = rect.x;
				break;
			}
			case TextAnchor.LowerCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.UpperCenter:
			{
				drawRect.x = rect.x + (rect.width - drawRect.width)/ 2.0f;
				break;
			}
			case TextAnchor.LowerRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.UpperRight:
			{
				drawRect.x = rect.x + rect.width - drawRect.width;
				break;
			}
		}

		// Height is measured at the full rect width, so wrapped text reports its multi-line
		// height.
		drawRect.height = style.CalcHeight(content, rect.width);
		switch (style.alignment)
		{
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
			{
				drawRect.y = rect.y + rect.height - drawRect.height;
				break;
			}
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleRight:
			{
				drawRect.y = rect.y + (rect.height - drawRect.height) / 2.0f;
				break;
			}
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperCenter:
			case TextAnchor.UpperRight:
			{
				drawRect.y = rect.y;
				break;
			}
		}

		GUI.Box(drawRect, string.Empty);
	}
	#endregion
	public void DeInit()
	{
		foreach (LanguageCollection l in m_langs)
		{
			l.UnloadAllFonts();
		}
		m_curLang = -1;
	}

	private LanguageCollection GetCurLanguage()
	{
		// The language is resolved once, then reused until DeInit resets m_curLang.
		if (m_curLang == -1)
		{
			var language = SingletonGameObject<TextManager>.Instance.CurrentLanguage;

			int lang = 0;
			for (; lang < m_langs.Count; lang++)
			{
				if (m_langs[lang].m_language == language)
				{
					break;
				}
			}
			// An unknown language is reported through Assert.Throw and the first collection is
			// used instead.
			if (lang == m_langs.Count)
			{
				Assert.Throw(string.Format("Language {0} is not defined in font asset: {1}. Setting default", language.ToString(), name));
				lang = 0;
			}
			m_curLang = lang;
		}
		return m_langs[m_curLang];
	}

	/// <summary>
	/// Estimates a size from the target line height, then steps down to smaller sizes until the
	/// wrapped text fits rect.height.
	/// </summary>
	public void SetFontForMultiLineContent(Rect rect, GUIContent content, ref GUIStyle style, float maxLineHeightPx)
	{
		LanguageCollection language = GetCurLanguage();

		style.wordWrap = true;
		style.font = language.GetFont(0);
		Vector2 sizeCurFont = style.CalcSize(m_multiLineContent);
		// Example: if the index 0 font has size 10 and a 12 px line, a 24 px target gives factor 2
		// and a requested size of 20.
		float scaleFactor = maxLineHeightPx / sizeCurFont.y;

		int fontSize = Mathf.RoundToInt(language.m_sizes[0] * scaleFactor);
		fontSize = language.FindFont(fontSize);
		bool foundFont = false;
		while(!foundFont)
		{
			// If no size fits, the last font tried stays on the style, which is the index 0 font.
			if (fontSize == -1)
			{
				Assert.Throw("Rect '" + rect + "' is too small, text '" + content.text + "' can't fit correctly. Smallest font was adjusted");
				return;
			}

			style.font = language.GetFont(fontSize);
			float fre = style.CalcHeight(content, rect.width);
			if (rect.height >= fre)
			{
				foundFont = true;
			}

			fontSize--;
		}
	}

	/// <summary>
	/// Picks the largest listed size at which one line of content still fits both the width and the
	/// height of rect.
	/// </summary>
	public void SetFontForOneLineContent(Rect rect, GUIContent content, ref GUIStyle style)
	{
		LanguageCollection language = GetCurLanguage();

		//set 0'th font for default size calcs
		Font f = language.GetFont(0);
		style.font = f;

		//Avoid ::CalcSize() getting 0 symbol size
		if (content.text == string.Empty || content.text == null)
			return;

		Vector2 sizeCurFont = style.CalcSize(content);
		float scaleHeightFactor = rect.height / sizeCurFont.y;
		float scaleWidthFactor = rect.width / sizeCurFont.x;
		// Rect 200x30, index 0 size 10 measuring 100x15: factors 2 and 2, so size 20 is requested.
		int fontSize = Mathf.RoundToInt(language.m_sizes[0] * Mathf.Min(scaleHeightFactor, scaleWidthFactor));
		fontSize = language.FindFont(fontSize);

		if (fontSize == -1)
		{
			Assert.Throw("Rect '" + rect + "' is too small, text '" + content.text + "' can't fit correctly. Smallest font was adjusted");
			return;
		}
		style.font = language.GetFont(fontSize);
	}	

	/// <summary>
	/// Replaces the text mesh font with the current language's font whose "8" is as tall as in the
	/// old font, plus two sizes. If none is small enough, the index 0 font is used.
	/// </summary>
	public void SetFontByLanguage(ref TextMesh textMesh)
	{
		LanguageCollection language = GetCurLanguage();
		m_tempGuiStyle.font = textMesh.font;
		
		Vector2 size = m_tempGuiStyle.CalcSize(new GUIContent("8"));
		float sourceRequestedHeight = size.y;
		
		Font f = language.GetFont(0);
		m_tempGuiStyle.font = f;
		
		size = m_tempGuiStyle.CalcSize(new GUIContent("8"));
		float scaleFactor = sourceRequestedHeight / size.y;
		
		int fontSize = Mathf.RoundToInt(language.m_sizes[0] * scaleFactor);
		fontSize += 2; //a bit bigger for our TextMeshes
		fontSize = language.FindFont(fontSize);

		if (fontSize != -1)
		{
			f = language.GetFont(fontSize);
		}

		textMesh.font = f;
		// The material is switched too, otherwise the mesh would render with the old font's glyph
		// texture.
		textMesh.renderer.sharedMaterial = f.material;
	}

	public List<LanguageCollection> GetFontsList()
	{
		return m_langs;
	}	
	
	/// <summary>
	/// Calls DeInit on every FontAsset instance found and returns how many were found.
	/// </summary>
	public static int UnloadAllFontAssets()
	{
		var fa = ResourcesProvider.FindObjectsOfTypeAll(typeof(FontAsset)) as FontAsset[];
		for (int i = 0; i < fa.Length; i++)
		{
			fa[i].DeInit();        		
		}
		return fa.Length;
		
	}
}
