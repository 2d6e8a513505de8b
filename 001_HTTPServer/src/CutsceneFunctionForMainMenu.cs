/*
 * Plays a cutscene sound by lip-syncing through the first LipSyncController here that owns the
 * clip, otherwise starts the main theme.
 */
using UnityEngine;

public class CutsceneFunctionForMainMenu : CutsceneFunctions
{
	public override void PlaySound(string clipName)
	{ 
		LipSyncController[] components = GetComponents<LipSyncController>();

		for(int i = 0; i < components.Length; ++i)
		{
			if(components[i].Synchronize(clipName))
			{
				return;
			}
		}

		FrontendManager.Instance().PlayMainTheme();
	}
}
