/*
 * Drives lightning while it rains. FixedUpdate decides once per rain spell whether lightning
 * happens, then fires bolts at random delays near the player. Some strikes set the tree nearest
 * the player on fire, and a coroutine shrinks that fire and destroys it. The shared fields fire
 * and burned allow only one fire at a time, and Update pauses the fire's audio while the game is
 * paused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThunderController : MonoBehaviour {
    public bool testMode = false;
    public GameObject firePrefab;

    // thunderbolt stats
    public Color color = Color.white;
    public float width = 6.0f;
    public float jump = 5;
    /// <summary>
    /// Also the height above the target at which each bolt spawns.
    /// </summary>
    public int maxDistance = 120;
    public bool sparks = true;
    public float spread = 0.1f;
    public float timeOut = 0.5f;
    public bool glow = true;
    public bool createLight = true;

    //thunderbolt prefab
    public Transform thunderbolt;

    //chance of a lighting to happen. %
    public int chanceOfLighting = 50;

    //chance of strike. %
    public int chanceOfStrike = 30;

    //thunderDelay in seconds.
    private float thunderDelay =  20f;
    public float thunderMinDelay = 10f;
    public float thunderMaxDelay = 35f;
	
	// don't burn these indexes
    public List<int> ingored;

    //BURN
    public float extinguishDelay = 45f;
    private AudioSource audioSource;
    private GameObject player;
    private GameObject fire;
    Vector3 burned = Vector3.zero;

    private CameraFade fader;
    private float currentTime;
    
    // Singleton instance
    public static ThunderController Main{ get; private set; }
        
    void Awake()
    {
        if( !Main )
            Main = this;
    }
	
    void Start()
	{
        player = GameObject.FindGameObjectWithTag("Player");
	}
	
    /// <summary>
    /// null means not yet rolled for this rain spell, true or false is the roll's result, kept
    /// until rain stops.
    /// </summary>
    private bool? canDoLightingSeries = null; // tri-state, using Nullable<bool>

    public void Update(){
        if( fire != null )
        {
            // Time.timeScale of 0 means paused; the flag makes the resume happen only for audio
            // this code paused.
            if( Time.timeScale == 0 && fire.audio.isPlaying )
            {
                fire.audio.Pause();
                audioPaused = true;
            }

            if( Time.timeScale > 0 && audioPaused )
            {
                audioPaused = false;
                fire.audio.Play();
            }
        }

    }
	
    private bool audioPaused = false;

    void FixedUpdate () {        
        if( testMode ){
            // In test mode a bolt can fire every second and rain is not required.
            thunderDelay = 1;
        }
		
		// player is null is it gets destroyed (multiplayer logout)
		if(!player)
		{
			player = GameObject.FindGameObjectWithTag("Player");
			// Skips a tick while the player is being found again, since bolts and strikes are
			// placed relative to it.
			return;
		}

        if(!WeatherManager.IsRaining && !testMode){
            burned = Vector3.zero;
            canDoLightingSeries = null;
            // Back-dating the timer by half the delay makes the first bolt of a new rain spell
            // arrive after half a delay; with 20 s that is 10 s.
            currentTime = Time.time - thunderDelay/2;

            return;
        }		
        //check for chance of thunderbolt
        if(canDoLightingSeries != null)
        {
            if(canDoLightingSeries == false )
            {
                return;
            }
        }else
        {
            // Random.Range with ints excludes the upper bound, so this rolls 0 to 100; with 50 the
            // chance is 50 in 101.
            canDoLightingSeries = ((UnityEngine.Random.Range(0,100+1) < chanceOfLighting)  ? true : false);
        }

        if( canDoLightingSeries != null && canDoLightingSeries == true )
        {
            //tick in delay
            if (currentTime + thunderDelay < Time.time ){
                currentTime = Time.time;

                thunderDelay = UnityEngine.Random.Range(thunderMinDelay, thunderMaxDelay);
				
                //get random position
                Vector3 pos = Vector3.zero;

                //if fire is out
                if( fire == null && UnityEngine.Random.Range(0,100+1) < chanceOfStrike && TerrainUtility.ActiveTerrain.terrainData != null )
                {
                    pos = GetClosestTree();
                    Burn(GetFirePos(pos));
                }
                else
                {
                    pos = GetRandomPos();
                }

                // The bolt is spawned straight above the chosen point.
                SetThunderbolt( pos+Vector3.up * maxDistance);
            }
        }
    }
	
    private void SetThunderbolt(Vector3 pos){
        if(thunderbolt){
            Transform bolt = (Transform)Instantiate(thunderbolt, pos, transform.rotation);
            Thunderbolt thbolt = (Thunderbolt)bolt.GetComponent<Thunderbolt>();
            thbolt.SetStats(color, width, jump, maxDistance, sparks, spread, timeOut, glow, createLight, player.transform );
        }
    }

    private Vector3 GetFirePos(Vector3 pos)
    {
        // Raises the fire 5 units above the tree base.
        return pos+Vector3.up*5;
    }

    private void Burn(Vector3 treePos)
    {
        // Vector3.zero is the "nothing burning" marker, reset by Extinguish and ExtinguishAll.
        if(burned == Vector3.zero) //make sure we aren't overburning the tree
        {
            burned = treePos;
            fire = (GameObject)Instantiate(firePrefab);
            fire.transform.position = treePos;

            StartCoroutine(Extinguish(fire, extinguishDelay, Time.time));
        }
    }

    IEnumerator Extinguish(GameObject fire, float delay, float startTime){
        Vector3 orignScale = fire.transform.localScale;

        while( startTime + delay > Time.time ){
            // Scale shrinks linearly with elapsed fraction; 22.5 s into a 45 s delay gives half
            // size.
            fire.transform.localScale = Vector3.Lerp(orignScale, Vector3.zero, GetTimer(delay, Time.time - startTime));
            yield return 0;
        }

        burned = Vector3.zero;
        Destroy(fire);
    }

    public void ExtinguishAll()
    {
        burned = Vector3.zero;
        // Stops the shrinking coroutine so it cannot later clear burned or destroy a new fire.
        StopAllCoroutines();
        Destroy(fire);
    }

    private float GetTimer(float start, float current)
    {
        // Returns the elapsed fraction current/start.
        return current/start;
    }

    private Vector3 TerrainToWorld(Vector3 tpos)
    {
        // Tree positions are 0 to 1 fractions of the terrain size; 0.5 on a 1000 unit terrain
        // gives 500, plus the terrain's offset.
        return TerrainUtility.ActiveTerrain.transform.position + new Vector3(tpos.x * TerrainUtility.ActiveTerrain.terrainData.size.x, tpos.y * TerrainUtility.ActiveTerrain.terrainData.size.y, tpos.z * TerrainUtility.ActiveTerrain.terrainData.size.z);
    }

    private Vector3 GetClosestTree()
    {
        //the tree
        TreeInstance tpos = new TreeInstance();
        float closestDistance = float.MaxValue;

        foreach( TreeInstance tree in TerrainUtility.ActiveTerrain.terrainData.treeInstances)
        {
            float dist =  (TerrainToWorld(tree.position) - player.transform.position).magnitude;
            if(closestDistance > dist)
            {
                // Trees whose prototype index is in the ignored list are never chosen; if all are
                // ignored, the default instance's position (terrain origin) is used.
                if( !ingored.Contains(tree.prototypeIndex) )
                {
                    tpos = tree;
                    closestDistance = dist;
                }
            }
        }
        return TerrainToWorld(tpos.position);
    }

    private Vector3 GetRandomPos()
    {
        Vector3 pos = player.transform.position;

        // Repeats until the point is more than 10 units away; forward steps are 10 to 99 units and
        // sideways -100 to 99.
        while((pos - player.transform.position).magnitude <= 10.0f ){
            pos += player.transform.TransformDirection(Vector3.forward) * UnityEngine.Random.Range(10,100);
            pos += player.transform.TransformDirection(Vector3.left) * UnityEngine.Random.Range(-100, 100);
        }

        return pos;
    }

    private void Flash()
    {
        fader = ((GameObject)Camera.main.gameObject).AddComponent<CameraFade>();
        fader.FlashWhite();
    }
}
