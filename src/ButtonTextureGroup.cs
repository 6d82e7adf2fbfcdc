using UnityEngine;

/// <summary>
/// A named pair of up and pressed textures for a virtual-control button (see ButtonTextureSwapper).
/// </summary>
[System.Serializable]
public class ButtonTextureGroup
{
	public string textureName = string.Empty;
	public Texture up;
	public Texture pressed;
}
