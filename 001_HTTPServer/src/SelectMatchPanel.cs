/*
 * Offers a choice between a ranked match and a friends match. Init prepares the labels and both
 * buttons, Tick updates the buttons, and Draw renders everything. Draw raises the matching event
 * when a button's Draw returns true.
 */
using System;
using UnityEngine;

[Serializable]
public class SelectMatchPanel : FrontendSubpanel
{
	[SerializeField] HUDLabel m_selectMatchLabel = new HUDLabel();

	[SerializeField] ButtonOneState m_rankedMatch = new ButtonOneState();
	[SerializeField] ButtonOneState m_friendsMatch = new ButtonOneState();

	[SerializeField] HUDLabel m_rankedLabel = new HUDLabel();
	[SerializeField] HUDLabel m_friendsLabel = new HUDLabel();

	[SerializeField] HUDLabel m_rankedInfoLabel = new HUDLabel();
	[SerializeField] HUDLabel m_friendsInfoLabel = new HUDLabel();

	public event Action EventRankedMatchChoosed;
	public event Action EventFriendsMatchChoosed;

	public override void Init( Atlas atlas )
	{
		m_selectMatchLabel.Init();
		m_rankedMatch.Init( atlas );
		m_friendsMatch.Init( atlas );

		m_rankedLabel.Init();
		m_friendsLabel.Init();

		m_rankedInfoLabel.Init();
		m_friendsInfoLabel.Init();
	}

	public override bool Tick( float delta )
	{
		m_rankedMatch.Tick();
		m_friendsMatch.Tick();

		return base.Tick( delta );
	}

	public override void Draw()
	{
		m_selectMatchLabel.Draw();

		m_rankedLabel.Draw();
		m_friendsLabel.Draw();

		m_rankedInfoLabel.Draw();
		m_friendsInfoLabel.Draw();

		// The choice is detected inside Draw, so these events are raised during the drawing pass
		// and not from Tick.
		if( m_rankedMatch.Draw() )
			EventRankedMatchChoosed.SafeInvoke();

		if( m_friendsMatch.Draw() )
			EventFriendsMatchChoosed.SafeInvoke();
	}
}
