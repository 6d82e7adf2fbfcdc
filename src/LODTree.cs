using UnityEngine;

//! Handles displaying one tree with LOD levels 0 and 1 and chnaging between them.
// The LOD levels are:
//  level 0: the high quality merged tree
//  level 1: the low quality merged tree
public class LODTree : MonoBehaviour
{
	//! The LOD level 0 mesh
	public GameObject lod0;
	//! The LOD level 1 mesh
	public GameObject[] lod1;
    /// <summary>
    /// Draw flags gate the renderers independently of which LOD is selected, so counts still change
    /// when drawing is off.
    /// </summary>
    private bool drawLOD1;
    private bool drawLOD0;
    
	//! Indicates whether the LOD level 0 mesh is shown
	private bool showingLod0 = false;
	//! Indicates whether the LOD level 1 mesh is shown
	private bool showingLod1 = false;
    
    private float switchDistance;
    private float switchDistanceSqr;
    
    /// <summary>
    /// alphaMinStep is accepted but not used here.
    /// </summary>
    public void Setup(bool drawLOD1, bool drawLOD0, float switchDistance, float alphaMinStep)
    {
        this.drawLOD1 = drawLOD1;
        this.drawLOD0 = drawLOD0;
        // Y is dropped so distance is measured in the x-z plane; the camera position passed in
        // keeps its y, which then adds to the distance.
        ownPosition = new Vector3(transform.position.x, 0, transform.position.z);
        this.switchDistance = switchDistance;
        // Squared once so UpdateLOD can compare without a square root.
        this.switchDistanceSqr = switchDistance * switchDistance;
    }
    
    public void ShowLod1(bool forceUpdate, ref int numberOfLOD0Trees, ref int numberOfLOD1Trees)
    {
        // If we have lod level 1, and the forest is close enough, show that instead
        // Don't FX the transition to prevent pops
        bool showingLod1New = true;
        // Only LOD0 counter changes here when coming from LOD0, since LOD0 is switched off as LOD1
        // turns on.
        if (showingLod1 != showingLod1New || forceUpdate)
        {
            UpdateRenderers(false, showingLod1New, ref numberOfLOD0Trees, ref numberOfLOD1Trees);
        }
    }

    public void Hide(bool forceUpdate, ref int numberOfLOD0Trees, ref int numberOfLOD1Trees)
    {
        // Neither shown
        if(showingLod0 || showingLod1 || forceUpdate)
        {
            UpdateRenderers(false, false, ref numberOfLOD0Trees, ref numberOfLOD1Trees);
        }
    }
    
    
	//! The world position of the object
	Vector3 ownPosition;
    
    public void UpdateLOD(Vector3 cameraPosition, bool alwaysShowGroups, bool forceUpdate, ref int numberOfLOD0Trees, ref int numberOfLOD1Trees)
    {
        float distSqr = (cameraPosition - ownPosition).sqrMagnitude;
        
        // Inside the switch distance the near mesh is shown, and the far mesh never at the same
        // time.
        bool showingLod0New = distSqr <= switchDistanceSqr;
        
        // With group meshes always drawn, far trees only show within 20 units past the switch
        // distance, e.g. 50 to 70 for a switch distance of 50; beyond that the group mesh covers
        // them.
        bool showingLod1New = !showingLod0New && (!alwaysShowGroups || Mathf.Sqrt(distSqr) <= Mathf.Sqrt(switchDistanceSqr) + 20);
        
        if(showingLod0 != showingLod0New || showingLod1 != showingLod1New || forceUpdate)
        {
            UpdateRenderers(showingLod0New, showingLod1New, ref numberOfLOD0Trees, ref numberOfLOD1Trees);
        }
    }
    
    /// <summary>
    /// Counters change only on a real state change, so forced updates with no change leave the
    /// totals correct.
    /// </summary>
    private void UpdateRenderers(bool showingLod0New, bool showingLod1New,
                                 ref int numberOfLOD0Trees, ref int numberOfLOD1Trees)
    {
        // If showing now, and not showing before, increment
        // if not showing now, and showing before, decrement
        // this will give us the correct current count of trees
        if(showingLod0New && !showingLod0)
        {
            numberOfLOD0Trees += 1;
        }
        if(!showingLod0New && showingLod0)
        {
            numberOfLOD0Trees -= 1;
        }
        if(showingLod1New && !showingLod1)
        {
            numberOfLOD1Trees += 1;
        }
        if(!showingLod1New && showingLod1)
        {
            numberOfLOD1Trees -= 1;
        }
        
        showingLod0 = showingLod0New;
        showingLod1 = showingLod1New;
    
        // Both renderer and active state are set; turning the object off would hide it on its own.
        lod0.renderer.enabled = showingLod0 && drawLOD0;
        lod0.SetActive(showingLod0 && drawLOD0);
        
        foreach(GameObject satellite in lod1) {
	        satellite.renderer.enabled = showingLod1 && drawLOD1;
	        satellite.SetActive(showingLod1 && drawLOD1);
        }
    }
}
