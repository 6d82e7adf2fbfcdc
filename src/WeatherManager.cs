/*
 * Schedules random rain for a level and keeps clients in step over Photon. WeatherSettings, passed
 * through ApplySettings before Start, hold the timing and water rules. On the controlling client,
 * Start schedules CheckWeather, which either starts rain for a random duration or ends rain.
 * StartRain schedules EndRain, and EndRain schedules the next check. The master client relays both
 * as RPCs through the PhotonView that CreateInstance stored, and it repeats StartRain for players
 * who join during rain. Update raises or lowers the listed water objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class WeatherSettings
{
    public GameObject[] waterAffectedByRainfall;

    /// <summary>
    /// In each Vector2, x is the minimum and y is the maximum; the timing values are in minutes and
    /// are converted to seconds where they are used.
    /// </summary>
    public Vector2 rainCheckIntervalInMinsMinMax = new Vector2(3, 7);
    public float chanceOfRain0to1 = 0.7f;
    public Vector2 rainDurationInMinsMinMax = new Vector2(4, 20);

    /// <summary>
    /// x is the sinking speed while dry and y is the rising speed while raining, in units per
    /// second.
    /// </summary>
    public Vector2 affectedWaterDrainFillRate = new Vector2(1, 1);
    /// <summary>
    /// Lowest (x) and highest (y) water height relative to each object's first recorded height.
    /// </summary>
    public Vector2 affWaterMinMaxDeltaLevelInMeters = new Vector2(-0.6f, 0.2f);
}

public class WeatherManager : Photon.MonoBehaviour
{
    public delegate void StartPrecipCallback(bool startPrecip, float intensity);
    /// <summary>
    /// StartRain, and EndRain during rain, invoke this without a null check, so a handler must be
    /// assigned first.
    /// </summary>
    public static StartPrecipCallback startPrecipitation;

    /// <summary>
    /// Static, so ApplySettings on any instance changes what every instance reads.
    /// </summary>
    private static WeatherSettings weatherSettings = null;

    public static Transform Splash { get; set; }
	private static Flock creaturesAttractedToWater;
    private static bool isRaining = false;
    /// <summary>
    /// Reading this property overwrites the isRaining field from the splash renderer's enabled
    /// state, or with false when there is no Splash; code that reads the field sees whichever value
    /// was written last.
    /// </summary>
    public static bool IsRaining
    {
        get
        {
            if (!Splash)
            {
                isRaining = false;
            }
            else
            {
                isRaining = Splash.GetComponent<ParticleRenderer>().enabled;
            }
            return isRaining;
        }
    }

    public static bool SnowIsSoft
    {
        get
        {
            if (Application.loadedLevel == 2 && PlayerRest.TODIndex == 1)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Set by CreateInstance; the RPC relays below need it.
    /// </summary>
    private static PhotonView nv;
    private Dictionary<GameObject, float> originalWaterPositions = new Dictionary<GameObject, float>();

    private bool CanControlWeather
    {
        get 
        {
            // True for the master client and for any client that is not a non-master in a room,
            // for example when it is not in a room at all.
            return PhotonNetwork.isMasterClient || !PhotonNetwork.isNonMasterClientInRoom;
        }
    }

    /// <summary>
    /// Requires an object named NetworkController that has a PhotonView; the manager is added to
    /// that object and the view is stored for RPCs.
    /// </summary>
    public static WeatherManager CreateInstance()
    {
        var netController = GameObject.Find("NetworkController");
        nv = netController.GetComponent<PhotonView>();
        var wc = netController.AddComponent<WeatherManager>();
        return wc;
    }
      
    
    // The manager lives on the kept network controller, so a level's rain schedule ends when another level loads; the
    // next level's manager starts its own.
    void OnLevelWasLoaded(int level)
    {
        CancelInvoke();
    }

	// Use this for initialization
	void Start() 
    {
        
        // ApplySettings must run before Start; otherwise Start schedules nothing.
        if (weatherSettings == null)
        {
            Debug.LogWarning("No weather settings configured");
            return;
        }
       

        if (CanControlWeather)
        {
            // The defaults of 3 and 7 minutes give a first check 180 to 420 seconds after Start.
            float time = UnityEngine.Random.Range(weatherSettings.rainCheckIntervalInMinsMinMax[0], weatherSettings.rainCheckIntervalInMinsMinMax[1]);
            Invoke("CheckWeather", time * 60);
        }
	}

    private static void AttractCreaturesToWater()
    {
        // Acts only when water objects are configured and a flock is registered; it then calls
        // regroupElk, which must have a handler.
        if (weatherSettings.waterAffectedByRainfall != null && weatherSettings.waterAffectedByRainfall.Length > 0 && creaturesAttractedToWater != null)
        {
            GameObject water = weatherSettings.waterAffectedByRainfall[UnityEngine.Random.Range(0, weatherSettings.waterAffectedByRainfall.Length)];
            regroupElk();
        }
    }

	public static void RegisterElkFlock(Flock flock)
    {
		// The flock is kept only when water objects are configured; registering while isRaining is
		// set regroups at once.
		if (weatherSettings.waterAffectedByRainfall != null && weatherSettings.waterAffectedByRainfall.Length > 0)
		{
			creaturesAttractedToWater = flock;
		}
        if (isRaining)
        {
            AttractCreaturesToWater();
        }
	}
	
	private void CheckWeather()
    {
		// debugMode is set by the editor key in Update, so this branch runs on a later call and
		// simply toggles rain: either 60 seconds of rain or an end of rain.
		if (debugMode)
		{
			if (isRaining)
			{
				Invoke("CheckWeather", 60);
				// EndRain cancels pending CheckWeather calls, including the one just scheduled,
				// and schedules its own on a controlling client.
				EndRain();
			}
			else
			{
				StartRain(UnityEngine.Random.Range(0.3f, 0.6f), 60);
			}
			debugMode = false;
			return;
		}

        // chanceOfRain goes from 0 to 1 (e.g. 0.7 is 70% chance to have rain)
        if (UnityEngine.Random.Range(0f, 1f) < weatherSettings.chanceOfRain0to1)
        {
            // The defaults of 4 to 20 minutes give 240 to 1200 seconds, after which the EndRain
            // that StartRain scheduled fires.
            float rainDuration = UnityEngine.Random.Range(weatherSettings.rainDurationInMinsMinMax[0], weatherSettings.rainDurationInMinsMinMax[1]) * 60;
            // Intensity (speed of the tide)
			StartRain(UnityEngine.Random.Range(0.3f, 0.6f), rainDuration);
        }
        else
        {
            float time = UnityEngine.Random.Range(weatherSettings.rainCheckIntervalInMinsMinMax[0], weatherSettings.rainCheckIntervalInMinsMinMax[1]);
            Invoke("CheckWeather", time * 60);
            EndRain();
        }
    }
    public delegate void ElkRegroupCallback();
    public static ElkRegroupCallback regroupElk;
	private bool debugMode = false;

	public static bool MoreElkCarcasses
	{
		get 
        {
            // Uses the isRaining field and the time StartRain recorded: true in level index 2 once
            // rain has lasted over 300 seconds.
            if (Application.loadedLevel == 2 && isRaining && (Time.time - precipStartTime > 300))
		    {
			    return true;
		    }
		    return false;
		}
	}

    private static float precipStartTime;
    /// <summary>
    /// Kept so that players who join during rain receive the current intensity.
    /// </summary>
    private static float currentIntensity;

    [RPC]
    public void StartRain(float intensity, float rainDuration)
    {
        // Level index 4 has no weather; both rain RPCs return there before touching any state.
        if (Application.loadedLevel == 4)
        {
            return;
        }
        currentIntensity = intensity;
        // No checks run during rain; EndRain schedules the next one.
        CancelInvoke("CheckWeather");
        startPrecipitation(true, intensity);
        if (Application.loadedLevel == 1)
        {
            AttractCreaturesToWater();
        }
        
        precipStartTime = Time.time;
        isRaining = true;

        // Only the host can control most rain source
        if (CanControlWeather)
        {
            // Clients that do not control the weather schedule no end and wait for the master's
            // EndRain RPC.
            Invoke("EndRain", rainDuration);
            if (PhotonNetwork.isMasterClient)
            {
                // Receivers are non-master clients in a room, so CanControlWeather is false for
                // them and they do not relay again.
                nv.RPC("StartRain", PhotonTargets.Others, new object[] { intensity, rainDuration });
            }
        }
    }
    [RPC]
    public void EndRain()
    {
        if (Application.loadedLevel == 4)
        {
            return;
        }
        CancelInvoke("CheckWeather");
        // The callback fires only on a change from raining to dry, so repeated EndRain calls do
        // not notify again.
        if (isRaining)
        {
            startPrecipitation(false, 0);
            isRaining = false;
        }

        // Only the host can control most weather, so the host picks the time that determines when each client's weather starts/stops
        if (CanControlWeather)
        {
            float time = UnityEngine.Random.Range(weatherSettings.rainCheckIntervalInMinsMinMax[0], weatherSettings.rainCheckIntervalInMinsMinMax[1]);
            Invoke("CheckWeather", time * 60);

            if (PhotonNetwork.isMasterClient)
            {
                nv.RPC("EndRain", PhotonTargets.Others, new object[0]);
            }
        }
    }

    public static void UpdatePlayerState(PhotonPlayer pl)
    {
        if (isRaining && PhotonNetwork.isMasterClient)
        {
            // Sent to all other clients, not only pl; a duration of 0 has no effect because
            // receivers do not schedule an end.
            nv.RPC("StartRain", PhotonTargets.Others, new object[] { currentIntensity, 0f });
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer pl)
    {
        UpdatePlayerState(pl);
    }

    // Pass in weather settings parsed from a config file.
    public void ApplySettings(WeatherSettings weatherSettings)
    {
        WeatherManager.weatherSettings = weatherSettings;
    }

    // Update is called once per frame
    private void Update()
    {
		// Debug support
		if (Application.isEditor && Input.GetKeyDown("\\") && !PhotonNetwork.isNonMasterClientInRoom)
        {
            // CheckWeather runs before debugMode is set, so this key press does a normal check and
            // the flag applies to the next call.
            CheckWeather();
			debugMode = true;
        }

        // Affect water level
        if (weatherSettings != null && weatherSettings.waterAffectedByRainfall != null)
        {
            foreach (GameObject water in weatherSettings.waterAffectedByRainfall)
            {
                // Each water object's height is recorded the first time it is seen, and it then
                // moves relative to that height.
                if (water && !originalWaterPositions.ContainsKey(water))
                {
                    originalWaterPositions[water] = water.transform.position.y;
                }
                if (water && originalWaterPositions.ContainsKey(water))
                {
                    float yMeters = water.transform.position.y;
                    // Uses the isRaining field, not the IsRaining property.
                    if (isRaining)
                    {
                        // With the defaults, water rises at 1 unit per second until it passes 0.2
                        // above its first height, and while dry it sinks at 1 unit per second
                        // until it is below 0.6 under that height. The last frame's step can
                        // overshoot the limit slightly.
                        if (yMeters < (originalWaterPositions[water] + weatherSettings.affWaterMinMaxDeltaLevelInMeters[1]))
                        {
                            water.transform.position = new Vector3(water.transform.position.x, yMeters + weatherSettings.affectedWaterDrainFillRate[1] * Time.deltaTime, water.transform.position.z);
                        }
                    }
                    else
                    {
                        if (yMeters > originalWaterPositions[water] + weatherSettings.affWaterMinMaxDeltaLevelInMeters[0])
                        {
                            water.transform.position = new Vector3(water.transform.position.x, yMeters - weatherSettings.affectedWaterDrainFillRate[0] * Time.deltaTime, water.transform.position.z);
                        }
                    }
                }
            }
        }
    }
}
