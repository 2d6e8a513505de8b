/*
 * Keeps a static trial flag that PurchaseApp clears; the manager instance frees itself in Init or
 * on a Tick once the flag reads false, and both properties return that same flag.
 */
using UnityEngine;

public class TrialApplicationManager : Singleton<TrialApplicationManager>, ITickable
{
	protected override void Init ()
	{
		base.Init ();
		if ( !IsOnAppTrialSync )
			Singleton<TrialApplicationManager>.FreeInstance();
	}

	public void Tick ()
	{
		if ( !IsOnAppTrial )
			Singleton<TrialApplicationManager>.FreeInstance();
	}

	private static bool m_isTrialMode = false;
	
	public static void PurchaseApp()
	{
		m_isTrialMode = false;
	}
	
	public static bool IsOnAppTrialSync
	{
		get
		{
			return m_isTrialMode;
		}
	}
	
	public static bool IsOnAppTrial
	{
		get
		{
			return m_isTrialMode;
		}
	}
}
