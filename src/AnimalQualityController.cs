using UnityEngine;

[System.Serializable]
public class AnimalQualityLevel
{
	public Mesh furMesh;

	public Material furMaterial;

	public string furShaderName;
}

public class AnimalQualityController : MonoBehaviour
{
	public SkinnedMeshRenderer lowBoneMeshRenderer;

	public SkinnedMeshRenderer highBoneMeshRenderer;

	public Renderer regularRenderer;

	/// <summary>
	/// When set, a swapped-in material keeps the renderer's previous main texture and colour.
	/// </summary>
	public bool ignoreTextureAndColorOnMaterial;

	public AnimalQualityLevel fastest;

	public AnimalQualityLevel fast;

	public AnimalQualityLevel simple;

	public AnimalQualityLevel good;

	public AnimalQualityLevel beautiful;

	public AnimalQualityLevel fantastic;

	public void OnEnable()
	{
		QualityMenu.QualityLevelChanged += UpdateQuality;
		UpdateQuality();
	}

	public void OnDisable()
	{
		QualityMenu.QualityLevelChanged -= UpdateQuality;
	}

	public void UpdateQuality()
	{
		AnimalQualityLevel animalQualityLevel = null;
		switch (QualitySettings.GetQualityLevel())
		{
		case 0:
			animalQualityLevel = fastest;
			break;
		case 1:
			animalQualityLevel = fast;
			break;
		case 2:
			animalQualityLevel = simple;
			break;
		case 3:
			animalQualityLevel = good;
			break;
		case 4:
			animalQualityLevel = beautiful;
			break;
		case 5:
			animalQualityLevel = fantastic;
			break;
		}
		// The high-bone renderer keeps its own mesh; only its material and shader change.
		ApplyToRenderer(lowBoneMeshRenderer, animalQualityLevel, true);
		ApplyToRenderer(highBoneMeshRenderer, animalQualityLevel, false);
		ApplyToRenderer(regularRenderer, animalQualityLevel, true);
	}

	private void ApplyToRenderer(Renderer theRenderer, AnimalQualityLevel animalQualityLevel, bool applyMesh)
	{
		// Missing renderers are skipped, so any of the three renderer slots may be left empty.
		if ((bool)theRenderer)
		{
			if (animalQualityLevel.furMesh != null && applyMesh)
			{
				// Only skinned renderers can take a mesh here; any other renderer logs an error
				// and still goes on to the material step.
				if (theRenderer is SkinnedMeshRenderer)
				{
					(theRenderer as SkinnedMeshRenderer).sharedMesh = animalQualityLevel.furMesh;
				}
				else
				{
					Debug.LogError("Attempting to apply a mesh to a regular renderer on: " + base.name);
				}
			}
			if (animalQualityLevel.furMaterial != null)
			{
				if (ignoreTextureAndColorOnMaterial)
				{
					// Reading material gives this renderer its own material instance, so the
					// changes below do not alter the shared asset.
					Texture mainTexture = theRenderer.material.mainTexture;
					Color color = theRenderer.material.color;
					theRenderer.material = animalQualityLevel.furMaterial;
					theRenderer.material.mainTexture = mainTexture;
					theRenderer.material.color = color;
				}
				else
				{
					theRenderer.material = animalQualityLevel.furMaterial;
				}
			}
			if (animalQualityLevel.furShaderName != string.Empty)
			{
				// The shader lookup runs after any material swap, so it applies to the new
				// material.
				theRenderer.material.shader = Shader.Find(animalQualityLevel.furShaderName);
			}
		}
	}
}
