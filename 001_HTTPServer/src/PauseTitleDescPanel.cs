/*
 * Shows a pause-menu panel with the level title and a subtitle and description that depend on the
 * game mode, picked once in InitLabels from the game manager's current state. Init prepares the
 * labels and the texture and then calls InitLabels, which stores the state and the real-time mode
 * in fields. Draw reads those fields on every frame to show either the two PvP labels or the
 * description and the texture. A banner layout is built by LoadBannerTextures, and calls to it are
 * dropped unless IG_FREE is defined.
 */
using UnityEngine;
using System;

[Serializable]
public class PauseTitleDescPanel : FrontendSubpanel
{
	[SerializeField] HUDLabel m_title;
	[SerializeField] HUDLabel m_subTitle;
	[SerializeField] HUDLabel m_description;

	[SerializeField] HUDTexture m_texture;

	[SerializeField] HUDLabel m_FVTitle;

	[SerializeField] HUDLabel m_rtPvPDesc1 = new HUDLabel();
	[SerializeField] HUDLabel m_rtPvPDesc2 = new HUDLabel();

	[SerializeField] ImageSetup m_bannerImageSetupFree = new ImageSetup();
	/// <summary>
	/// Fraction of the banner texture's width used when fitting it into its target rect.
	/// </summary>
	[SerializeField] float m_bannerWidthCoeff = 0.69f;
	[SerializeField] HUDLabel m_bannerLabelFree = new HUDLabel();
	/// <summary>
	/// Fraction of the banner height by which the label's bottom edge is raised above the banner's
	/// bottom.
	/// </summary>
	[SerializeField] float m_shiftFromBannerBottomToLabel = 0.05f;

	FEImage m_bannerImageFree = new FEImage();

	/// <summary>
	/// Number acts as a sentinel until InitLabels assigns these; m_rtMode is only set in real-time
	/// mode, so outside it Draw's PvP check fails.
	/// </summary>
	GameManager.State m_state = GameManager.State.Number;
	MultiPlayerManager.GameMode m_rtMode = MultiPlayerManager.GameMode.Number;

	public override void Init( Atlas atlas )
	{
		m_title.Init();
		m_subTitle.Init();
		m_description.Init();

		m_rtPvPDesc1.Init();
		m_rtPvPDesc2.Init();

		m_texture.Init( atlas );

		InitLabels();
	}

	public override void Draw()
	{
		m_title.Draw();
		m_subTitle.Draw();

		// Real-time PvP shows two dedicated description labels in place of the general description
		// and texture.
		if( EnumHelpers.IsMPRealTimeMode( m_state ) && EnumHelpers.IsPvP( m_rtMode ) )
		{
			m_rtPvPDesc1.Draw();
			m_rtPvPDesc2.Draw();
		}
		else
		{
			m_description.Draw();
			m_texture.Draw();
		}
	}

	public override bool Tick( float delta )
	{
		// An inactive panel returns false and skips the base tick.
		if( !m_active )
			return false;

		return base.Tick( delta );
	}

	public void InitLabels()
	{
		m_state = SingletonGameObject<GameManager>.Instance.GetState();

		GameManager.LevelType levelType = SingletonGameObject<GameManager>.Instance.GetLevelType();

		m_title.SetTextById( levelType.ToTextId() );

		switch( m_state )
		{
			case GameManager.State.MPTimeShiftMode:
				TimeShiftManager.GameMode gameMode = SingletonGameObject<TimeShiftManager>.Instance.GetGameMode();

				switch( gameMode )
				{
					case TimeShiftManager.GameMode.Survival:
						// The stage shown is CurCheckPoint + 1, so checkpoint 0 is displayed as
						// stage 1.
						m_subTitle.SetText( StringExt.Translate( "pause_menu_survival_stage" ) + " " + ( SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().CurCheckPoint + 1 ), true );
						m_description.SetTextById( "pause_menu_survival_description" );
						break;
					case TimeShiftManager.GameMode.Glory:
						m_subTitle.SetTextById( "btn_glory" );
						m_description.SetTextById( "pause_menu_glory_description" );
						break;
					default:
						Assert.Throw( "Mode " + gameMode + "  not supported!", null );
						break;
				}

				break;
			case GameManager.State.MPRealTimeMode:
				m_rtMode = SingletonGameObject<MultiPlayerManager>.Instance.GetGameMode();

				switch( m_rtMode )
				{
					case MultiPlayerManager.GameMode.PvP:
						m_subTitle.SetTextById( "btn_hotsandals" );
						break;
					default:
						Assert.Throw( "Mode " + m_rtMode + "  not supported!", null );
						break;
				}
				break;
			default:
				Assert.Throw( "Unknown game state " + m_state, null );
				break;
		}
	}

	[System.Diagnostics.Conditional( "IG_FREE" )]
	public void SetBannerTexturesActivationState( bool state )
	{
		m_bannerImageFree.SetActiveState( state );
	}

	[System.Diagnostics.Conditional( "IG_FREE" )]
	public void LoadBannerTextures()
	{
		Texture2D bannerImageFree = ResourcesProvider.LoadSync( m_bannerImageSetupFree.Path ) as Texture2D;
		m_bannerImageFree.SetImage( bannerImageFree );

		SMGUIElement.DynamicScreenRect imageRect = m_bannerImageSetupFree.ImageRect;

		// Rect values are percentages of the screen, so the centre is the origin plus half the
		// size, e.g. x 10 and width 40 give a centre at 30%.
		float imageCenterXPercent = imageRect.GetXPercentage() + imageRect.GetWidthPercentage() * 0.5f;
		float imageCenterYPercent = imageRect.GetYPercentage() + imageRect.GetHeightPercentage() * 0.5f;

		// Each factor compares the width-trimmed texture with the target rect in pixels. Taking
		// the larger one shrinks the image to fit both sides and keeps its aspect ratio: a
		// 1000x200 texture with coeff 0.69 is 690 wide, and a rect of 500x100 px gives 1.38 and 2,
		// so the result is 345x100.
		float imageWidthScale = ( bannerImageFree.width * m_bannerWidthCoeff ) / ( imageRect.GetWidthPercentage() * Screen.width * 0.01f );
		float imageHeightScale = bannerImageFree.height / ( imageRect.GetHeightPercentage() * Screen.height * 0.01f );

		float imageResizeScale = Mathf.Max( imageWidthScale, imageHeightScale );
		float imageWidth = ( bannerImageFree.width * m_bannerWidthCoeff ) / imageResizeScale;
		float imageHeight = bannerImageFree.height / imageResizeScale;

		// Centres the fitted image on the rect's centre, so any leftover space is split evenly on
		// both sides.
		float xPos = imageCenterXPercent * 0.01f * Screen.width - imageWidth * 0.5f;
		float yPos = imageCenterYPercent * 0.01f * Screen.height - imageHeight * 0.5f;

		m_bannerImageFree.SetConcreteFieldPlacement( new Rect( xPos, yPos, imageWidth, imageHeight ) );
		m_bannerImageFree.SetClickRect( m_bannerImageSetupFree.ClickArea );
		m_bannerImageFree.SetVisibleState( true );
		m_bannerImageFree.SetActiveState( true );
		m_bannerImageFree.Init();

		Rect bannerLabelFreeRect = m_bannerLabelFree.GetRect();
		// Puts the label's bottom edge the shift fraction of banner height above the banner
		// bottom, e.g. height 100 and shift 0.05 put it at yPos + 95.
		bannerLabelFreeRect.y = yPos + imageHeight * ( 1.0f - m_shiftFromBannerBottomToLabel ) - bannerLabelFreeRect.height;
		m_bannerLabelFree.SetRect( bannerLabelFreeRect );
	}

	[System.Serializable]
	public class ImageSetup
	{
		[SerializeField] string m_path;
		[SerializeField] SMGUIElement.DynamicScreenRect m_textureRect;
		[SerializeField] Rect m_clickArea;

		public string Path
		{
			get
			{
				return m_path;
			}
			set
			{
				m_path = value;
			}
		}

		public SMGUIElement.DynamicScreenRect ImageRect
		{
			get
			{
				return m_textureRect;
			}
			set
			{
				m_textureRect = value;
			}
		}

		public Rect ClickArea
		{
			get
			{
				return m_clickArea;
			}
			set
			{
				m_clickArea = value;
			}
		}
	}
}
