/*
 * Extends the free main menu with a TangoButton, which is set up alongside the base panel in Init
 * and drawn after all of the base menu's content.
 */
using System;
using UnityEngine;

[Serializable]
public class FEMainMenuTango : FEMainMenuFree
{
	[SerializeField]
	private TangoButton m_tangoButton;

	[SerializeField]
	private string m_loginBtnId;

	[SerializeField]
	private string m_inviteFrndsBtnId;

	[SerializeField]
	private string m_joinBtnId;

	[SerializeField]
	private Vector3 m_moreGameButtonGuestModePos;

	public override void Init(Atlas atlas)
	{
		base.Init(atlas);
		m_tangoButton.Init(atlas);
		m_tangoButton.Text = GetTangoButtonText();
	}

	public override void Draw()
	{
		base.Draw();
		DrawTangoButton();
	}

	private void DrawTangoButton()
	{
		if (m_tangoButton.Draw())
		{
		}
	}

	/// <summary>
	/// Clears the waiting overlay, then shows the no-internet message on failure or opens
	/// TangoInviteFriendsWindow on success.
	/// </summary>
	private void OnCheckedLogin(bool isSuccess)
	{
		SingletonGameObject<WaitingManager>.Instance.SetActive(false);
		if (!isSuccess)
		{
			SingletonGameObject<MessageBoardManager>.Instance.ShowInternetNotReachableMessage();
		}
		else
		{
			SingletonGameObject<TangoInviteFriendsWindow>.Instance.IsActive = true;
		}
	}

	/// <summary>
	/// Overrides the base Tick with an empty body, so none of the base menu's ticking runs for this
	/// panel.
	/// </summary>
	public override void Tick(float delta)
	{
	}

	private string GetTangoButtonText()
	{
		return string.Empty;
	}
}
