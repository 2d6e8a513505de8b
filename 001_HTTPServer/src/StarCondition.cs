/*
 * Base ScriptableObject for one star condition. Init and DeInit bracket a session, Tick runs each
 * frame, and Check reports m_achieved, which subclasses set.
 */
using UnityEngine;
using System.Diagnostics;

public abstract class StarCondition : ScriptableObject {
	protected bool	m_achieved;
	protected int	m_curProgress;

	public abstract string Description {
		get;
	}

	public abstract string DescriptionEnd {
		get;
	}

	public virtual void Init() {}
	public abstract void Tick();
	public bool Check() { return m_achieved; }
	public virtual void DeInit() {}
	[Conditional("UNITY_EDITOR")]
	public abstract void DrawGUI();

	protected string GetLocalizadeDescription() {
		// A subclass named StunXEnemies reads the key sc_StunXEnemies, and its end text reads
		// sc_StunXEnemiesEnd.
		string key = "sc_" + GetType().Name;
		return key.Translate();
	}

	protected string GetLocalizadeDescriptionEnd() {
		string key = "sc_" + GetType().Name + "End";
		return key.Translate();
	}

    [Conditional("UNITY_EDITOR")]
    public void OnGUI()
    {
    }
}
