/*
 * Awards experience points and shows a rising "+N" label at a world position for each award.
 * DisplayPoints adds the points to the local player's experience at once, queues a PointsDisplay
 * and registers DrawGui with InGameGuiHub. Update then lifts every queued label each frame and
 * drops those older than displayLifetime, unregistering DrawGui when none remain. DrawGui projects
 * each label's world origin to GUI coordinates every frame. The static accessors and DisplayPoints
 * read the instance stored in Awake, so Awake must run before any of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ep2XPBase : MonoBehaviour 
{
    static Ep2XPBase main;

    public class PointsDisplay
    {
        public UnityEngine.Vector3 pointsOrigin;
        public Rect displayRect;
        public int pointsValue;
        public float originTime;

        public PointsDisplay(Vector3 origin, int pts, float time)
        {
            this.pointsOrigin = origin;
            this.pointsValue = pts;
            this.originTime = time;
        }
    }

	public int markTerritoryPeePoints = 5;
	public int markTerritoryHowlPoints = 3;
    public int trainPupPoints = 2;
    public int feedPupPoints = 5;
	
	public float displayLifetime = 5;
	public float riseSpeed = 1;

    public static int MarkTerritoryPeePoints
    {
        get { return Ep2XPBase.main.markTerritoryPeePoints; }
    }

    public static int MarkTerritoryHowlPoints
    {
        get { return Ep2XPBase.main.markTerritoryHowlPoints; }
    }

    public static int TrainPupPoints
    {
        get { return Ep2XPBase.main.trainPupPoints; }
    }

    public static int FeedPupPoints
    {
        get { return Ep2XPBase.main.feedPupPoints; }
    }

	void Awake () 
	{
		main = this;
	}
	
    public List<PointsDisplay> removeList = new List<PointsDisplay>();

    public List<PointsDisplay> displayList = new List<PointsDisplay>();

    void Update()
    {
        if( displayList.Count > 0 )
        {
            // Expired entries are collected into removeList rather than removed here, because
            // removing from displayList while enumerating it with foreach throws.
            foreach( PointsDisplay pd in displayList )
            {
                // An entry created at time 10 with displayLifetime 5 is removed on the first frame
                // after time 15.
                if( Time.time - pd.originTime > displayLifetime )
                {
                    removeList.Add( pd );
                }
                
                // With riseSpeed 1, a label rises about one world unit per second, so about 5
                // units over a 5-second lifetime.
                pd.pointsOrigin = new Vector3(  pd.pointsOrigin.x, pd.pointsOrigin.y += riseSpeed * Time.deltaTime, pd.pointsOrigin.z  );
            }
        }

		if( removeList.Count > 0 )
		{
	        foreach( PointsDisplay pd in removeList )
	        {
	            displayList.Remove( pd );

	            // Once the last entry is removed, DrawGui stops being drawn until DisplayPoints
	            // enables it again.
	            if( displayList.Count == 0 )
	            {
	                InGameGuiHub.SetGuiEnabled( DrawGui, false );
	            }
	        }
	        removeList.Clear();
		}
    }

    public static void DisplayPoints( Vector3 pointsOrigin, int xpPoints )
    {
        PupManager.LocalPlayer.GetPhysiology().Experience += xpPoints;

        PointsDisplay pd = new PointsDisplay( pointsOrigin, xpPoints, Time.time );
        main.displayList.Add( pd );
        
        InGameGuiHub.SetGuiEnabled( main.DrawGui, true );
    }

    public void DrawGui()
    {
        // Entries still age and rise in Update while drawing is skipped here.
        if( WindowManager.otherIsOpen || WindowManager.isLocked )
        {
            return;
        }

        if( displayList.Count > 0 )
        {
            if( GUIScaleManager.GetSkin() != null )
            {
                GUI.matrix = GUIScaleManager.GetMatrix( true, false, 1f );
            }
            
            GUI.skin = GUIScaleManager.GetSkin();
            
            foreach( PointsDisplay pd in displayList )
            {
                Vector2 coordinates = GUIScaleManager.ScreenToGUIPoint( Camera.main.WorldToScreenPoint( pd.pointsOrigin ) );
                
                pd.displayRect.x = coordinates.x;
                pd.displayRect.y = coordinates.y;
                // Each label uses a fixed 500 by 40 box whose top-left corner sits at the
                // projected point.
                pd.displayRect.width = 500;
                pd.displayRect.height = 40;
                
                GUI.Box( pd.displayRect, "+" + pd.pointsValue, "xp_box" );
            }
        }
    }
}
