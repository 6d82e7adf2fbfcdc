using UnityEngine;
using Xunit;

public class SaveGameTests : EngineTest
{
	// Wolves made from one prefab, as the mate and the pups are, each wear the pelt put on them.
	[Fact]
	public void EachWolfFromAPrefabWearsItsOwnPelt()
	{
		GameObject prefab;
		using (Engine.Prefabs())
		{
			prefab = new GameObject("Mate");
			WolfPelts pelts = prefab.AddComponent<WolfPelts>();
			pelts.packages = new WolfPeltPackage[2];
			for (int p = 0; p < 2; p++)
			{
				pelts.packages[p] = new WolfPeltPackage();
				pelts.packages[p].pelts = new Texture2D[] { new Texture2D(8, 8), new Texture2D(8, 8) };
			}
			GameObject body = new GameObject("Body");
			body.transform.parent = prefab.transform;
			body.AddComponent<SkinnedMeshRenderer>();
		}

		GameObject first = (GameObject)Object.Instantiate(prefab);
		GameObject second = (GameObject)Object.Instantiate(prefab);
		WolfPelts firstPelts = first.GetComponentInChildren<WolfPelts>();
		firstPelts.SetPeltTexture(1, 1, first.transform);
		firstPelts.SetPeltColor(Color.black, first.transform);
		second.GetComponentInChildren<WolfPelts>().SetPeltTexture(0, 1, second.transform);

		Material firstCoat = first.GetComponentInChildren<SkinnedMeshRenderer>().material;
		Assert.Same(firstPelts.packages[1].pelts[1], firstCoat.mainTexture);
		Assert.Equal(Color.black, firstCoat.color);
		Assert.Same(firstPelts.packages[0].pelts[1], second.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture);
		Assert.Equal(1, firstPelts.packageIndex);
		Assert.Equal(Color.black, firstPelts.peltColor);
		Assert.Empty(Engine.Exceptions);
	}
}
