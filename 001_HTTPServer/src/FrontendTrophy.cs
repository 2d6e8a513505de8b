/*
 * Shows the detail popup for one trophy. Init converts the three picture rectangles to screen
 * pixels. SetTarget clears and sets the mode flags, fills every label the chosen mode needs, picks
 * a picture rectangle and loads the trophy texture. Draw, Tick and PressButton then read those
 * flags to decide which buttons and labels are live. The texture and flags belong to the current
 * target until OnHidingStart unloads the picture, so SetTarget has to run before the first Draw
 * after each show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class FrontendTrophy : FrontendSubpanel
{
	[SerializeField]
	private ButtonOneStateWithText m_okButton = new ButtonOneStateWithText();
	[SerializeField]
	private ButtonOneStateWithText m_resetButton = new ButtonOneStateWithText();
	[SerializeField]
	private ButtonOneStateWithText m_cancelButton = new ButtonOneStateWithText();
	[SerializeField]
	private HUDLabel m_rudisResetMessage = new HUDLabel();
	[SerializeField]
	private HUDLabel m_resetMessageWithoutRudius = new HUDLabel();
	[SerializeField]
	private HUDLabel m_trophyName = new HUDLabel();
	[SerializeField]
	private HUDLabel m_trophyLevel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_progressForCurLevel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_trophyDescription = new HUDLabel();
	[SerializeField]
	private HUDLabel m_trophyProgress = new HUDLabel();
	[SerializeField]
	private Rect m_pictureRectStandart = default(Rect);
	[SerializeField]
	private Rect m_pictureRectCenter = default(Rect);
	[SerializeField]
	private Rect m_pictureRectSpecial = default(Rect);
	[SerializeField]
	private HUDLabel m_descriptionSpecial = new HUDLabel();
	[SerializeField]
	private HUDLabel m_winDefensorisLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_winTriumphalesLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_winPVPLabel = new HUDLabel();
	[SerializeField]
	private HUDLabel m_descriptionRudis = new HUDLabel();
	[SerializeField]
	private HUDLabel m_descriptionWithoutRudis = new HUDLabel();
	[SerializeField]
	private string m_pathToIcons = "Graphics/Textures/HallOfFame/";
	[SerializeField]
	private FriendsMatchScreen.FrontendFrame m_largeFrame = new FriendsMatchScreen.FrontendFrame();
	[SerializeField]
	private FriendsMatchScreen.FrontendFrame m_smallFrame = new FriendsMatchScreen.FrontendFrame();

	/// <summary>
	/// Raised when ok, cancel or reset is clicked. On a reset click it fires before EventOnReset.
	/// </summary>
	public Action EventOnHide;
	public Action EventOnReset;

	/// <summary>
	/// Copied by SetTarget from one of the three picture rectangles and used by Draw as the
	/// texture's on-screen area.
	/// </summary>
	private Rect m_rect;

	/// <summary>
	/// Loaded in SetTarget, then unloaded and set to null in OnHidingStart.
	/// </summary>
	private Texture2D m_picture;
	private bool m_isZeroLevel;
	private bool m_isMaxLevel;
	private bool m_isSpecial;
	private bool m_isRudis;
	private bool m_isHeadcutter;

	/// <summary>
	/// Can become true only in the Rudis branch of SetTarget. Together with m_isRudis it switches
	/// the popup from the ok button to cancel and reset.
	/// </summary>
	private bool m_isCanReset;

	public override void Init(Atlas atlas)
	{
		m_okButton.Init(atlas);
		m_resetButton.Init(atlas);
		m_cancelButton.Init(atlas);
		m_trophyName.Init();
		m_trophyDescription.Init();
		m_trophyProgress.Init();
		m_trophyLevel.Init();
		m_progressForCurLevel.Init();
		m_winDefensorisLabel.Init();
		m_winTriumphalesLabel.Init();
		m_winPVPLabel.Init();
		m_descriptionSpecial.Init();
		m_descriptionRudis.Init();
		m_descriptionWithoutRudis.Init();
		m_rudisResetMessage.Init();
		m_resetMessageWithoutRudius.Init();

		// SetRect scales the rectangles in place, so before Init they hold fractions of the screen
		// and after it they hold pixels. A second Init call would scale them again.
		SetRect(ref m_pictureRectStandart);
		SetRect(ref m_pictureRectCenter);
		SetRect(ref m_pictureRectSpecial);
	}

	/// <summary>
	/// Runs the single-atlas Init, then sets up both frames from the second atlas.
	/// </summary>
	public void Init(Atlas atlas, Atlas newAtlas)
	{
		Init(atlas);
		m_largeFrame.Init(newAtlas);
		m_smallFrame.Init(newAtlas);
	}

	public override List<ISelectableItem> GetSelectableItems()
	{
		List<ISelectableItem> tmpList = base.GetSelectableItems();
		tmpList.Add(m_okButton);
		tmpList.Add(m_resetButton);
		tmpList.Add(m_cancelButton);
		return tmpList;
	}

	public override ISelectableItem GetStartSelectableItem()
	{
		return m_okButton;
	}

	private void SetRect(ref Rect r)
	{
		// Each coordinate is read as a fraction of screen size. For example x = 0.25 and width =
		// 0.5 on a 1280-pixel screen become 320 and 640.
		r.x *= Screen.width;
		r.width *= Screen.width;
		r.y *= Screen.height;
		r.height *= Screen.height;
	}

	public void SetTarget(Trophy target)
	{
		string picturePath = string.Empty;

		// All flags are cleared on every call so nothing from the previously shown trophy carries
		// over. The branches below set only the flags their case needs.
		m_isSpecial = EnumHelpers.IsSpecial(target.Type);
		m_isRudis = false;
		m_isMaxLevel = false;
		m_isZeroLevel = false;
		m_isHeadcutter = false;
		m_isCanReset = false;

		if (m_isSpecial)
		{
			if (target.Type != Trophy.Trophies.Rudis)
			{
				// Each win label's own translated ID is used as the format string, with the
				// matching win count as {0}.
				m_winDefensorisLabel.SetText(string.Format(m_winDefensorisLabel.GetID().Translate(), target.WinDefensoris));
				m_winTriumphalesLabel.SetText(string.Format(m_winTriumphalesLabel.GetID().Translate(), target.WinTriumphales));
				m_winPVPLabel.SetText(string.Format(m_winPVPLabel.GetID().Translate(), target.WinPVP));
				m_rect = m_pictureRectStandart;
			}
			else
			{
				m_isRudis = true;
				HallOfFame profileSetting = Profile.Instance.GetOnlineSetting().GetHallOfFame();
				// Only the Rudis trophy reads the reset permission, from the online hall-of-fame
				// settings.
				m_isCanReset = profileSetting.IsRudisCanReset;

				m_isMaxLevel = target.CurrentLevel == target.MaxLevel;
				m_rect = m_pictureRectSpecial;
			}

			m_descriptionSpecial.SetText((EnumHelpers.GetLabel(target.Type).ToLower() + "_desc").Translate());
			// For special trophies the icon is named after the type label, giving pathToIcons +
			// Type + "/" + label, with the quality suffix added later.
			picturePath = m_pathToIcons + target.Type + "/" + EnumHelpers.GetLabel(target.Type);
		}
		else
		{
			// At level zero the level and current-progress labels are never filled, which is why
			// Draw skips them when m_isZeroLevel is set.
			if (0 == target.CurrentLevel)
				m_isZeroLevel = true;
			else
			{
				m_trophyLevel.SetText(string.Format(m_trophyLevel.GetID().Translate(), target.CurrentLevel, target.MaxLevel, target.GetMaterial().ToString().Translate()));
				// Headcutter uses a separate string per level with a two-digit suffix, so level 3
				// looks up "..._cur_level_progress_03".
				if (target.Type == Trophy.Trophies.Headcutter)
					m_progressForCurLevel.SetText(string.Format((EnumHelpers.GetLabel(target.Type).ToLower() + "_cur_level_progress_" + target.CurrentLevel.ToString("D2")).Translate(), target.ProgressNeededForCurrentLevel));
				else
					m_progressForCurLevel.SetText(string.Format((EnumHelpers.GetLabel(target.Type).ToLower() + "_cur_level_progress").Translate(), target.ProgressNeededForCurrentLevel));
			}

			// At max level there is no next target, so the " / {1}" part is cut from the
			// next-level format. For example "Progress {0} / {1}" becomes "Progress {0}". Because
			// the check is pos > 0, a match at index 0 is treated like no match.
			if (target.CurrentLevel == target.MaxLevel)
			{
				m_isMaxLevel = true;
				m_rect = m_pictureRectCenter;
				string translatedString = (EnumHelpers.GetLabel(target.Type).ToLower() + "_next_level_progress").Translate();
				int pos = translatedString.IndexOf(" / {1}");
				if (pos > 0)
					translatedString = translatedString.Remove(pos, 6);
				else
					Assert.Throw(EnumHelpers.GetLabel(target.Type).ToLower() + "_next_level_progress must contains substring ' / {1}' !");
				m_trophyProgress.SetText(string.Format(translatedString, target.CurrentProgress));
			}
			else
			{
				m_rect = m_pictureRectStandart;
				m_trophyProgress.SetText(string.Format((EnumHelpers.GetLabel(target.Type).ToLower() + "_next_level_progress").Translate(), target.CurrentProgress, target.ProgressNeededForNextLevel));
				// Headcutter's description also uses a per-level key, built from the next level,
				// so current level 4 looks up "..._desc_05".
				if (target.Type == Trophy.Trophies.Headcutter)
				{
					m_isHeadcutter = true;
					m_trophyDescription.SetText(string.Format((EnumHelpers.GetLabel(target.Type).ToLower() + "_desc_" + (target.CurrentLevel + 1).ToString("D2")).Translate(),
						target.CurrentLevel + 1, target.ProgressNeededForNextLevel));
				}
				else
				{
					m_trophyDescription.SetText(string.Format((EnumHelpers.GetLabel(target.Type).ToLower() + "_desc").Translate(),
						target.CurrentLevel + 1, target.ProgressNeededForNextLevel));
				}
			}

			// Shows the picture of the next level unless the trophy is maxed. Level 2 of 5 loads
			// "Type_03", while level 5 of 5 loads "Type_05".
			picturePath = m_pathToIcons + target.Type + "/" + target.Type + "_" + (m_isMaxLevel ? target.CurrentLevel : target.CurrentLevel + 1).ToString("D2");
		}

		// Adds "_H" or "_L" to every picture path, depending on the material quality setting.
		picturePath += SingletonGameObject<QualityManager>.Instance.GetQuality().m_highMaterial ? "_H" : "_L";
		m_picture = ResourcesProvider.LoadSync(picturePath) as Texture2D;
		// When the texture is missing, the generic avatar is loaded so Draw still has something to
		// show.
		if (m_picture == null)
		{
			Assert.Throw("picture for " + picturePath + " was not found");
			m_picture = ResourcesProvider.LoadSync("Textures/GUI/avatar_H") as Texture2D;
		}
		m_trophyName.SetText((EnumHelpers.GetLabel(target.Type)).Translate());

		// Only a Rudis trophy that may be reset shows cancel and reset. Every other case shows the
		// single ok button.
		bool tmpBool = !(m_isCanReset && m_isRudis);

		m_okButton.SetVisible(tmpBool);
		m_cancelButton.SetVisible(!tmpBool);
		m_resetButton.SetVisible(!tmpBool);
	}

	public override void Draw()
	{
		// While the popup is hiding nothing is drawn. A button press returns at once, so the rest
		// of that frame's content is skipped.
		if (IsHiding()) return;

		if (!(m_isCanReset && m_isRudis))
		{
			if (m_okButton.DrawWithText())
			{
				EventOnHide.SafeInvoke();
				return;
			}
		}
		else
		{
			if (m_cancelButton.DrawWithText())
			{
				EventOnHide.SafeInvoke();
				return;
			}

			if (m_resetButton.DrawWithText())
			{
				EventOnHide.SafeInvoke();
				EventOnReset.SafeInvoke();
				return;
			}
		}

		m_trophyName.Draw();

		// Uses the rectangle and texture chosen in SetTarget.
		GUI.DrawTexture(m_rect, m_picture);

		m_largeFrame.Draw();
		m_smallFrame.Draw();

		if (!m_isSpecial)
		{
			// The next-level description is hidden at max level. The progress line is hidden only
			// when the trophy is both Headcutter and maxed.
			if (!m_isMaxLevel)
				m_trophyDescription.Draw();
			if (!m_isHeadcutter || !m_isMaxLevel)
				m_trophyProgress.Draw();
			if (!m_isZeroLevel)
			{
				m_trophyLevel.Draw();
				m_progressForCurLevel.Draw();
			}
		}
		else
		{
			if (m_isRudis)
			{
				// The Rudis text is chosen from two flags. If reset is allowed, one of the two
				// reset messages shows, otherwise one of the two descriptions, and in each pair
				// the max-level variant has its own label.
				if (m_isCanReset)
				{
					if (m_isMaxLevel)
						m_resetMessageWithoutRudius.Draw();
					else
						m_rudisResetMessage.Draw();
				}
				else
				{
					if (m_isMaxLevel)
						m_descriptionWithoutRudis.Draw();
					else
						m_descriptionRudis.Draw();
				}
			}
			else
			{
				m_winDefensorisLabel.Draw();
				m_winTriumphalesLabel.Draw();
				m_winPVPLabel.Draw();
				m_descriptionSpecial.Draw();
			}
		}
	}

	public override bool Tick(float delta)
	{
		// Buttons are ticked only when the popup is fully shown, not while it is appearing or
		// hiding.
		if (IsHiding() || IsAppearing())
			return base.Tick(delta);

		if (!(m_isCanReset && m_isRudis))
			m_okButton.Tick();
		else
		{
			m_cancelButton.Tick();
			m_resetButton.Tick();
		}

		return base.Tick(delta);
	}

	/// <summary>
	/// Presses ok, or cancel in the reset layout. Reset is never pressed from here.
	/// </summary>
	public void PressButton()
	{
		if (!(m_isCanReset && m_isRudis))
			m_okButton.Press();
		else
			m_cancelButton.Press();
	}

	/// <summary>
	/// Releases the texture loaded by SetTarget, so the next show needs a fresh SetTarget before
	/// Draw.
	/// </summary>
	public override void OnHidingStart()
	{
		base.OnHidingStart();
		ResourcesProvider.UnloadAsset(m_picture);
		m_picture = null;
	}
}
