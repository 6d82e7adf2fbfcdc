using UnityEngine;


public class TextureCounter:MonoBehaviour
{
	// Example script that can be attached to a GameObject
	public void Update()
	{
		// Find all textures
		Texture2D[] textures = FindObjectsOfType<Texture2D>();
		// Searches every loaded texture each frame, which is heavy.
		print("Number of textures: " + textures.Length);
	}
}
