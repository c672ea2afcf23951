/*
 * Each frame, keeps this object's world rotation at identity and keeps its starting offset from
 * the parent fixed in world axes, whatever way the parent turns.
 */
using UnityEngine;

public class FixedRotation : MonoBehaviour
{
	Vector3 m_InitLocalPos = Vector3.zero;

	void Start ()
	{
		m_InitLocalPos = transform.localPosition;
	}

	void Update ()
	{
        Quaternion invParentRotation = Quaternion.Inverse(transform.parent.rotation);
        transform.localRotation = invParentRotation;
        transform.localPosition = invParentRotation * m_InitLocalPos;
    }
}
