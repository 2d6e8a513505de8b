/*
 * Two camera steps that finish at once. CameraDirectionAction turns a camera controller to face
 * its character's direction. ChangeCameraAction switches the active camera; when the target is the
 * fight or neutral camera, it picks between them by whether the player is fighting.
 */
using UnityEngine;

public class CameraDirectionAction : ScenrioAction
{
    public CameraController m_targetCamera;
    public bool m_force;

    public override void StartAction()
    {
	    m_targetCamera.SetDirection(m_targetCamera.GetCharacter().GetDirection(), m_force);

	    m_finished = true;
    }
}

public class ChangeCameraAction : ScenrioAction
{
    public Camera m_targetCamera;
    public bool m_force = true;

    public override void StartAction()
    {
	    if(m_targetCamera.name == "CameraFight" || m_targetCamera.name == "CameraNeutral")
	    {
		    if(SingletonManual<CharacterManager>.Instance.GetPlayer().IsFighting() )
		    {
			    SingletonManual<CameraManager>.Instance.SetCamera("CameraFight", m_force);
		    }
		    else
		    {
			    SingletonManual<CameraManager>.Instance.SetCamera("CameraNeutral", m_force);
            }
	    }
	    else
	    {
		    SingletonManual<CameraManager>.Instance.SetCamera(m_targetCamera, m_force);
        }

	    m_finished = true;
    }
}
