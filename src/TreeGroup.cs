using UnityEngine;
using System.Collections.Generic;

//! Each group of trees. It is a rectangular area covering a part of a terrain
// One of these is created and added to the scene for each group. It's a "parent" node for LODTree,
// and has the same LOD0 and LOD1 meshes. If the distance is small, the actual LODTree are activated.
// Otherwise, only the TreeGroup node is activated. The split into many groups is necessary to allow
// occlusion culling; each group is then either visible or not.
public class TreeGroup : MonoBehaviour
{
    private LODTree[] trees;
    private bool drawGroups;
    
	//! Area, within which the individual trees are drawn (x-values)
	float minX;
	//! Area, within which the individual trees are drawn (x-values)
	float maxX;
	//! Area, within which the individual trees are drawn (z-values)
	float minZ;
	//! Area, within which the individual trees are drawn (z-values)
	float maxZ;
    
    private float groupToTreeSwitchDistance;
    private float groupToTreeSwitchDistanceSqr;
    
    private bool isCloseToCamera = false;
    

    /// <summary>
    /// The rectangle is centred on this object's position, e.g. position x 375 and width 250 gives
    /// 250 to 500.
    /// </summary>
    public void Setup(bool drawGroups, bool drawLOD1, bool drawLOD0, float treeGroupWidth, float treeGroupLength,
                      float groupToTreeSwitchDistance, float lod1ToLod2SwitchDistance, float alphaMinStep)
    {
        this.drawGroups = drawGroups;
        // Only trees already under this object at Setup time are managed.
        trees = GetComponentsInChildren<LODTree>();
        minX = transform.position.x - treeGroupWidth/2f;
        maxX = transform.position.x + treeGroupWidth/2f;
        minZ = transform.position.z - treeGroupLength/2f;
        maxZ = transform.position.z + treeGroupLength/2f;
        this.groupToTreeSwitchDistance = groupToTreeSwitchDistance;
        this.groupToTreeSwitchDistanceSqr = groupToTreeSwitchDistance * groupToTreeSwitchDistance;

        foreach(LODTree tree in trees)
        {
            tree.Setup(drawLOD1, drawLOD0, lod1ToLod2SwitchDistance, alphaMinStep);
        }
    }
    
    public void UpdateLOD(Vector3 cameraPosition, bool alwaysShowGroups, bool forceUpdateAll,
                          List<GameObject> treeGroupsShowingIndividualTrees,
                          ref int numberOfLOD0Trees, ref int numberOfLOD1Trees)
    {
        // We assume the group mesh is synchronously with the other meshes, s.t.
        // it is not needed to move the groups up and down to cover the individual trees.
        // This makes it possible that we can calculate the distance only in the x-z-plane.
        float distSqr = 0;
        if(cameraPosition.x < minX) {
            distSqr = Mathf.Max(distSqr, minX - cameraPosition.x);
        }
        else if(cameraPosition.x > maxX) {
            distSqr = Mathf.Max(distSqr, cameraPosition.x - maxX);
        }
        if(cameraPosition.z < minZ) {
            distSqr = Mathf.Max(distSqr, minZ - cameraPosition.z);
        }
        else if(cameraPosition.z > maxZ) {
            distSqr = Mathf.Max(distSqr, cameraPosition.z - maxZ);
        }
        
        // Close to camera => show the trees themselves.
        // Not close to camera: show nothing or the group mesh (i.e. a mesh with all trees).
        bool isCloseToCamera = distSqr <= groupToTreeSwitchDistance;

        if(isCloseToCamera)
        {
            // Group state changes only on entering or leaving the near zone, unless every update
            // is forced.
            if(!this.isCloseToCamera || forceUpdateAll)
            {
                this.isCloseToCamera = true;

				bool makeMeVisible = drawGroups && alwaysShowGroups;

				this.renderer.enabled = makeMeVisible;
				
                // Show LOD1, but don't FX in order to prevent popping
                foreach(LODTree tree in trees)
                {
                    // Trees first go to LOD1, then UpdateLOD below picks their final level in the
                    // same call.
                    tree.ShowLod1(forceUpdateAll, ref numberOfLOD0Trees, ref numberOfLOD1Trees);
                }
            }
        }
        else
        {
            if(this.isCloseToCamera || forceUpdateAll)
            {
                this.isCloseToCamera = false;
                
                this.renderer.enabled = drawGroups;
                
                foreach(LODTree tree in trees)
                {
                    tree.Hide(forceUpdateAll, ref numberOfLOD0Trees, ref numberOfLOD1Trees);
                }
            }
        }

        // Trees are updated every call while near, not only on transitions.
        if(isCloseToCamera) {
            // This group is close to the camera. Update all the trees individually.
            if(!treeGroupsShowingIndividualTrees.Contains(gameObject)) {
                // Not yet in the list => add it
                treeGroupsShowingIndividualTrees.Add(gameObject);
            }
            foreach(LODTree tree in trees)
            {
                // Gives trees the same condition that decides whether the group mesh stays visible
                // up close.
                tree.UpdateLOD(cameraPosition, drawGroups && alwaysShowGroups, forceUpdateAll,
                               ref numberOfLOD0Trees, ref numberOfLOD1Trees);
            }
        }
        else {
            if(treeGroupsShowingIndividualTrees.Contains(gameObject)) {
                // It has only disappered => remove it
                treeGroupsShowingIndividualTrees.Remove(gameObject);
            }
        }
        
    }
}
