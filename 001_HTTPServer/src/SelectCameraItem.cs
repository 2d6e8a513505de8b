/*
 * Toggles between the free camera and the camera in use. Switching to the free camera copies the
 * current camera's pose onto it, remembers the old camera in m_last, pauses the game and hides the
 * HUD. Switching back unpauses the game, restores a camera and shows the HUD. In both cases the
 * parent menu is disabled afterwards.
 */
using UnityEngine;

public class SelectCameraItem : DebugMenuItem
{
    private Camera m_last;

    public SelectCameraItem(IDebugMenu root, string name) : base(root, name)
	{	
	}

    protected override void OnAction()
    {
        CameraControllerFree cameraController = null;

        Camera currentCamera = CameraManager.Instance.GetMainCamera();
        Camera freeCamera = CameraManager.Instance.GetCamera("CameraFree");

        if (currentCamera != freeCamera)
        {
            if (freeCamera)
            {
                cameraController = freeCamera.GetComponent<CameraControllerFree>();
            }

            // The switch happens only when the free camera has a CameraControllerFree. Otherwise
            // nothing changes, but the menu is still disabled.
            if (cameraController)
            {
                if (currentCamera)
                {
                    freeCamera.transform.position = currentCamera.transform.position;
                    freeCamera.transform.rotation = currentCamera.transform.rotation;
                }

                // The return branch reads m_last, so switching back relies on this branch having
                // run first.
                m_last = currentCamera;

                PauseManager.Instance.SetPause(true);
                CameraManager.Instance.SetCamera(freeCamera, true);
                HudManager.Instance.Disable();
            }
        }
        else
        {
            PauseManager.Instance.SetPause(false);
            // A remembered camera named CameraLerp is not restored directly. The fight camera is
            // chosen when the player has a living opponent, and the neutral camera is chosen
            // otherwise.
            if(m_last.name == "CameraLerp")
            {
                Character player = CharacterManager.Instance.GetPlayer();

                if (player.GetOpponent() == null || player.GetOpponent().GetCharacter().GetHealth().IsDead())
                {
                    CameraManager.Instance.SetCamera("CameraNeutral", true);
                }
                else
                {
                    CameraManager.Instance.SetCamera("CameraFight", true);
                }
            }
            else
            {
                CameraManager.Instance.SetCamera(m_last, true);
            }

            HudManager.Instance.Enable();
        }

        m_parent.Disable();
    }
}
