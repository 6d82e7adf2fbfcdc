/*
 * Runs timed cross-fades of the skybox blend, ambient colour, sun light, sun angles and baked
 * lightmaps. Most Fade methods are coroutines: each frame they add Time.deltaTime / delay to a
 * 0-to-1 timer and lerp from a start value to a target value, so the caller starts them and
 * chooses the duration. The first instance to wake becomes the shared Main. Skybox fades depend on
 * LoadSkybox. Lightmap fades blend pixels over many frames in test and then swap the results into
 * LightmapSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherFader : MonoBehaviour
{
    /// <summary>
    /// Appended directly to the path given to LoadSkybox, so that path must end with its own
    /// separator; for example, "Weather/Rain/" loads "Weather/Rain/skybox_material".
    /// </summary>
    private const string SKYBOX_FILENAME = "skybox_material";

    /// <summary>
    /// Set by the first instance to wake, and cleared by OnDisable on any instance.
    /// </summary>
    public static WeatherFader Main { get; private set; }

    private AmplifyColorEffect amplifyColor;
    /// <summary>
    /// Progress of the current skybox fade from 0 to 1; it is a field and is reset at the start of
    /// each FadeSkyBox.
    /// </summary>
    private float skyBoxTime = 0;

    /// <summary>
    /// The blend value that the last finished skybox fade reached; -1 means none, so a fade to any
    /// target runs.
    /// </summary>
    private float lastTo = -1;
    private bool processingFadingChannel = false;
    /// <summary>
    /// Busy flag shared by FadeLightMaps and test, so that a new blending pass is not started while
    /// one is flagged as running.
    /// </summary>
    private bool isProcessing = false;
    /// <summary>
    /// Textures made by the last finished lightmap pass; they are destroyed when the next pass
    /// finishes.
    /// </summary>
    private List<Texture2D> builtLightmaps = new List<Texture2D>();

    void Awake()
    {
        if (!Main)
        {
            Main = this;
        }
        amplifyColor = Camera.main.GetComponent<AmplifyColorEffect>();
    }

    public void OnDisable()
    {
        // Clears the shared instance even if another instance had set it.
        Main = null;
    }

    public bool HaveBlendedSkybox(String path)
    {
        // Loading also makes the found material (or null) the LoadedMat.
        if (LoadSkybox(path) == null)
        {
            return false;
        }
        return true;
    }

    public Material LoadedMat
    {
        get
        ;
        private set;
    }

    public Material LoadSkybox(String path)
    {
        var filepath = path + SKYBOX_FILENAME;
        // Resources.Load gives null when nothing is found, and LoadedMat then becomes null.
        var mat = Resources.Load(filepath, typeof(Material)) as Material;
        // Switching to a different material forgets the last target, so the next FadeSkyBox runs
        // even toward the same blend value.
        if (LoadedMat != mat)
        {
            lastTo = -1;    
        }
        LoadedMat = mat;
        return LoadedMat;
    }

    public IEnumerator FadeSkyBox(float delay, float from, float to)
    {
        skyBoxTime = 0;
        // The fade is skipped when the previous fade already ended at this target. At delay 4 and
        // 60 fps, each frame adds about 0.004, so the fade takes about 240 frames. Lerp clamps its
        // t, so the frame that passes 1 writes exactly to.
        while (skyBoxTime < 1 && lastTo != to)
        {
            if(lastTo == to)
            {
                RenderSettings.skybox.SetFloat("_Blend", to);
            }
            else
            {
                skyBoxTime += Time.deltaTime / delay;
                RenderSettings.skybox.SetFloat("_Blend", Mathf.Lerp(from, to, skyBoxTime));
            }
            yield return 0;
        }
        // This is reached only after the loop, so a stopped fade leaves the earlier target
        // remembered.
        lastTo = to;
    }

    public IEnumerator FadeColors(float delay, Color from, Color to)
    {
        float colorsTime = 0;
        while (colorsTime < 1)
        {
            RenderSettings.ambientLight = Color.Lerp(from, to, colorsTime);
            colorsTime += Time.deltaTime / delay;
            yield return 0;
        }
    }

    public void FadeAmplifyColor(Texture2D lutTexture, bool weatherOn)
    {
        // Hands the LUT and the flag straight to AmplifyColorController.SetWeather.
        AmplifyColorController.SetWeather(lutTexture, weatherOn);
    }

    public void Reset()
    {
        // Stops only coroutines started through this component, such as the test passes that
        // FadeLightMaps launches; a fade started from another MonoBehaviour keeps running.
        this.StopAllCoroutines();
    }

    public IEnumerator FadeChannel(float delay,
        AnimationCurve redChannelFrom,
        AnimationCurve greenChannelFrom,
        AnimationCurve blueChannelFrom,
        AnimationCurve zCurveFrom,
        AnimationCurve depthRedChannelFrom,
        AnimationCurve depthGreenChannelFrom,
        AnimationCurve depthBlueChannelFrom,
        AnimationCurve redChannelTo,
        AnimationCurve greenChannelTo,
        AnimationCurve blueChannelTo,
        AnimationCurve zCurveTo,
        AnimationCurve depthRedChannelTo,
        AnimationCurve depthGreenChannelTo,
        AnimationCurve depthBlueChannelTo)
    {
        yield break;
    }

    private Texture2D LerpTex2D(Texture2D from, Texture2D to, float timer)
    {
        // The result has the size and format of to and no mipmaps, and from must have at least as
        // many pixels. DontSave keeps the texture out of scene saving and automatic cleanup, so
        // whoever holds it must Destroy it.
        var texture = new Texture2D(to.width, to.height, to.format, false);
        texture.hideFlags = HideFlags.DontSave;
        var fromPix = from.GetPixels();
        var toPix = to.GetPixels();
        var curr = new Color[toPix.Length];
        for (int i = 0; i < toPix.Length; i++)
        {
            curr[i] = Color.Lerp(fromPix[i], toPix[i], timer);
        }
        texture.SetPixels(curr);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Bakes the seven curves into lookup textures 256 texels wide. Each RGB texture holds the red,
    /// green and blue curves as grey texels in rows 0 to 2, and the z texture holds its curve in
    /// its single row. Clamp wrapping keeps samples at the ends from wrapping around.
    /// </summary>
    private void GetTextures(out Texture2D _rgbChannelTex, out Texture2D _rgbDepthChannelTex, out Texture2D _zCurveTex,
        AnimationCurve redChannel,
        AnimationCurve greenChannel,
        AnimationCurve blueChannel,
        AnimationCurve zCurve,
        AnimationCurve depthRedChannel,
        AnimationCurve depthGreenChannel,
        AnimationCurve depthBlueChannel)
    {
        _rgbChannelTex = new Texture2D(256, 4, TextureFormat.ARGB32, false);
        _rgbChannelTex.hideFlags = HideFlags.DontSave;
        _rgbDepthChannelTex = new Texture2D(256, 4, TextureFormat.ARGB32, false);
        _rgbDepthChannelTex.hideFlags = HideFlags.DontSave;
        _zCurveTex = new Texture2D(256, 1, TextureFormat.ARGB32, false);
        _zCurveTex.hideFlags = HideFlags.DontSave;
        _rgbChannelTex.wrapMode = TextureWrapMode.Clamp;
        _rgbDepthChannelTex.wrapMode = TextureWrapMode.Clamp;
        _zCurveTex.wrapMode = TextureWrapMode.Clamp;

        // Samples from 0 to 1 in steps of 1/255 and writes column floor(step*255); for example,
        // step 0.5 lands in column 127. Curve values outside 0..1 are clamped.
        for (float step = 0.0f; step <= 1.0f; step += (1 / 255.0f))
        {								
            // The local names do not follow the rows: row 0 gets the red curve, row 1 green and
            // row 2 blue.
            float blue = Mathf.Clamp(redChannel.Evaluate(step), 0.0f, 1.0f);
            float green = Mathf.Clamp(greenChannel.Evaluate(step), 0.0f, 1.0f);
            float red = Mathf.Clamp(blueChannel.Evaluate(step), 0.0f, 1.0f);

            _rgbChannelTex.SetPixel(Mathf.FloorToInt(step * 255.0f), 0, new Color(blue, blue, blue));
            _rgbChannelTex.SetPixel(Mathf.FloorToInt(step * 255.0f), 1, new Color(green, green, green));
            _rgbChannelTex.SetPixel(Mathf.FloorToInt(step * 255.0f), 2, new Color(red, red, red));

            float valZ = Mathf.Clamp(zCurve.Evaluate(step), 0.0f, 1.0f);

            _zCurveTex.SetPixel(Mathf.FloorToInt(step * 255.0f), 0, new Color(valZ, valZ, valZ));

            blue = Mathf.Clamp(depthRedChannel.Evaluate(step), 0.0f, 1.0f);
            green = Mathf.Clamp(depthGreenChannel.Evaluate(step), 0.0f, 1.0f);
            red = Mathf.Clamp(depthBlueChannel.Evaluate(step), 0.0f, 1.0f);

            _rgbDepthChannelTex.SetPixel(Mathf.FloorToInt(step * 255.0f), 0, new Color(blue, blue, blue));
            _rgbDepthChannelTex.SetPixel(Mathf.FloorToInt(step * 255.0f), 1, new Color(green, green, green));
            _rgbDepthChannelTex.SetPixel(Mathf.FloorToInt(step * 255.0f), 2, new Color(red, red, red));

        }

        _rgbChannelTex.Apply();
        _rgbDepthChannelTex.Apply();
        _zCurveTex.Apply();
    }

    /// <summary>
    /// One blending pass. It builds far and near lightmaps for every index of to, with each pixel
    /// lerped at the fixed fraction timer, then installs them and destroys the textures from the
    /// previous pass. from must have at least as many entries and pixels as to, and the near loop
    /// relies on the far loop having added one entry per index.
    /// </summary>
    private IEnumerator test(float timer, LightmapData[] from, LightmapData[] to)
    {
        // If a pass is already flagged as running, this call ends at once.
        if (isProcessing)
            yield break;
        isProcessing = true;
        var curr = new List<LightmapData>();
        
        for (int z = 0; z < to.Length; z++)
        {
            var colorsFrom = from[z].lightmapFar.GetPixels();
            var colorsTo = to[z].lightmapFar.GetPixels();
            // Writes straight into the array that GetPixels returned for to; that array is a copy,
            // so the source lightmap stays unchanged.
            var colorsCurr = colorsTo;
            for (int i = 0; i < colorsCurr.Length; i++)
            {
                colorsCurr[i] = Color.Lerp(colorsFrom[i], colorsTo[i], timer);
                // Yields every 1000 pixels to spread the work across frames; a 1024x1024 map takes
                // about 1049 frames per loop.
                if (i % 1000 == 0)
                {
                    yield return 0;
                }
            }

            var texture = new Texture2D(to[z].lightmapFar.width, to[z].lightmapFar.height, to[z].lightmapFar.format, false);
            texture.SetPixels(colorsCurr);
            texture.Apply();
            
            curr.Add(new LightmapData() { lightmapFar = texture} );
            yield return 0;
        }

        for (int z = 0; z < to.Length; z++)
        {
            var colorsFrom = from[z].lightmapNear.GetPixels();
            var colorsTo = to[z].lightmapNear.GetPixels();
            var colorsCurr = colorsTo;
            for (int i = 0; i < colorsCurr.Length; i++)
            {
                colorsCurr[i] = Color.Lerp(colorsFrom[i], colorsTo[i], timer);
                if (i % 1000 == 0)
                {
                    yield return 0;
                }
            }

            var texture = new Texture2D(to[z].lightmapNear.width, to[z].lightmapNear.height, to[z].lightmapNear.format, false);
            texture.SetPixels(colorsCurr);
            texture.Apply();

            curr[z].lightmapNear = texture;
            yield return 0;
        }

        // The new lightmaps are installed before the old generated textures are destroyed. The
        // from and to textures are never added to the list, so they are not destroyed here.
        LightmapSettings.lightmaps = curr.ToArray();
        foreach (var old in builtLightmaps)
        {
            Destroy(old);
        }
        builtLightmaps.Clear();
        foreach (var data in curr)
        {
            builtLightmaps.Add(data.lightmapFar);
            builtLightmaps.Add(data.lightmapNear);
        }
        isProcessing = false;
    }

    /// <summary>
    /// Drives test. Whenever no pass is running, it adds one frame's Time.deltaTime / delay to
    /// timer and starts a pass at that fraction. Progress therefore grows per finished pass and not
    /// per second: with delay 10 at 60 fps, each pass moves timer by about 0.0017.
    /// </summary>
    public IEnumerator FadeLightMaps(float delay, LightmapData[] from, LightmapData[] to)
    {
        float timer = 0;
     

        // Clearing the flag here means that a pass left flagged, for example one halted by Reset,
        // does not block this fade.
        isProcessing = false;

        while (timer < 1)
        {
            if (!isProcessing)
            {
                timer += Time.deltaTime / delay;
                // test sets isProcessing before its first yield, so the next frame already sees
                // the flag.
                StartCoroutine(test(timer, from, to));
            }
           
            yield return 0;
        }
        timer = 0;
    }

    public IEnumerator FadeSunAngles(float delay, Transform sun, string param, float from, float to, TimeOfDayManager timeOfDayManager)
    {
        // Both angles are wrapped into the range 0 to 360; for example, -30 becomes 330 and 370
        // becomes 10. The lerp is linear in degrees, so a fade from 350 to 10 sweeps down through
        // 180 and does not cross 0. A param of "x" drives the x component, and any other param
        // drives y.
        while (from < 0)
        {
            from += 360;
        }

        while (from >= 360)
        {
            from -= 360;
        }

        while (to < 0)
        {
            to += 360;
        }

        while (to >= 360)
        {
            to -= 360;
        }

        float timer = 0;

        while (timer < 1)
        {
            if (param == "x")
            {
                timeOfDayManager.SunEuler = new Vector3(Mathf.Lerp(from, to, timer), timeOfDayManager.SunEuler.y, timeOfDayManager.SunEuler.z);
            }
            else
            {
                timeOfDayManager.SunEuler = new Vector3(timeOfDayManager.SunEuler.x, Mathf.Lerp(from, to, timer), timeOfDayManager.SunEuler.z);
            }
            timer += Time.deltaTime / delay;
            
            yield return 0;
        }
    }

    public IEnumerator FadeSunLite(float delay, Light lite, Color colorTo, float shadowTo, float sunIntensityTo)
    {
        // The light's current colour, shadow strength and intensity become the start values.
        float timer = 0;
        var colorFrom = lite.color;
        var shadowFrom = lite.shadowStrength;
        var sunIntensityFrom = lite.intensity;
        while (timer < 1)
        {
            // Clamping to 1 makes the last frame write exactly the targets. A delay of 0 gives an
            // infinite step, which is clamped to 1, so the fade ends in one frame.
            timer = Mathf.Clamp01(timer + Time.deltaTime / delay);
            lite.color = Color.Lerp(colorFrom, colorTo, timer);
            lite.shadowStrength = Mathf.Lerp(shadowFrom, shadowTo, timer);
            lite.intensity = Mathf.Lerp(sunIntensityFrom, sunIntensityTo, timer);
            yield return 0;
        }   
    }
}
