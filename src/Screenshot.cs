/*
 * Saves single numbered PNG screenshots, starting from 1, into the parent of the save folder when
 * the Screenshot button or the 1 key is pressed. When recording is enabled, hotKey toggles capture
 * of every frame at a fixed capture rate into a new numbered folder.
 */
using System;
using System.IO;
using UnityEngine;

public class Screenshot : MonoBehaviour
{
	public bool enableScreenRecording;
	public string baseName = "WolfQuest_Screenshot";
	public string folder = "Screen_Capture_Folder";
	public int frameRate = 15;
	public string hotKey = "i";
	private bool isRecording;
	private int frameCounter;
	private int currentCount;
	private string realFolder = string.Empty;
	
	// True default answers our concerns that the user will not be able to capture a screenshot if
	// multiple screen captures were taken during previous play through's.
	public bool startCaptureAtZero = true;
	
	int screenShotCounter = 1;
	string path = string.Empty;
	
	public void Start ()
	{
		string CheckedPath = SaveUtil.SavePath;
		if (CheckedPath != null) {
			path = CheckedPath;
		}
		char d = Path.DirectorySeparatorChar;
		string s = d.ToString();
		// Searching from Length−2 skips a trailing separator. For example, "/a/b/" becomes "/a/".
		path =  path.Substring(0, path.LastIndexOf(s, path.Length-2)) + s ; // need this last "/" to mark current directory in recording
		
		baseName = path + baseName + "_";
		
		if (enableScreenRecording) {
			Time.captureFramerate = frameRate;
			realFolder = path + folder;
			bool dirDoesNotExist = true;
			// Tries the folder name on its own, then with 1, 2 and so on after it, and creates the
			// first one that is missing.
			for (int i = 1; dirDoesNotExist; ++i) {
				if (Directory.Exists(realFolder)) {
					realFolder = path + folder + i;
				}
				else {
					Directory.CreateDirectory(realFolder);
					dirDoesNotExist = false;
				}
			}
			realFolder = realFolder + "/";
		}
	}
 
	public void Update ()
	{
		if (Input.GetButtonDown("Screenshot") ||
			Input.GetKeyDown(KeyCode.Alpha1)) {
			// While recording, single screenshots are ignored. The return skips that frame's
			// recorded capture.
			if (!isRecording) {
				Application.CaptureScreenshot(baseName + screenShotCounter +".png");
				screenShotCounter++;
				return;
			}
		}
		if (enableScreenRecording) {
			if (Input.GetKeyUp(hotKey)) {
				isRecording = !isRecording;
			}
		}
		
		if (isRecording) {
			int thisFrameNumber;
			if (startCaptureAtZero) {
				// Counts from 0 with frameCounter instead of using the game's total frame count.
				thisFrameNumber = frameCounter++;
			}
			else {
				thisFrameNumber = Time.frameCount;
			}
			
			currentCount = thisFrameNumber;
			// D04 zero-pads the number, so frame 7 becomes "0007 shot.png".
			string name = string.Format("{0}/{1:D04} shot.png", realFolder, currentCount);
			Application.CaptureScreenshot(name);
		}
	}
}
