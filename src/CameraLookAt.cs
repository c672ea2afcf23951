using UnityEngine;

/*
    Controls a camera to have it point at a target position
*/
[ExecuteInEditMode]
public class CameraLookAt : MonoBehaviour
{
    // Target to look at
    public Transform target;
 
    // Rotates the camera to look at a target position
    void LateUpdate()
    {
        // Runs in LateUpdate so the aim uses the target's position after it moved this frame.
        transform.LookAt(target);    
    }
}
