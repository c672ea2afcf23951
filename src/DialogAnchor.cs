/*
 * Component that only exposes one Transform reference, assignable in the inspector.
 */
using UnityEngine;

public class DialogAnchor : MonoBehaviour
{
	public Transform	m_Anchor;
}
