/*
 * In the editor, setting m_Activate destroys every Collider on this object and its active
 * children, then clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RemoveCollision : MonoBehaviour
{
	public bool m_Activate = false;

	void Update()
	{
		if( m_Activate )
		{
			m_Activate = false;
			var colliders = GetComponentsInChildren<Collider>();
			foreach( var collider in colliders )
			{
				DestroyImmediate( collider );
			}
		}
	}
}
