/*
 * Draws the same camera icon at the object's position in the scene view, whether or not it is
 * selected.
 */
using UnityEngine;

public class AnimatedCamera : MonoBehaviour {

	public void Init()
	{
		Camera camera = this.gameObject.GetComponent < Camera >();
	}
	
	
    void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "icon_cam_anim.tga");
    }
    void OnDrawGizmosSelected() {
        Gizmos.DrawIcon(transform.position, "icon_cam_anim.tga");		
    }
}
