using UnityEngine;

/// <summary>
/// One pelt package of the wolf customisation: its pelt textures with a thumbnail for each, whether
/// it has been bought, and for each pelt whether the customisation window shows it through the scar
/// camera. Serializable so the packages are set in the Inspector on the WolfPelts prefab.
/// </summary>
[System.Serializable]
public class WolfPeltPackage
{
	public string name;
	public bool purchased = false;
	public Texture2D[] pelts;
	public Texture2D[] thumbs;
	public bool[] useScarCamera;
}
