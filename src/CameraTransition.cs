/*
 * Moves this camera smoothly to the pose of a target transform, optionally blending fog density
 * and a look-at point along the way. A caller sets m_TransformTarget, and may also set m_Duration,
 * m_FogTarget and m_LookAtTarget, before the next LateUpdate. That first LateUpdate records the
 * starting pose, fog and look-at position. Each later frame interpolates by the fraction of time
 * elapsed. When the timer runs out, the camera snaps to the target and the target fields are
 * cleared, so IsInProgress turns false.
 */
using UnityEngine;

public class CameraTransition : MonoBehaviour
{
    [System.NonSerialized]
    public Transform m_TransformTarget;
    [System.NonSerialized]
    public Transform m_LookAtTarget;
    
    Vector3 m_StartPosition;
    Quaternion m_StartRotation;
    float m_StartFog;
    Vector3 m_StartLookAtPosition;
    
    [System.NonSerialized]
    public float m_Duration = 1.0f;
    
    /// <summary>
    /// Zero or below means no timer is running, so the next target set by a caller triggers a fresh
    /// capture of the start values.
    /// </summary>
    float m_TransitionTimer = -1.0f;
    
    [System.NonSerialized]
    public float m_FogTarget = -1.0f;
    
    public bool IsInProgress()
    {
        return (null != m_TransformTarget);
    }
    
    void LateUpdate()
    {
        if (null != m_TransformTarget)
        {
            if (m_TransitionTimer > 0.0f)
            {
                m_TransitionTimer -= Time.deltaTime;
                if (m_TransitionTimer <= 0.0f)
                {
                    transform.position = m_TransformTarget.position;
                    transform.rotation = m_TransformTarget.rotation;
                    
                    if (m_FogTarget >= 0.0f)
                    {
                        RenderSettings.fogDensity = m_FogTarget;
                        m_FogTarget = -1.0f;
                    }
                    
                    if (m_LookAtTarget != null)
                    {
                        transform.LookAt (m_LookAtTarget.position);
                        m_LookAtTarget = null;
                    }
                    
                    m_TransformTarget = null;
                }
                else
                {
                    // Fraction of the transition done: a duration of 2 with 0.5 s left gives 0.75.
                    float lambda = 1.0f - m_TransitionTimer / m_Duration;
                    transform.position = Vector3.Lerp (m_StartPosition, m_TransformTarget.position, lambda);
                    transform.rotation = Quaternion.Lerp (m_StartRotation, m_TransformTarget.rotation, lambda);
                    
                    if (m_FogTarget >= 0.0f)
                    {
                        RenderSettings.fogDensity = Mathf.Lerp (m_StartFog, m_FogTarget, lambda);
                    }
                    
                    if (m_LookAtTarget != null)
                    {
                        // This LookAt runs after the rotation lerp and overrides it. The camera
                        // aims at a point moving from the old look-at target toward the new one.
                        Vector3 lookAt = Vector3.Lerp (m_StartLookAtPosition, m_LookAtTarget.position, lambda);
                        transform.LookAt(lookAt);
                    }
                }
            }
            else
            {
                // Kept above zero so a zero or negative duration cuts on the next frame.
                m_TransitionTimer = Mathf.Max (m_Duration, float.Epsilon);
                m_StartPosition = transform.position;
                m_StartRotation = transform.rotation;
                m_StartFog = RenderSettings.fogDensity;
                
                if (m_LookAtTarget != null)
                {
                    // Requires a CameraLookAt component on the same object with its target set.
                    m_StartLookAtPosition = GetComponent<CameraLookAt>().target.position;
                }
            }
        }
    }
}
