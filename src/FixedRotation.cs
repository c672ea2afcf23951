using UnityEngine;

/// <summary>
/// Holds this object at its starting world-space rotation and offset while the parent rotates.
/// </summary>
public class FixedRotation : MonoBehaviour
{
	Vector2 m_InitLocalPos = Vector2.zero;

	void Start ()
	{
		// Only x and y are kept, so the local z offset is dropped from the first frame on.
		m_InitLocalPos = transform.localPosition;
	}

	void Update ()
	{
        // Needs a parent; a root object throws here every frame.
        Quaternion invParentRotation = Quaternion.Inverse(transform.parent.rotation);
        transform.localRotation = invParentRotation;
        transform.localPosition = invParentRotation * m_InitLocalPos;
    }
}
