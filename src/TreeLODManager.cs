/*
 * Drives level of detail for every TreeGroup in the scene. Reset finds the groups once, configures
 * them from the inspector values, and does one forced full update from the main camera. After
 * that, Update refreshes only a fixed number of groups per frame in round-robin order. The groups
 * fill in the shared list and the two tree counters passed to UpdateLOD, which the getters expose.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreeLODManager : MonoBehaviour
{
	public bool drawGroups;
	public bool drawLOD1;
	public bool drawLOD0;
	public int groupsUpdatedPerFrame;
	public bool alwaysShowGroups;
	public float groupToTreeSwitchDistance;
	public float squareToMeshSwitchDistance;
	public float treeGroupWidth;
	public float treeGroupLength;
	public float alphaMinStep;
	public Camera nearCamera;
	public Camera farCamera;

	TreeGroup[] treeGroups;

	int lastUpdatedTreeGroupIndex = 0;
	Vector3 cameraPosition;
	List<GameObject> treeGroupsShowingIndividualTrees;
	int numberOfLOD0Trees = 0;
	int numberOfLOD1Trees = 0;

	public void Start()
	{
		Reset();
	}

	public void Reset()
	{
		//Get all of the tree groups.
		if(treeGroups == null)
		{
			// The group array is cached, so later calls to Reset reconfigure the same groups.
			treeGroups = (TreeGroup[])UnityEngine.Object.FindObjectsOfType(typeof(TreeGroup));	
		}
		
		//Call Setup on each tree group.
		foreach(TreeGroup treeGroup in treeGroups)
		{
			treeGroup.Setup(drawGroups, drawLOD1, drawLOD0, treeGroupWidth, treeGroupLength, groupToTreeSwitchDistance, squareToMeshSwitchDistance, alphaMinStep);
		}

		treeGroupsShowingIndividualTrees = new List<GameObject>();

		//Do an initial full update, with all trees being updated.
		if(Camera.main != null)
		{
			Vector3 cameraPosition = Camera.main.transform.position;
			
			foreach(TreeGroup treeGroup in treeGroups)
			{
				treeGroup.UpdateLOD(cameraPosition, alwaysShowGroups, true, treeGroupsShowingIndividualTrees, ref numberOfLOD0Trees, ref numberOfLOD1Trees);
			}	
		}

		// Setting the index to -1 makes the first Update start at index 0.
		lastUpdatedTreeGroupIndex = -1;

	}

	public void Update()
	{
		if(Camera.main != null)
		{
			this.cameraPosition = Camera.main.transform.position;	
		}
		
		// the Y of the camera don't matter, so temporarily set it to 0
		cameraPosition = new Vector3(cameraPosition.x, 0f, cameraPosition.z);
		
		// Advances through the groups in a ring. For example, with 10 groups and 3 per frame, the
		// first frame updates 0, 1 and 2, and the fourth frame updates 9, 0 and 1.
		for(int i=0; i<groupsUpdatedPerFrame; i++)
		{
			lastUpdatedTreeGroupIndex = (lastUpdatedTreeGroupIndex+1)%treeGroups.Length;
			treeGroups[lastUpdatedTreeGroupIndex].UpdateLOD(cameraPosition, alwaysShowGroups, false, treeGroupsShowingIndividualTrees, ref numberOfLOD0Trees, ref numberOfLOD1Trees);
		}
		
		
		if(nearCamera.enabled)
		{
			// The near camera ends 2.5 units past the point where the far camera starts. For
			// example, with a switch distance of 100, the near camera ends at 105 and the far
			// camera starts at 102.5.
			nearCamera.farClipPlane = groupToTreeSwitchDistance+5;
			farCamera.nearClipPlane = groupToTreeSwitchDistance+2.5f;		
		}
	}

	public List<GameObject> GetTreeGroupsShowingIndividualTrees()
	{
		return (treeGroupsShowingIndividualTrees);
	}

	public int GetNumberOfLOD0Trees()
	{
		return (numberOfLOD0Trees);
	}

	public int GetNumberOfLOD1Trees()
	{
		return (numberOfLOD1Trees);
	}
}
