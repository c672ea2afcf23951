using UnityEngine;

/// <summary>
/// Scales global gravity once at startup; Cat jump arcs read the scaled value.
/// </summary>
public class GamePhysics : MonoBehaviour
{
    void Awake()
    {
        // Compensate animation time
        Physics.gravity *= m_GravityCoeff;
    }

    // Returns the rigidbody attached to the top-most component of this object
    public static Rigidbody GetRigidBody(Collider collider)
    {
        Rigidbody rb = null;
        // Walks up from the collider through its parents and stops at the first rigidbody found;
        // returns null if none.
        for (Transform t = collider.transform; !rb && t != null; rb = t.GetComponent<Rigidbody>(), t = t.parent);
        return rb;
    }

    public static void DebugDrawRaycast(Ray raycast, float distance, Color color, float duration = 0.0f)
    {
        Debug.DrawLine(raycast.origin, raycast.origin + raycast.direction * distance, color, duration);
    }

    public float m_GravityCoeff = 1.0f;
}
