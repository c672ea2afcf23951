/*
 * Marks a node with a type, a scene and a custom source name, and keeps a table of renamed child
 * transforms so that a current name can be mapped back to its original name.
 */
using UnityEngine;

public class ModelImportNode : MonoBehaviour
{
	[System.Serializable]
	public class RenameData
	{
		public string m_OriginalName;
		public string m_ModifiedName;
	}

	public enum E_Type
	{
		Default,
		Armature,
		Model,
	}

	public E_Type				m_Type = E_Type.Default;
	public string				m_CustomNameSource;
	public E_ModelImportScene	m_Scene = E_ModelImportScene.Character;
	public RenameData[]			m_RenamedTransforms = null;

	/// <summary>
	/// Returns the original name of the first entry whose modified name matches, or the input
	/// unchanged when none match; m_RenamedTransforms must be assigned before this is called.
	/// </summary>
	public string GetTransformOriginalName( string currentName )
	{
		foreach( var renameData in m_RenamedTransforms )
		{
			if( renameData.m_ModifiedName == currentName )
				return renameData.m_OriginalName;
		}
		return currentName;
	}
}
