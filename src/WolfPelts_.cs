using UnityEngine;

/// <summary>
/// The pelts a wolf model can wear: the pelt packages, and the pelt and colour put on a model last.
/// A pelt goes on the skinned body meshes under the model root given, each through its own
/// material, so wolves made from one prefab keep their own coats.
/// </summary>
public class WolfPelts_ : Photon.MonoBehaviour
{
	public WolfPeltPackage[] packages;

	public int packageIndex;
	public int peltIndexInPackage;
	public Color peltColor = Color.grey;

	public void SetPeltColor(Color color, Transform modelRoot)
	{
		peltColor = color;
		foreach (SkinnedMeshRenderer body in modelRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true))
		{
			body.material.color = color;
		}
	}

	public void SetPeltTexture(int packageIndex, int peltIndexInPackage, Transform modelRoot)
	{
		this.packageIndex = packageIndex;
		this.peltIndexInPackage = peltIndexInPackage;
		Texture2D pelt = packages[packageIndex].pelts[peltIndexInPackage];
		foreach (SkinnedMeshRenderer body in modelRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true))
		{
			body.material.mainTexture = pelt;
		}
	}

	public Texture2D[] GetThumbs(int packageIndex)
	{
		return packages[packageIndex].thumbs;
	}

	/// <summary>
	/// A remote copy needs only the pelt it already wears, so it lets go of the packages and their
	/// textures can be unloaded.
	/// </summary>
	public void DestroyPelts()
	{
		packages = new WolfPeltPackage[0];
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// A pup takes the package of its body parent and, within it, the pelt of its back parent (the
	/// last one the package has if it has fewer). Its colour lies somewhere between the parents'.
	/// </summary>
	public void GeneratePupPelt(int pupIndex, WolfPelts_ backParent, WolfPelts_ bodyParent, out int bodyPelt, out int backPelt, out Color color)
	{
		bodyPelt = bodyParent.packageIndex;
		backPelt = Mathf.Min(backParent.peltIndexInPackage, packages[bodyPelt].pelts.Length - 1);
		color = Color.Lerp(backParent.peltColor, bodyParent.peltColor, Random.value);
	}

	/// <summary>
	/// The master client sends the pup's pelt and colour to the others, buffered for players who
	/// join later.
	/// </summary>
	public void SynchPupPeltAndColor()
	{
		photonView.RPC("SetPupPeltAndColor", PhotonTargets.OthersBuffered, packageIndex, peltIndexInPackage,
			new Vector3(peltColor.r, peltColor.g, peltColor.b));
	}

	[RPC]
	public void SetPupPeltAndColor(int packageIndex, int peltIndexInPackage, Vector3 color)
	{
		SetPeltTexture(packageIndex, peltIndexInPackage, transform);
		SetPeltColor(new Color(color.x, color.y, color.z, 1), transform);
	}
}
