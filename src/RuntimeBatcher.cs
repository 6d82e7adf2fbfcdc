using UnityEngine;
using System.Collections.Generic;

// Batches all related children at runtime
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]


public class RuntimeBatcher : MonoBehaviour {

	/// <summary>
	/// Merges every child mesh whose name contains "Billboard" into this object's mesh and
	/// deactivates the sources so they aren't drawn twice.
	/// </summary>
	public void Start () {

		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		List<MeshFilter> projectedFilters = new List<MeshFilter>();
		
		// remove any non projected textures for now
		foreach(MeshFilter mf in meshFilters)
		{
			if(mf.name.Contains("Billboard"))
				projectedFilters.Add(mf);
		}
		CombineInstance[] combine = new CombineInstance[projectedFilters.Count];
		for(int i = 0;i < projectedFilters.Count;i++)
		{
			combine[i].mesh = projectedFilters[i].sharedMesh;
			// Child matrices are expressed relative to this object, so the merged mesh is correct
			// wherever this object sits and however it is rotated or scaled.
			combine[i].transform = transform.worldToLocalMatrix * projectedFilters[i].transform.localToWorldMatrix;
			projectedFilters[i].gameObject.active = false;
		}
		
		// Reading .mesh creates an instance copy, so the shared mesh asset is not modified.
		if(transform.GetComponent<MeshFilter>().mesh == null)
				transform.GetComponent<MeshFilter>().mesh = new Mesh();
		
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		// Makes sure this object is on even if it was among the children deactivated above.
		transform.gameObject.active = true;
	}
}
