/*
 * Serializable settings for model importing: scenes paired with model files, and prefabs paired
 * with node entries giving a node type, a scene, source and prefab names, and a material reimport
 * flag.
 */
using UnityEngine;
using System;

[Serializable]
public enum E_ModelImportScene
{
	 Character = 0,
	 /// <summary>
	 /// The values are spaced apart rather than consecutive, so they cannot serve as array indices.
	 /// </summary>
	 Mentor = 10, 
	 Cat = 20,
	 Environment = 100,
}

[Serializable]
public class ModelImportData
{
	[Serializable]
	public class NodeData
	{
		public ModelImportNode.E_Type	m_Type;
		public E_ModelImportScene		m_Scene;
		public string					m_NameSource;
		public string					m_NamePrefab;
		public bool						m_MaterialReimport;
	}

	public GameObject	m_Prefab;
	public NodeData[]	m_NodeData;
}

[Serializable]
public class ModelImportSceneData
{
	public E_ModelImportScene	m_Scene;
	public GameObject			m_ModelFile;
}

public class ModelImport : MonoBehaviour
{
	public ModelImportSceneData[] m_SourceScenes;
	public ModelImportData[] m_Data;
}
