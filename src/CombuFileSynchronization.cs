/*
 * Keeps the signed-in player's local save files in step with their files on a Combu server. After
 * login, LoadFilesCoroutine pages in the remote file list and waits for the title GUI. It then
 * checks for files present on only one side, and on a mismatch either pushes straight away (when
 * the server has no files) or asks the player to pull or push. Pull and Push start asynchronous
 * server calls. Two counters track those calls: one blocks automatic pushes from PushNew until
 * work drains, the other drives the "syncing" alert. Each UI action has a uGUI form and an OnGUI
 * fallback.
 */
using Combu;
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class CombuFileSynchronization : MonoBehaviour
{
	public GameObject dialogRoot;
	public UnityEngine.UI.Button pullButton;
	public UnityEngine.UI.Button pushButton;
	public UnityEngine.UI.Button closeButton;
	public GameObject synchingAlert;
	public UnityEngine.UI.Button cancelSynchButton;
	
	//OnGUI version
	public float onGUIVersionWidth;
	/// <summary>
	/// Layout sizes for the OnGUI fallback dialog and alert, which are used instead of dialogRoot
	/// when the main menu is not showing.
	/// </summary>
	public float onGUIVersionHeight;
	public float onGUISpaceOnTop;
	public float onGUIButtonWidth;
	public float onGUIButtonHeight;
	public float onGUILeftButtonGap;
	public float onGUIGapAboveCancel;
	public float onGUISynchAlertWidth;
	public float onGUISynchAlertTop;
	public float onGUISynchAlertHeight;
	public float onGUISynchAlertSpaceOnTop;
	public float onGUISynchAlertSpaceBetween;
	
	private Splash splash;
	private CombuAccountRoot accountRoot;
	private List<UserFile> combuFiles;
	/// <summary>
	/// In-flight server operations; PushNewCoroutine waits until this drops to zero before pushing.
	/// </summary>
	private int activeOperationsCount;
	/// <summary>
	/// Operations that should keep the syncing alert visible; LateUpdate shows the alert while this
	/// is above zero. Pushes with showSynchingAlert false skip it, so they run without an alert.
	/// </summary>
	private int reasonsForSynchAlert;
	/// <summary>
	/// Blocks PushNew while the file list is loading or while an unresolved mismatch waits for the
	/// player; Pull and Push clear it, Close leaves it as is.
	/// </summary>
	private bool pushesLocked;
	private bool differenceFound;
	/// <summary>
	/// Set by OnTitleGUIShown; the mismatch check and dialog wait for it.
	/// </summary>
	private bool titleGUIShown;
	private bool showOnGUIVersion;
	private bool showOnGUISynchAlert;
	
	public void Awake()
	{
		splash = FindObjectOfType< Splash >();
		accountRoot = FindObjectOfType< CombuAccountRoot >();
		SetupEvents();
		activeOperationsCount = 0;
		reasonsForSynchAlert = 0;
	}
	
	private void SetupEvents()
	{
		pullButton.onClick.AddListener(Pull);
		pushButton.onClick.AddListener( () => { Push(true, true); } );
		closeButton.onClick.AddListener(Close);
	}
	
	public void Start ()
	{
		dialogRoot.SetActive(false);
		showOnGUIVersion = false;
		showOnGUISynchAlert = false;
		splash.SetLocalNameFiltering();
	}
	
	public void OnLogin ()
	{
		pushesLocked = false;
		// A disabled component skips loading, so combuFiles stays as it was and no mismatch check
		// runs.
		if( enabled ) StartCoroutine( LoadFilesCoroutine() );
	}
	
	public void OnTitleGUIShown ()
	{
		titleGUIShown = true;
	}

	public void OnLogout ()
	{
		combuFiles = null;
	}

	/// <summary>
	/// Pages through the user's remote files 100 at a time, blocking pushes until done; on any page
	/// error it unlocks and stops without comparing.
	/// </summary>
	IEnumerator LoadFilesCoroutine ()
	{
		combuFiles = new List<UserFile>();
		pushesLocked = true;

		bool allLoaded = false;
		bool gotError = false;
		synchingAlert.SetActive(true);
		int iteration = 0;
		while( !allLoaded && !gotError )
		{
			bool loadingCombuFile = true;
			activeOperationsCount++;
			reasonsForSynchAlert++;
			// Page numbers start at 1. A page shorter than 100 ends the loop: with 250 files,
			// pages 1, 2, 3 return 100, 100, 50 and the third stops it; with 200 files a third,
			// empty page is needed to stop.
			UserFile.Load(CombuManager.localUser.id, false, iteration + 1, 100, (files, resultsCount, pagesCount, error) =>
				{
					activeOperationsCount--;
					reasonsForSynchAlert--;
					loadingCombuFile = false;
					iteration++;
					if( string.IsNullOrEmpty(error) )
					{
						combuFiles.AddRange(files);
						if( files.Length < 100 )
						{
							allLoaded = true;
						}
					}
					else
					{
						Debug.LogError("Error downloading combu file: " + error);
						gotError = true;
					}
				});

			// The callback clears this flag, so each page is requested only after the previous one
			// answers.
			while( loadingCombuFile )
			{
				yield return null;
			}
		}

		if( gotError )
		{
			pushesLocked = false;
			yield break;
		}

		while( !Lexicon.BadIsLoaded )
		{
			yield return null;
		}

		differenceFound = false;

		while( !titleGUIShown )
		{
			yield return null;
		}

		yield return StartCoroutine( CheckForDifferencesCoroutine() );
		// Automatic pushes stay locked only if a mismatch was found.
		pushesLocked = differenceFound;

		if( differenceFound )
		{
			// An empty server with local files is treated as a first upload and pushed without
			// asking; the alert is shown and pushes unlock.
			if( combuFiles.Count == 0 )
			{
				Push(false, true);
			}
			else
			{
				pushesLocked = true;

				// The uGUI dialog is used over the main menu; elsewhere the OnGUI window is opened
				// once WindowManager is free.
				if( splash.IsShowingMainMenu() )
				{
					dialogRoot.SetActive(true);
					splash.ToggleGUI(false);
				}
				else
				{
					StartCoroutine( OpenOnGUIVersion() );
				}
			}
		}
	}

	/// <summary>
	/// Marks a difference when a remote file has no local match or a local file has no remote
	/// match; file contents are never compared. It yields only yield break, so it finishes in the
	/// frame it starts.
	/// </summary>
	IEnumerator CheckForDifferencesCoroutine ()
	{
		foreach( UserFile combuFile in combuFiles )
		{
			SaveDescriptor localFile = GetLocalFile(combuFile);
			if( localFile == null )
			{
				differenceFound = true;
				yield break;
			}
		}

		foreach( SaveDescriptor localFile in SaveUtil.CachedDescriptors )
		{
			UserFile combuFile = GetCombuFile(localFile);
			if( combuFile == null )
			{
				differenceFound = true;
				break;
			}
		}
	}

	/// <summary>
	/// Matches by Combu id and by the owner id stored in the descriptor, so local files saved under
	/// another account never match and count as local-only; with no local user nothing matches.
	/// </summary>
	SaveDescriptor GetLocalFile (UserFile combuFile)
	{
		long combuFileId = combuFile.id;

		foreach( SaveDescriptor localFile in SaveUtil.CachedDescriptors )
		{
			if( localFile.CombuId == combuFileId && CombuManager.localUser != null && localFile.CombuUserId == CombuManager.localUser.idLong )
			{
				return localFile;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Reverse lookup using the same id and owner test as GetLocalFile, searched over the loaded
	/// remote list.
	/// </summary>
	UserFile GetCombuFile (SaveDescriptor localFile)
	{
		foreach( UserFile combuFile in combuFiles )
		{
			if( combuFile.id == localFile.CombuId && CombuManager.localUser != null && localFile.CombuUserId == CombuManager.localUser.idLong )
			{
				return combuFile;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Copies the four save categories into a folder named by the current date and time, with path
	/// separators and colons replaced by underscores, so a time such as "5:07 PM" becomes "5_07
	/// PM".
	/// </summary>
	void BackUpFiles ()
	{
		string dirChar = Path.DirectorySeparatorChar.ToString();
		string dateString = DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
		dateString = dateString.Replace(dirChar, "_").Replace(":", "_");
		string backupDirectoryPath = SaveUtil.GetBaseSavePath() + dirChar + "Backup_" + dateString + dirChar;
		
		// Two backups in the same minute get the same name; the earlier folder is deleted and
		// replaced.
		if( Directory.Exists(backupDirectoryPath) )
		{
			Directory.Delete(backupDirectoryPath, true);
		}
		Directory.CreateDirectory(backupDirectoryPath);
		DirectoryInfo backupDirectory = new DirectoryInfo(backupDirectoryPath);
		
		BackupDirectory(SaveUtil.GetSavePath(SaveGameCategory.WolfData), backupDirectoryPath, "Wolves" + dirChar);
		BackupDirectory(SaveUtil.GetSavePath(SaveGameCategory.SinglePlayer), backupDirectoryPath, "SinglePlayer" + dirChar);
		BackupDirectory(SaveUtil.GetSavePath(SaveGameCategory.MultiplayerOpen), backupDirectoryPath, "MultiplayerOpen" + dirChar);
		BackupDirectory(SaveUtil.GetSavePath(SaveGameCategory.MultiplayerPrivate), backupDirectoryPath, "MultiplayerPrivate" + dirChar);
	}

	/// <summary>
	/// Copies only the top-level files of the category folder; a missing category folder is skipped
	/// without creating its subfolder.
	/// </summary>
	void BackupDirectory (string originalPath, string backupBasePath, string backupSubdirectoryName)
	{
		DirectoryInfo originalDirectory = new DirectoryInfo(originalPath);
		
		if( !originalDirectory.Exists )
		{
			return;
		}
		
		string subdirectoryPath = backupBasePath + backupSubdirectoryName;
		
		Directory.CreateDirectory(subdirectoryPath);
		DirectoryInfo backupSubdirectory = new DirectoryInfo(subdirectoryPath);

		foreach( FileInfo file in originalDirectory.GetFiles() )
		{
			file.CopyTo(subdirectoryPath + file.Name);
		}
	}
	
	/// <summary>
	/// Makes the device match the server: backs up, deletes local-only files, then downloads
	/// remote-only files. Files present on both sides are left untouched.
	/// </summary>
	void Pull ()
	{
		if( !showOnGUIVersion )
		{
			synchingAlert.SetActive(true);
		}
		else
		{
			showOnGUISynchAlert = true;
		}

		// The backup runs before anything is deleted, so the removed files survive in the backup
		// folder.
		BackUpFiles();
		
		pushesLocked = false;
		dialogRoot.SetActive(false);
		if( !accountRoot.IsOpen() && !showOnGUIVersion )
		{
			splash.ToggleGUI(true);
		}
		CloseOnGUIVersion();

		foreach( SaveDescriptor localFile in SaveUtil.CachedDescriptors )
		{
			UserFile combuFile = GetCombuFile(localFile);
			if( combuFile == null )
			{
				File.Delete(localFile.Path + localFile.SaveName);
			}
		}

		foreach( UserFile combuFile in combuFiles )
		{
			SaveDescriptor localFile = GetLocalFile(combuFile);
			if( localFile == null )
			{
				StartCoroutine( PullFileCoroutine(combuFile, 0) );
			}
		}
		
		// Runs after the deletions; the downloads started above write their files in later frames.
		SaveUtil.UpdateCache();
	}

	/// <summary>
	/// Downloads one remote file and saves it under its category folder, recording the remote id
	/// and owner in the JSON so GetLocalFile matches it afterwards.
	/// </summary>
	IEnumerator PullFileCoroutine (UserFile combuFile, int tries)
	{
		WWW www = new WWW(combuFile.url);
		activeOperationsCount++;
		reasonsForSynchAlert++;
		yield return www;
		activeOperationsCount--;
		reasonsForSynchAlert--;

		if( www.error == null )
		{
			string contents = BytesToString(www.bytes);
			// Text containing neither "Speed" nor "Wolf" is taken as encrypted and transformed
			// before parsing; the same transform is applied again before writing.
			bool encrypted = !contents.Contains("Speed") && !contents.Contains("Wolf");
			if( encrypted )
			{
				contents = Encryption.ApplyXOR(contents);
			}

			Hashtable jsonTable = MiniJsonExtensions.hashtableFromJson(contents);
			if( jsonTable == null )
			{
				yield break;
			}

			jsonTable["Combu Id"] = combuFile.id.ToString();
			jsonTable["Combu User Id"] = CombuManager.localUser.idLong;
			contents = MiniJsonExtensions.friendlyFormatJson(MiniJsonExtensions.toJson(jsonTable));

			if( encrypted )
			{
				contents = Encryption.ApplyXOR(contents);
			}

			string fileName = Convert.ToString(jsonTable["File Name"]);
			// The name must be a bare file name without directory parts, and not "." or "..", so
			// the write stays inside the category folder.
			if( string.IsNullOrEmpty(fileName) || fileName != Path.GetFileName(fileName) || fileName == "." || fileName == ".." )
			{
				Debug.LogError("Error pulling file: invalid file name " + fileName);
				yield break;
			}

			// Category is stored as the integer value of SaveGameCategory, as written by Push.
			File.WriteAllText(SaveUtil.GetSavePath((SaveGameCategory)(Int32.Parse(jsonTable["Category"].ToString()))) + fileName, contents);
		}
		else
		{
			// Only connection and timeout errors retry; tries runs from 0 and retries while under
			// 10, giving at most 11 attempts. Other errors are logged once.
			if( www.error == "couldn't connect to host" || www.error.Contains("timed out") )
			{
				if( tries < 10 )
				{
					StartCoroutine( PullFileCoroutine(combuFile, tries + 1) );
					yield break;
				}
			}

			Debug.LogError("Error pulling file: " + www.error);
		}
	}

	/// <summary>
	/// Entry point for automatic pushes; requests are ignored while signed out or locked.
	/// </summary>
	public void PushNew (bool showSynchingAlert = true)
	{
		if( CombuManager.localUser != null && CombuManager.localUser.authenticated && !pushesLocked )
		{
			StartCoroutine( PushNewCoroutine(showSynchingAlert) );
		}
	}

	/// <summary>
	/// Waits for running loads, pulls or pushes to finish, then checks the lock again because a
	/// load may have set it meanwhile.
	/// </summary>
	IEnumerator PushNewCoroutine (bool showSynchingAlert)
	{
		while( activeOperationsCount > 0 )
		{
			yield return null;
		}
		
		if( pushesLocked )
		{
			yield break;
		}
		
		Push(false, showSynchingAlert);
	}

	/// <summary>
	/// Makes the server match the device: deletes remote-only files, uploads local-only files as
	/// new files and re-uploads files present on both sides.
	/// </summary>
	void Push (bool initiatedFromGUI, bool showSynchingAlert)
	{
		if( !showOnGUIVersion )
		{
			synchingAlert.SetActive(true);
		}
		else
		{
			showOnGUISynchAlert = true;
		}
		
		pushesLocked = false;
		dialogRoot.SetActive(false);
		// Only pushes started from a dialog button restore the splash GUI; automatic pushes leave
		// it alone.
		if( initiatedFromGUI && splash != null && !accountRoot.IsOpen() && !showOnGUIVersion )
		{
			splash.ToggleGUI(true);
		}
		CloseOnGUIVersion();

		foreach( UserFile combuFile in combuFiles )
		{
			SaveDescriptor localFile = GetLocalFile(combuFile);
			if( localFile == null )
			{
				long combuFileId = combuFile.id;
				activeOperationsCount++;
				if( showSynchingAlert )
				{
					reasonsForSynchAlert++;
				}
				UserFile.Delete(combuFileId, (success, error) =>
					{
						activeOperationsCount--;
						if( showSynchingAlert )
						{
							reasonsForSynchAlert--;
						}
						if( success )
						{
							// The list is updated only after the server confirms the delete.
							RemoveCombuFile(combuFileId);
						}
						else
						{
							Debug.LogError("Error deleting user file: " + error);
						}
					});
			}
		}

		foreach( SaveDescriptor localFile in SaveUtil.CachedDescriptors )
		{
			UserFile combuFile = GetCombuFile(localFile);
			if( combuFile == null )
			{
				string localFilePath = localFile.Path + localFile.SaveName;
				string localFileContents = File.ReadAllText(localFilePath);
				bool encrypted = !localFileContents.Contains("Speed") && !localFileContents.Contains("Wolf");
				if( encrypted )
				{
					localFileContents = Encryption.ApplyXOR(localFileContents);
				}
				
				Hashtable localFileTable = MiniJsonExtensions.hashtableFromJson(localFileContents);
				if( localFileTable == null )
				{
					continue;
				}
				// The file name and category are added before upload so PullFileCoroutine can
				// rebuild the path on another device.
				localFileTable["File Name"] = localFile.SaveName;
				localFileTable["Category"] = (int)(localFile.Category);
				localFileContents = MiniJsonExtensions.friendlyFormatJson(MiniJsonExtensions.toJson(localFileTable));
				if( encrypted )
				{
					localFileContents = Encryption.ApplyXOR(localFileContents);
				}
				
				combuFile = new UserFile();
				activeOperationsCount++;
				if( showSynchingAlert )
				{
					reasonsForSynchAlert++;
				}
				combuFile.Update(StringToBytes(localFileContents), (success, error) =>
					{
						activeOperationsCount--;
						if( showSynchingAlert )
						{
							reasonsForSynchAlert--;
						}
						if( success )
						{
							// After a successful upload the new remote id and owner are written
							// back into the local file, so the next comparison sees a matching
							// pair.
							localFileTable["Combu Id"] = combuFile.id.ToString();
							localFileTable["Combu User Id"] = CombuManager.localUser.idLong;
							localFileContents = MiniJsonExtensions.friendlyFormatJson(MiniJsonExtensions.toJson(localFileTable));
							if( encrypted )
							{
								localFileContents = Encryption.ApplyXOR(localFileContents);
							}
							File.WriteAllText(localFilePath, localFileContents);
							combuFiles.Add(combuFile);
						}
						else
						{
							Debug.LogError("Error updating new user file: " + error);
						}
					});
			}
			else
			{
				activeOperationsCount++;
				if( showSynchingAlert )
				{
					reasonsForSynchAlert++;
				}
				// Files present on both sides are uploaded as raw file text, so the stored id
				// fields go up unchanged.
				combuFile.Update(StringToBytes(File.ReadAllText(localFile.Path + localFile.SaveName)), (success, error) =>
					{
						activeOperationsCount--;
						if( showSynchingAlert )
						{
							reasonsForSynchAlert--;
						}
						if( success )
						{
						}
						else
						{
							Debug.LogError("Error updating existing user file: " + error);
						}
					});
			}
		}
	}

	void RemoveCombuFile (long id)
	{
		for( int i = 0; i < combuFiles.Count; ++i )
		{
			if( combuFiles[i].id == id )
			{
				combuFiles.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Copies the string's UTF-16 code units directly, two bytes per char: "ab" becomes 4 bytes.
	/// BytesToString reverses it.
	/// </summary>
	static byte[] StringToBytes (string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}

	static string BytesToString (byte[] bytes)
	{
		char[] chars = new char[bytes.Length / sizeof(char)];
		System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
		return new string(chars);
	}
	
	/// <summary>
	/// When the OnGUI alert is active, the uGUI alert is left alone and the OnGUI flag turns itself
	/// off once the count reaches zero.
	/// </summary>
	public void LateUpdate ()
	{
		if( !showOnGUISynchAlert )
		{
			synchingAlert.SetActive( reasonsForSynchAlert > 0 );
		}
		else
		{
			showOnGUISynchAlert = reasonsForSynchAlert > 0;
		}
	}
	
	/// <summary>
	/// Dismisses the dialog without syncing; pushesLocked stays set.
	/// </summary>
	void Close ()
	{
		dialogRoot.SetActive(false);
		if( !accountRoot.IsOpen() && !showOnGUIVersion )
		{
			splash.ToggleGUI(true);
		}
		CloseOnGUIVersion();
	}
	
	public void OnGUI ()
	{
		if( showOnGUIVersion )
		{
			GUI.matrix = GUIScaleManager.GetMatrix(true, false);
			GUI.skin = GUIScaleManager.GetSkin();
			
			// Centres the window in scaled GUI space: a GUI width of 1280 and window width of 800
			// gives x = 240.
			Rect rect = new Rect((GUIScaleManager.GetGUIWidth(true, false) - onGUIVersionWidth) / 2, (GUIScaleManager.GetGUIHeight(true, false) - onGUIVersionHeight) / 2, onGUIVersionWidth, onGUIVersionHeight);
			// Window ids 321 and 322 tie each window to its draw function, which checks the id it
			// receives.
			GUI.Window(321, rect, OnGUIVersionFunction, "Game File Synch", "window_start_or_load_sp");

			GUI.FocusWindow(321);
			GUI.BringWindowToFront(321);
		}
		
		if( showOnGUISynchAlert )
		{
			GUI.matrix = GUIScaleManager.GetMatrix(true, false);
			GUI.skin = GUIScaleManager.GetSkin();
			
			Rect rect = new Rect((GUIScaleManager.GetGUIWidth(true, false) - onGUISynchAlertWidth) / 2, onGUISynchAlertTop, onGUISynchAlertWidth, onGUISynchAlertHeight);
			GUI.Window(322, rect, OnGUISynchAlertFunction, string.Empty, "box");

			GUI.FocusWindow(322);
			GUI.BringWindowToFront(322);
		}
	}

	/// <summary>
	/// Waits until no other window holds WindowManager, then takes the lock, frees the cursor and
	/// suspends any running mission. CloseOnGUIVersion undoes each step.
	/// </summary>
	IEnumerator OpenOnGUIVersion ()
	{
		while( WindowManager.isLocked )
		{
			yield return null;
		}
		
		showOnGUIVersion = true;
		WindowManager.isLocked = true;
		WindowManager.UnlockCursor();
		
		MissionFSM missionFSM = FindObjectOfType< MissionFSM >();
		if( missionFSM != null )
		{
			missionFSM.RegisterEvent(MissionEvent.SuspendMission);
		}
	}

	void CloseOnGUIVersion ()
	{
		// Acts only when the OnGUI dialog is open, so the lock is released and the mission resumed
		// only after OpenOnGUIVersion took them.
		if( showOnGUIVersion )
		{
			showOnGUIVersion = false;
			WindowManager.isLocked = false;
			WindowManager.RelockCursor();
			
			MissionFSM missionFSM = FindObjectOfType< MissionFSM >();
			if( missionFSM != null )
			{
				missionFSM.RegisterEvent(MissionEvent.ResumeMission);
			}
		}
	}
	
	public void OnGUIVersionFunction (int windowID)
	{
		if( windowID != 321 )
		{
			return;
		}
		
		GUILayout.Space(onGUISpaceOnTop);
		GUILayout.Label("Your wolf and game files are out of sync with the server. What do you want to do?", "label_centered_trebuchet");
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical(GUILayout.Width(onGUIButtonWidth));
		GUILayout.Space(onGUILeftButtonGap);
		if (GUILayout.Button("Pull Files from Server", "button_stretchable", GUILayout.Width(onGUIButtonWidth), GUILayout.Height(onGUIButtonHeight)))
		{
			// Pull and Push close this window themselves through CloseOnGUIVersion.
			Pull();
		}

		GUILayout.Label("(Replacing files on this device)", "label_centered_trebuchet");
		GUILayout.Label("Do this if you have been playing the game on another computer and want to transfer that game data to this computer.", "label_centered_trebuchet");
		GUILayout.Label("Careful! This will replace all the saved game data on this computer.", "label_centered_trebuchet");
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();

		GUILayout.FlexibleSpace();

		GUILayout.BeginVertical("brown_bg", GUILayout.Width(onGUIButtonWidth));
		GUILayout.Label("This is the usual option", "label_centered_trebuchet");
		if (GUILayout.Button("Push Files to Server", "button_stretchable", GUILayout.Width(onGUIButtonWidth), GUILayout.Height(onGUIButtonHeight)))
		{
			Push(true, true);
		}

		GUILayout.Label("(Replacing files on server)", "label_centered_trebuchet");
		GUILayout.Label("Do this if you have been playing the game on this computer want to make sure it's safely stored on the server. Or if you want to transfer your game data to another computer.", "label_centered_trebuchet");
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.Space(onGUIGapAboveCancel);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Cancel"))
		{
			Close();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	public void OnGUISynchAlertFunction (int windowID)
	{
		if( windowID != 322 )
		{
			return;
		}
		
		GUILayout.Space(onGUISynchAlertSpaceOnTop);
		GUILayout.Label("Syncing With Server", "label_centered_curvac_yellow");
		GUILayout.Space(onGUISynchAlertSpaceBetween);
		GUILayout.Label("Please wait a moment...", "label_centered_trebuchet");
	}
}
