/*
 * Captures a 10 by 10 grid of screenshots while moving a camera over the terrain. Start runs as a
 * coroutine, writing one folder per row and waiting between shots so each capture finishes.
 */
using UnityEngine;
using System.Collections;

public class TreeShadowScreenshots : MonoBehaviour
{
	private GameObject cam;
	private string foldername;
	private string path = "";
	public string baseName = "WolfQuest_Tree_Shadow_Tile";
	public string folder = "Tree_Shadow_Tiles";
	private string filename = "";

    public IEnumerator Start()
    {
		(FindObjectOfType(typeof(Terrain)) as Terrain).treeMaximumFullLODCount = 1000;
		cam = GameObject.Find("The Camera");
		baseName = path + baseName + "_";
		
		print ("Starting tile set");
		
		for (int row = 0; row < 10; row++)
		{
			foldername = folder + "_row" + row;
			System.IO.Directory.CreateDirectory(foldername);
			
			for (int col = 0; col < 10; col++)
			{
				// Tiles are 200 units apart, centred at 100, 300 up to 1900; the height comes from
				// this object's own camera.
				cam.transform.position = new Vector3(100 + (col*200), camera.transform.position.y, 100 + (row*200));
				filename = baseName + "_row" + row + "_column" + col + ".png";
				print ("Tile: " + filename);
				Application.CaptureScreenshot(foldername + "/" + filename);
				// CaptureScreenshot writes at frame end, so the wait keeps the camera still until
				// the file is taken.
				yield return new WaitForSeconds (0.50f);
			}
		}
		
		print ("Tile set finished");
    }
}
