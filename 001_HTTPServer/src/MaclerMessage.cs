/*
 * Holds the layout of one message asset: a font, an alignment, text entries with their own
 * position, size and font, textures, an avatar and background paths. Init must run before use. It
 * initialises the atlases for the texture preference, binds textures, sizes the avatar to the
 * screen, initialises each entry's font and loads the background. The getters return the stored
 * lists themselves, so callers share them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MaclerMessage : ScriptableObject
{
	[Serializable]
	public class MessageInfo
	{
		[SerializeField]
		string m_textId;

		[SerializeField]
		Vector2 m_position;

		[SerializeField]
		Vector2 m_size;

		[SerializeField]
		TextAnchor m_alignment;

		[SerializeField]
		HUDFont m_font;

		[SerializeField]
		float m_maxLineHeight = -1f;

		[SerializeField]
		public bool m_useDefaultFont = true;

		/// <summary>
		/// Returns m_textId unchanged; no lookup happens here.
		/// </summary>
		public string GetText()
		{
			return m_textId;
		}

		public void SetText(string value)
		{
			m_textId = value;
		}

		public Vector2 GetPosition()
		{
			return m_position;
		}

		public Vector2 GetSize()
		{
			return m_size;
		}

		public bool GetUseDefaultFont()
		{
			return m_useDefaultFont;
		}

		public HUDFont GetFont()
		{
			return m_font;
		}

		public float GetMaxLineHeight()
		{
			return m_maxLineHeight;
		}

		public TextAnchor GetAlignment()
		{
			return m_alignment;
		}

		public void Init()
		{
			m_font.Init();
		}
	}

	[SerializeField]
	string m_backgroundPath;

	[SerializeField]
	string m_wideBackgroundPath;

	[SerializeField]
	HUDFont m_font;

	[SerializeField]
	TextAnchor m_alignment;

	[SerializeField]
	List<MessageInfo> m_messages;

	[SerializeField]
	List<HUDTexture> m_textures;

	[SerializeField]
	HUDAvatar m_avatar;

	[SerializeField]
	bool m_handFightMessage;

	[SerializeField]
	bool m_mainMenuMessage;

	[SerializeField]
	List<Atlas> m_atlases;

	float m_prevTime;

	Texture2D m_background;

	public HUDAvatar Avatar => m_avatar;

	public void Init(QualityManager.TexturePreference texturePreference)
	{
		m_font.Init();
		foreach (Atlas atlas in m_atlases)
		{
			atlas.Init(texturePreference);
		}
		foreach (HUDTexture texture in m_textures)
		{
			foreach (Atlas textureAtlas in m_atlases)
			{
				// Init is tried only on atlases that report the name, and the loop stops at the
				// first success. A texture found in several atlases therefore binds to the
				// earliest in list order. If every attempt fails, it is left unbound.
				if (textureAtlas.TryGetName(texture.GetName()) && texture.Init(textureAtlas))
				{
					break;
				}
			}
		}
		// The avatar is sized from the screen rect, while the background below uses Screen.width
		// and Screen.height.
		RecalcOtherTextureRect((int)Util.GetScreenRect().width, (int)Util.GetScreenRect().height);
		foreach (MessageInfo message in m_messages)
		{
			message.Init();
		}
		LoadBackground(Screen.width, Screen.height);
		m_prevTime = Time.realtimeSinceStartup;
	}

	public void DeInit()
	{
		m_avatar.DeInit();
	}

	public void Tick()
	{
		// Tick only refreshes m_prevTime with unscaled real time.
		m_prevTime = Time.realtimeSinceStartup;
	}

	public void RecalcOtherTextureRect(int width, int height)
	{
		Vector2 pos = m_avatar.GetPos();
		Vector2 wH = m_avatar.GetWH();
		// Avatar position and size are screen fractions, and height is scaled by width too. For
		// example, pos (0.1, 0.2) and size (0.25, 0.25) on 1920x1080 give x 192, y 216, width 480,
		// height 480.
		m_avatar.SetRect(pos.x * width, pos.y * height, wH.x * width, wH.y * width);
	}

	public List<Atlas> GetAtlases()
	{
		return m_atlases;
	}

	public Texture2D GetBackground()
	{
		return m_background;
	}

	public HUDFont GetFont()
	{
		return m_font;
	}

	public TextAnchor GetAlignment()
	{
		return m_alignment;
	}

	public List<MessageInfo> GetMessages()
	{
		return m_messages;
	}

	public List<HUDTexture> GetTextures()
	{
		return m_textures;
	}

	public bool GetIsHandFight()
	{
		return m_handFightMessage;
	}

	public bool GetIsMainMenuMessage()
	{
		return m_mainMenuMessage;
	}

	public void LoadBackground(float screenWidth, float screenHeight)
	{
		QualityManager instance = SingletonGameObject<QualityManager>.Instance;
		float aspect = screenWidth / screenHeight;
		// Screens at aspect 1.6 or wider load the wide path whatever the quality setting; for
		// example, 1920/1080 ≈ 1.78 does. A screen at 1024/768 ≈ 1.33 goes on to the quality
		// check. There, high-texture HUD builds the path with StringExt.DeleteSuffix(path, "_L")
		// plus "_H".
		if (aspect >= 1.6f)
		{
			m_background = ResourcesProvider.LoadSync(m_wideBackgroundPath) as Texture2D;
		}
		else if (instance.GetQuality().m_highTextureHud)
		{
			m_background = ResourcesProvider.LoadSync(StringExt.DeleteSuffix(m_backgroundPath, "_L") + "_H") as Texture2D;
		}
		else
		{
			m_background = ResourcesProvider.LoadSync(m_backgroundPath) as Texture2D;
		}
	}
}
