using UnityEngine;

/// <summary>
/// The GUI is laid out for a 1024 x 768 screen and scaled to the real one. IMGUI code draws in GUI
/// units through GetMatrix and places its windows inside GetGUIWidth x GetGUIHeight; the HUD's
/// GUITextures and GUITexts are rescaled once by RescaleGUITexture and RescaleGUIText.
/// </summary>
public static class GUIScaleManager
{
	const int referenceWidth = 1024;
	const int referenceHeight = 768;

	// Phones draw the GUI larger so that text and buttons stay readable and touchable; windows too
	// big for that pass false for applyScalingMultipliers.
	const float phoneScaleMultiplier = 1.5f;

	/// <summary>
	/// How far the HUD windows that sit beside the badge move on phones, in GUI units.
	/// </summary>
	public static Vector2 badgeOnPhonesShift = Vector2.zero;

	static GUISkin skin;

	public static int GetReferenceWidth()
	{
		return referenceWidth;
	}

	public static int GetReferenceHeight()
	{
		return referenceHeight;
	}

	public static bool IsMobile()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
	}

	/// <summary>
	/// A phone is a mobile device with a screen wider than 16:10 (tablets are 4:3 or 16:10).
	/// </summary>
	public static bool IsPhone()
	{
		return IsMobile() && Screen.width > Screen.height * 1.65f;
	}

	public static float GetScaleMultiplier(bool applyScalingMultipliers = true)
	{
		return applyScalingMultipliers && IsPhone() ? phoneScaleMultiplier : 1f;
	}

	/// <summary>
	/// Screen pixels per GUI unit. The GUI height always maps onto the screen height, so the GUI
	/// width follows the screen's aspect ratio (1024 at 4:3, 1365 at 16:9); fitScreen also keeps the
	/// whole reference width on screen, for the HUD. scaleDownRatio keeps only that share of the
	/// change from 1: with 0.5, a scale of 2 becomes 1.5.
	/// </summary>
	public static float GetScale(bool applyScalingMultipliers = true, bool fitScreen = false, float scaleDownRatio = 1f)
	{
		float scale = (float)Screen.height / referenceHeight;
		if (fitScreen)
		{
			scale = Mathf.Min(scale, (float)Screen.width / referenceWidth);
		}
		scale *= GetScaleMultiplier(applyScalingMultipliers);
		return 1f + (scale - 1f) * scaleDownRatio;
	}

	/// <summary>
	/// The screen's size in GUI units, rounded to whole units.
	/// </summary>
	public static int GetGUIWidth(bool applyScalingMultipliers = true, bool fitScreen = false, float scaleDownRatio = 1f)
	{
		return Mathf.RoundToInt(Screen.width / GetScale(applyScalingMultipliers, fitScreen, scaleDownRatio));
	}

	public static int GetGUIHeight(bool applyScalingMultipliers = true, bool fitScreen = false, float scaleDownRatio = 1f)
	{
		return Mathf.RoundToInt(Screen.height / GetScale(applyScalingMultipliers, fitScreen, scaleDownRatio));
	}

	public static Matrix4x4 GetMatrix(bool applyScalingMultipliers = true, bool fitScreen = false, float scaleDownRatio = 1f)
	{
		float scale = GetScale(applyScalingMultipliers, fitScreen, scaleDownRatio);
		return Matrix4x4.Scale(new Vector3(scale, scale, 1f));
	}

	/// <summary>
	/// Screen points have their origin at the bottom left, GUI points at the top left.
	/// </summary>
	public static Vector3 ScreenToGUIPoint(Vector3 screenPoint)
	{
		float scale = GetScale();
		return new Vector3(screenPoint.x / scale, (Screen.height - screenPoint.y) / scale, screenPoint.z);
	}

	public static Vector3 GUIToScreenPoint(Vector3 guiPoint)
	{
		float scale = GetScale();
		return new Vector3(guiPoint.x * scale, Screen.height - guiPoint.y * scale, guiPoint.z);
	}

	public static Vector2 GetBadgeOnPhonesShift()
	{
		return badgeOnPhonesShift;
	}

	public static GUISkin GetSkin()
	{
		if (skin == null)
		{
			skin = new GUISkin();
			// The coat colour sliders sample their ramp textures (see CustomizeWolfWindow).
			skin.GetStyle("slider_ramp_gray").normal.background = Resources.Load("slider_ramp_gray", typeof(Texture2D)) as Texture2D;
			skin.GetStyle("slider_ramp_tint").normal.background = Resources.Load("slider_ramp_tint", typeof(Texture2D)) as Texture2D;
		}
		return skin;
	}

	/// <summary>
	/// A HUD texture's pixel inset is laid out in reference pixels; each flag scales one part of
	/// it: updateInset its size, updatePixelOffset its x and y (or updatePixelOffsetX / Y one of
	/// them), and updateScale the transform's screen-relative scale, which follows the screen
	/// already and so takes only the phone multiplier. applyScale applies that multiplier at all.
	/// A missing texture is skipped.
	/// </summary>
	public static void RescaleGUITexture(GUITexture texture, bool updateScale = true, bool updatePixelOffset = true, bool updatePixelOffsetX = false, bool updatePixelOffsetY = false, bool applyScale = true, bool updateInset = true)
	{
		if (texture == null)
		{
			return;
		}
		float scale = GetScale(applyScale, true);
		Rect inset = texture.pixelInset;
		if (updatePixelOffset || updatePixelOffsetX)
		{
			inset.x *= scale;
		}
		if (updatePixelOffset || updatePixelOffsetY)
		{
			inset.y *= scale;
		}
		if (updateInset)
		{
			inset.width *= scale;
			inset.height *= scale;
		}
		texture.pixelInset = inset;
		if (updateScale)
		{
			RescaleTransform(texture.transform, applyScale);
		}
	}

	/// <summary>
	/// The same for a HUD text: its pixel offset, and with updateInset its font size.
	/// </summary>
	public static void RescaleGUIText(GUIText text, bool updateScale = true, bool updatePixelOffset = true, bool updatePixelOffsetX = false, bool updatePixelOffsetY = false, bool applyScale = true, bool updateInset = true)
	{
		if (text == null)
		{
			return;
		}
		float scale = GetScale(applyScale, true);
		Vector2 offset = text.pixelOffset;
		if (updatePixelOffset || updatePixelOffsetX)
		{
			offset.x *= scale;
		}
		if (updatePixelOffset || updatePixelOffsetY)
		{
			offset.y *= scale;
		}
		text.pixelOffset = offset;
		if (updateInset && text.fontSize > 0)
		{
			text.fontSize = Mathf.RoundToInt(text.fontSize * scale);
		}
		if (updateScale)
		{
			RescaleTransform(text.transform, applyScale);
		}
	}

	static void RescaleTransform(Transform transform, bool applyScale)
	{
		float multiplier = GetScaleMultiplier(applyScale);
		Vector3 localScale = transform.localScale;
		transform.localScale = new Vector3(localScale.x * multiplier, localScale.y * multiplier, localScale.z);
	}
}
