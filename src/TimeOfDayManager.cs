/*
 * Drives a scene's sun, fog, ambient light, sky, lightmaps, ambient audio, weather effects and
 * color correction from one of four times of day, with or without precipitation. SetTimeOfDay is
 * the hub: it stores the new time in the static currentDayTime, applies sun, skybox and weather,
 * fades ambient audio in play mode, and starts a coroutine that swaps lightmaps. Per-time settings
 * come from the TimesOfDay entry picked by GetTimeOfDayFromDayTime. Assets load from Resources
 * folders whose names GetPath builds from location, time, weather and asset type. Fades go through
 * WeatherFader.Main when it exists; otherwise most values are set at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class TimeOfDayManager : MonoBehaviour {

    /// <summary>
    /// Defaults for a new component; both bake-flag arrays get as many entries as there are DayTime
    /// values.
    /// </summary>
    public TimeOfDayManager() {
        basePath = "Atmospheres/";
        basePathSkyboxes = "Atmospheres/";
        skyboxCompression = true;
        ambientAudioFadeDuration = 1.0f;
        timesOfDayToBake = new bool[4];
        timesOfDayWeatherToBake = new bool[4];
    }
    public TimesOfDay dayTimes;
    /// <summary>
    /// Static, so every instance shares it and it outlives scene loads; SetWeather and
    /// SetColorCorrection read it instead of taking a time parameter.
    /// </summary>
    public static DayTime currentDayTime;
    public string basePath;
    public string basePathSkyboxes;
    public Location levelLocation;
    public Light sunLite;
    public Transform sun;
    public bool skyboxCompression;
    public float ambientAudioFadeDuration;
    // bake flags
    public bool[] timesOfDayToBake;
    public bool[] timesOfDayWeatherToBake;
    
    public bool precipitation;
    /// <summary>
    /// Set together with timeToLoad by SetTimeOnNextLoad, and cleared by Start once the queued time
    /// has been applied.
    /// </summary>
    public static bool setTimeOnLoad;
    public static DayTime timeToLoad;

    /// <summary>
    /// Set by SetTimeOfDay so that Start skips its afternoon default when a time was already
    /// applied before Start ran.
    /// </summary>
    bool hasChangedTimeOfDay;

    private Vector3 sunEuler;

    /// <summary>
    /// Cached WeatherHelper; SetWeather looks it up again whenever it is null or its object is
    /// inactive.
    /// </summary>
    private WeatherHelper precip;

    /// <summary>
    /// Names are used verbatim in Resources paths, and indices 0 to 3 in the ByIndex methods follow
    /// this declaration order.
    /// </summary>
    public enum DayTime
    {
        dawn,
        afternoon,
        dusk,
        midnight
    }
    /// <summary>
    /// Names are used verbatim as the location folder in asset paths, so renaming a value changes
    /// which folder loads.
    /// </summary>
    public enum Location
    {
        AmethystMtn,
        SloughCreek,
        SloughCreekSnow,
        LostRiver
    };
    /// <summary>
    /// The leading underscore is part of the path: GetPath appends these names right after the time
    /// or weather suffix, giving folders such as dusk_weather_lightmaps.
    /// </summary>
    public enum AssetType
    {
        _skybox,
        _lightmaps,
        _terrain
    }
    /// <summary>
    /// Makes sure a WeatherFader component sits on this object before Start runs.
    /// </summary>
    public void Awake()
    {
        if(!gameObject.GetComponent<WeatherFader>())
            gameObject.AddComponent<WeatherFader>();
    }
    
    /// <summary>
    /// Registered in Start as WeatherManager's precipitation callback; it reapplies the current
    /// time with fades, then calls SetWeather again so the given intensity replaces the 1.0 that
    /// SetTimeOfDay sends.
    /// </summary>
    public void SetWeatherCallback(bool p, float intensity)
    {
        SetTimeOfDay(currentDayTime, p, true);
        SetWeather(p, intensity);
    }
    public void Start() {
        WeatherManager.startPrecipitation = SetWeatherCallback;
        // A queued time wins and is applied once, without precipitation; otherwise afternoon is
        // the default unless SetTimeOfDay already ran.
        if(setTimeOnLoad) {
            SetTimeOfDay(timeToLoad, false);
            setTimeOnLoad = false;
        } else if(!hasChangedTimeOfDay) {
            SetTimeOfDay(DayTime.afternoon, false);
        }
    }
    
    public DayTime GetTimeOfDay() {
        return currentDayTime;
    }
    public static void SetTimeOnNextLoad(DayTime tm) {
        setTimeOnLoad = true;
        timeToLoad = tm;
    }
    public void SetTimeOfDayToCurrent() {
        SetTimeOfDay(currentDayTime, precipitation);
    }
    public void SetTimeOfDay(DayTime theDayTime, bool thePrecip, bool fade = false) {
        if(WeatherFader.Main != null)
            WeatherFader.Main.Reset();
        
        hasChangedTimeOfDay = true;
        // Order matters: the old time is kept so its ambient audio can fade out, and
        // currentDayTime is updated before SetWeather, which reads it.
        DayTime oldTime = currentDayTime;
        currentDayTime = theDayTime;
        SetSun(theDayTime, thePrecip, fade);
        SetSkybox(theDayTime, thePrecip, fade);
        SetWater(theDayTime, thePrecip);
        SetWeather(thePrecip, 1.0f);
        if(Application.isPlaying) {
            SetAmbientAudio(oldTime, theDayTime);
        }
        // Lightmaps swap inside a coroutine that yields before loading, so they change after this
        // call returns.
        StartCoroutine(SetLightMaps(theDayTime, thePrecip));
        
        Resources.UnloadUnusedAssets();
        if(LandscapeQualityManager.Main != null && LandscapeQualityManager.Main.GetBirdController() != null)
        {
            // Birds stay active at every time except midnight; this is skipped when no quality
            // manager or bird controller exists.
            LandscapeQualityManager.Main.GetBirdController().gameObject.SetActive(theDayTime != DayTime.midnight);
        }
    }
    public void SetCurrentDayTime(DayTime theDayTime) {
        currentDayTime = theDayTime;
    }
    /// <summary>
    /// Indices 0 to 3 select dawn, afternoon, dusk and midnight; any other index does nothing.
    /// </summary>
    public void SetTimeOfDayByIndex(int dayIndex, bool thePrecip) {
        switch(dayIndex) {
        default:
            break;
        case (0):
            SetTimeOfDay(DayTime.dawn, thePrecip);
            break;
        case (1):
            SetTimeOfDay(DayTime.afternoon, thePrecip);
            break;
        case (2):
            SetTimeOfDay(DayTime.dusk, thePrecip);
            break;
        case (3):
            SetTimeOfDay(DayTime.midnight, thePrecip);
            break;
        }
    }
    
    public void AdvanceTimeOfDay(int to) {
        SetTimeOfDayByIndex(to, false);
    }
    /// <summary>
    /// The getter returns the cached value, not the transform's angles, so rotations made elsewhere
    /// are not seen here; the setter updates both.
    /// </summary>
    public Vector3 SunEuler {
        get { return sunEuler; }        
        set
        {
            sunEuler = value;
            sun.transform.eulerAngles = sunEuler;
        }
    }
    
    public void SetSun(DayTime theDayTime, bool thePrecip, bool fade = false) {
        TimeOfDay time = GetTimeOfDayFromDayTime(theDayTime);

        // Yaw offset per location: AmethystMtn and LostRiver turn the sun by -225 degrees, the
        // SloughCreek locations by none.
        float locationOffset = 0f;
        switch(levelLocation) {
        case Location.SloughCreek: locationOffset = 0f; break;
        case Location.SloughCreekSnow: locationOffset = 0f; break;
        case Location.AmethystMtn: locationOffset = -225f; break;
        case Location.LostRiver: locationOffset = -225f; break;
        }
        // Elevation goes to x and heading to y as 180 + sunHeading + offset, keeping z; for
        // example sunHeading 90 at AmethystMtn gives 180 + 90 - 225 = 45 degrees. Without a sun
        // transform there is no rotation.
        if(sun) {
            if(fade && WeatherFader.Main != null) {
                StartCoroutine(WeatherFader.Main.FadeSunAngles(3.0f, sun, "x", SunEuler.x, time.sunElevation, this));
                StartCoroutine(WeatherFader.Main.FadeSunAngles(3.0f, sun, "y", SunEuler.y, 180 + time.sunHeading + locationOffset, this));                
            } else
                SunEuler = new Vector3(time.sunElevation, 180.0f + time.sunHeading + locationOffset, sunEuler.z);
        }

        // Fog color always changes at once, even when the other values fade.
        RenderSettings.fogColor = time.globalFogColor;
        if(!thePrecip) {
            if(fade && WeatherFader.Main != null) {
                StartCoroutine(WeatherFader.Main.FadeColors(3.0f, RenderSettings.ambientLight, time.ambientColor));
                StartCoroutine(WeatherFader.Main.FadeSunLite(3.0f, sunLite, time.sunColor, time.sunShadowStrength, time.sunIntensity));
            } else {
                RenderSettings.ambientLight = time.ambientColor;
                sunLite.color = time.sunColor;
                sunLite.shadowStrength = time.sunShadowStrength;
                sunLite.intensity = time.sunIntensity;
            }
        } else {
            // With precipitation the weather colors fade whenever a fader exists, whatever fade
            // says; without sunLite nothing changes here.
            if(sunLite) {
                if(WeatherFader.Main != null) {
                    StartCoroutine(WeatherFader.Main.FadeColors(3.0f, RenderSettings.ambientLight, time.ambientColorWeather));
                    StartCoroutine(WeatherFader.Main.FadeSunLite(3.0f, sunLite, time.sunColorWeather, time.sunShadowStrengthWeather, 
                                                                     time.sunIntensityWeather));
                } else {
                    RenderSettings.ambientLight = time.ambientColorWeather;
                    sunLite.color = time.sunColorWeather;
                    sunLite.shadowStrength = time.sunShadowStrengthWeather;
                    sunLite.intensity = time.sunIntensityWeather;
                }
            }
        }
    }
    
    /// <summary>
    /// When old and new are the same time, one root gets FadeOut and then FadeIn, so the fade-in is
    /// the last request.
    /// </summary>
    private void SetAmbientAudio(DayTime oldDayTime, DayTime newDayTime) {
        TimeOfDay oldTimeOfDay = GetTimeOfDayFromDayTime(oldDayTime);
        TimeOfDay newTimeOfDay = GetTimeOfDayFromDayTime(newDayTime);

        if(oldTimeOfDay.ambientAudioRoot != null)
            oldTimeOfDay.ambientAudioRoot.FadeOut(ambientAudioFadeDuration);
        if(newTimeOfDay.ambientAudioRoot != null)
            newTimeOfDay.ambientAudioRoot.FadeIn(ambientAudioFadeDuration);
    }
    public void FadeOutAmbientAudio() {
        GetTimeOfDayFromDayTime(DayTime.dawn).ambientAudioRoot.FadeOut(ambientAudioFadeDuration);
        GetTimeOfDayFromDayTime(DayTime.afternoon).ambientAudioRoot.FadeOut(ambientAudioFadeDuration);
        GetTimeOfDayFromDayTime(DayTime.dusk).ambientAudioRoot.FadeOut(ambientAudioFadeDuration);
        GetTimeOfDayFromDayTime(DayTime.midnight).ambientAudioRoot.FadeOut(ambientAudioFadeDuration);
    }

    /// <summary>
    /// TimeOfDay that SetLightMaps last handled; the next call compares against it to decide
    /// whether to assign its set.
    /// </summary>
    public TimeOfDay lastTimeOfDay;
    public IEnumerator SetLightMaps(DayTime theDayTime, bool thePrecip) {
        yield return new WaitForSeconds(0);
        // lightmaps
        string pathString = GetPath(basePath, levelLocation, theDayTime, thePrecip, AssetType._lightmaps);
        
        // Keeps the current number of lightmap slots and fills slot i with LightmapFar-i and
        // LightmapNear-i, e.g. Atmospheres/AmethystMtn/dusk_weather_lightmaps/LightmapFar-0 with
        // the default base path.
        LightmapData[] lightmaparray = LightmapSettings.lightmaps;
        for(int i = 0; i < LightmapSettings.lightmaps.Length; i++){
            LightmapData mapdata = new LightmapData();
            mapdata.lightmapFar = Resources.Load(pathString + "LightmapFar-" + i, typeof(Texture2D)) as Texture2D;
            mapdata.lightmapNear = Resources.Load(pathString + "LightmapNear-" + i, typeof(Texture2D)) as Texture2D;
            lightmaparray[i] = mapdata;
        }
        // With a fader present, repeating the same time, such as only toggling precipitation,
        // keeps the lightmaps already applied; otherwise the loaded set is assigned.
        if(WeatherFader.Main && GetTimeOfDayFromDayTime(theDayTime) == lastTimeOfDay)
        {
        } else {
            LightmapSettings.lightmaps = lightmaparray;
        }
        lastTimeOfDay = GetTimeOfDayFromDayTime(theDayTime);
    }
    public void SetSkybox(DayTime theDayTime, bool thePrecip, bool fade) {
        string loc = System.Enum.GetName(typeof(Location), levelLocation);
        string time = System.Enum.GetName(typeof(DayTime), theDayTime);
        // Folder of a baked blend between the clear and weather skies, e.g.
        // Atmospheres/SloughCreek/dusk_blended_skybox/ with the default base path.
        string blendedPath = basePathSkyboxes + loc + "/" + time + "_blended_skybox/";
        if(WeatherFader.Main && WeatherFader.Main.HaveBlendedSkybox(blendedPath))
        {
            // the merge blend has been baked
            
            // if fade is false - we just set the blended skybox
            if(!fade || WeatherFader.Main.LoadedMat != RenderSettings.skybox) {
                // Without a fade, or when the blended material is not yet the active sky, it is
                // assigned with _Blend at 1 for precipitation and 0 for clear.
                RenderSettings.skybox = WeatherFader.Main.LoadedMat;
                RenderSettings.skybox.SetFloat("_Blend", thePrecip ? 1.0f : 0.0f);
            }
            else {
                // Otherwise _Blend fades over three seconds from 0 to 1 when precipitation starts,
                // or from 1 to 0 when it stops.
                StartCoroutine(WeatherFader.Main.FadeSkyBox(3.0f, thePrecip ? 0 : 1, thePrecip ? 1 : 0));
            }
        }
        else
        {
            // Without a baked blend, the sky loads from the time's own folder, e.g.
            // dawn_weather_skybox/skybox_material.
            string atmosphericPathString = GetPath(basePathSkyboxes, levelLocation, theDayTime, thePrecip, AssetType._skybox);
            RenderSettings.skybox = Resources.Load(atmosphericPathString + "skybox_material", typeof(Material)) as Material;
        }
    }
    public void SetWater(DayTime theDayTime, bool thePrecip) {
        TimeOfDay time = GetTimeOfDayFromDayTime(theDayTime);
    }
    /// <summary>
    /// Returns false in edit mode or when no WeatherHelper is found, and true once both messages
    /// are sent.
    /// </summary>
    public bool SetWeather(bool thePrecip, float theIntensity) {
        if(!Application.isPlaying)
            return false;
        
        // Reads the stored currentDayTime, so callers must update it first, as SetTimeOfDay does.
        Texture2D amplifyTexture = GetTimeOfDayFromDayTime(currentDayTime).amplifyColorTextureWeather;

        WeatherFader.Main.FadeAmplifyColor(amplifyTexture, thePrecip);
        
            // FindObjectOfType returns only active objects, so an inactive cached helper is
            // replaced by an active one if any exists.
            if(precip == null || !precip.gameObject.activeSelf)
                precip = FindObjectOfType<WeatherHelper>();
            
            if(!precip)
                return false;

            // Intensity is sent before the on or off state.
            precip.SendMessage("SetIntensity", theIntensity);
            precip.SendMessage("SetWeather", thePrecip);
        return true;
    }
    public void SetColorCorrection(DayTime theDayTime, bool thePrecip) {
        // Uses currentDayTime rather than theDayTime, and does nothing without
        // ColorCorrectionCurves on the main camera or without a fader.
        ColorCorrectionCurves ccc = Camera.main.GetComponent<ColorCorrectionCurves>() as ColorCorrectionCurves;
        if(!ccc)
            return;
        
        TimeOfDay timeOfDay = GetTimeOfDayFromDayTime(currentDayTime);
        if(WeatherFader.Main != null) {
            if(thePrecip) {
                ccc.enabled = true;
            
                // Saves the camera's current curves before fading to the weather ones; each
                // weather call saves again, so two in a row leave the weather curves as the saved
                // set.
                SaveCurrentChannels(ccc);
                StartCoroutine(WeatherFader.Main.FadeChannel(3.0f, ccc.redChannel, ccc.greenChannel, ccc.blueChannel, ccc.zCurve,
                    ccc.depthRedChannel, ccc.depthGreenChannel, ccc.depthBlueChannel,
                    timeOfDay.weatherColorCorrex.redChannel, timeOfDay.weatherColorCorrex.greenChannel, timeOfDay.weatherColorCorrex.blueChannel,
                    timeOfDay.weatherColorCorrex.zCurve, timeOfDay.weatherColorCorrex.depthRedChannel, timeOfDay.weatherColorCorrex.depthGreenChannel,
                    timeOfDay.weatherColorCorrex.depthBlueChannel)
                );
                // The weather values are also assigned directly once the fade coroutine has
                // started.
                ccc.redChannel = timeOfDay.weatherColorCorrex.redChannel;
                ccc.greenChannel = timeOfDay.weatherColorCorrex.greenChannel;
                ccc.blueChannel = timeOfDay.weatherColorCorrex.blueChannel;
                ccc.zCurve = timeOfDay.weatherColorCorrex.zCurve;
                ccc.depthRedChannel = timeOfDay.weatherColorCorrex.depthRedChannel;
                ccc.depthGreenChannel = timeOfDay.weatherColorCorrex.depthGreenChannel;
                ccc.depthBlueChannel = timeOfDay.weatherColorCorrex.depthBlueChannel;
                ccc.selectiveCc = timeOfDay.weatherColorCorrex.selectiveCc;
                ccc.selectiveFromColor = timeOfDay.weatherColorCorrex.selectiveFromColor;
                ccc.selectiveToColor = timeOfDay.weatherColorCorrex.selectiveToColor;
            } else {
                StartCoroutine(WeatherFader.Main.FadeChannel(3.0f, ccc.redChannel, ccc.greenChannel, ccc.blueChannel, ccc.zCurve,
                    ccc.depthRedChannel, ccc.depthGreenChannel, ccc.depthBlueChannel,
                    saved_redChannel, saved_greenChannel, saved_blueChannel,
                    saved_zCurve, saved_depthRedChannel, saved_depthGreenChannel,
                    saved_depthBlueChannel)
                );
                // Saved curves are restored at once, and the component is disabled after three
                // seconds to match the fade; Invoke finds DisableCorrex by name, so renaming that
                // method breaks this.
                RestoreCurrentChannels(ccc);
                Invoke("DisableCorrex", 3.0f);
            }
        }
    }
    public void SaveCurrentChannels(ColorCorrectionCurves correx) {
        saved_redChannel = correx.redChannel;
        saved_greenChannel = correx.greenChannel;
        saved_blueChannel = correx.blueChannel;
        saved_zCurve = correx.zCurve;
        saved_depthRedChannel = correx.depthRedChannel;
        saved_depthGreenChannel = correx.depthGreenChannel;
        saved_depthBlueChannel = correx.depthBlueChannel;
        saved_selectiveCc = correx.selectiveCc;
        saved_selectiveFromColor = correx.selectiveFromColor;
        saved_selectiveToColor = correx.selectiveToColor;
        hasSaved = true;
    }
    public void RestoreCurrentChannels(ColorCorrectionCurves correx) {
        // Does nothing until SaveCurrentChannels has run once; hasSaved is never cleared after
        // that.
        if(hasSaved) {
            correx.redChannel = saved_redChannel;
            correx.greenChannel = saved_greenChannel;
            correx.blueChannel = saved_blueChannel;
            correx.zCurve = saved_zCurve;
            correx.depthRedChannel = saved_depthRedChannel;
            correx.depthGreenChannel = saved_depthGreenChannel;
            correx.depthBlueChannel = saved_depthBlueChannel;
            correx.selectiveCc = saved_selectiveCc;
            correx.selectiveFromColor = saved_selectiveFromColor;
            correx.selectiveToColor = saved_selectiveToColor;
        }
    }
    public void DisableCorrex()
    {
        ColorCorrectionCurves ccc = Camera.main.GetComponent<ColorCorrectionCurves>() as ColorCorrectionCurves;
        if(!ccc)
            return;
        ccc.enabled = false;
    }
    public bool hasSaved;
    public AnimationCurve saved_redChannel;
    public AnimationCurve saved_greenChannel;
    public AnimationCurve saved_blueChannel;
    public AnimationCurve saved_zCurve;
    public AnimationCurve saved_depthRedChannel;
    public AnimationCurve saved_depthGreenChannel;
    public AnimationCurve saved_depthBlueChannel;
    public bool saved_selectiveCc;
    public Color saved_selectiveFromColor;
    public Color saved_selectiveToColor;
    
    /// <summary>
    /// Builds basePath + location + / + time + optional _weather + asset type + /; for example
    /// Atmospheres/, LostRiver, midnight, no weather and _skybox give
    /// Atmospheres/LostRiver/midnight_skybox/.
    /// </summary>
    public string GetPath(string basePath, Location theLocation, DayTime theDayTime, bool theWeather, AssetType theAssetType) {
        string theLocationString = System.Enum.GetName(typeof(Location), theLocation);
        string theDayTimeString = System.Enum.GetName(typeof(DayTime), theDayTime);
        string theAssetTypeString = System.Enum.GetName(typeof(AssetType), theAssetType);
        
        string precipString = string.Empty;
        if(theWeather)
            precipString = "_weather";
        
        string path = basePath + theLocationString + "/" + theDayTimeString + precipString + theAssetTypeString + "/";
        return path;
    }
    /// <summary>
    /// Returns the matching TimesOfDay entry, or null for a value outside the four named ones, such
    /// as an int cast to DayTime.
    /// </summary>
    public TimeOfDay GetTimeOfDayFromDayTime(DayTime theDayTime) {
        TimeOfDay timeOfDay;
        switch(theDayTime) {
        default:
            timeOfDay = null;
            break;
        case(DayTime.dawn):
            timeOfDay = dayTimes.dawn;
            break;
        case(DayTime.afternoon):
            timeOfDay = dayTimes.afternoon;
            break;
        case(DayTime.dusk):
            timeOfDay = dayTimes.dusk;
            break;
        case(DayTime.midnight):
            timeOfDay = dayTimes.midnight;
            break;
        }
        return timeOfDay;
    }
    /// <summary>
    /// Like SetTimeOfDayByIndex, but an index outside 0 to 3 falls back to dawn instead of being
    /// ignored.
    /// </summary>
    public DayTime GetDayTimeByIndex(int dayIndex) {
        DayTime d;
        switch(dayIndex) {
        default:
            d = DayTime.dawn;
            break;
        case (0):
            d = DayTime.dawn;
            break;
        case (1):
            d = DayTime.afternoon;
            break;
        case (2):
            d = DayTime.dusk;
            break;
        case (3):
            d = DayTime.midnight;
            break;
        }
        return d;
    }
}

/// <summary>
/// Serialized holder of one TimeOfDay settings object for each DayTime value.
/// </summary>
[System.Serializable]
public class TimesOfDay {
    public TimeOfDay dawn;
    public TimeOfDay afternoon;
    public TimeOfDay dusk;
    public TimeOfDay midnight;
}
