/*
 * Adds nothing to the base controller; the attributes require a Camera and a
 * CameraStateControllerMarketing on the same object.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
[RequireComponent( typeof( CameraStateControllerMarketing ) )]
public class CameraControllerMarketing : CameraController 
{

}
