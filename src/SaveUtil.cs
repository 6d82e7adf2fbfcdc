using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Utility functions for dealing with saved games.
/// </summary>
public class SaveUtil : MonoBehaviour {
	public delegate void SaveFunc(string sn, bool transitionToSloughCreek, bool isCattleRanchAutosave);
	public static SaveFunc saveCallback;

	/// <summary>
	/// Path Seperation Char to be used on multiple platform
	/// </summary>
	private static string PSC = "/";

    //Pre-sorted file descriptors for one load per game
    private static SaveDescriptor[] wolfDataFiles;
    private static SaveDescriptor[] singlePlayerSaves;
    private static SaveDescriptor[] multiplayerOpenSaves;
    private static SaveDescriptor[] multiplayerPrivateSaves;
    private static bool cacheDirty = true;
    private static List<SaveDescriptor> cachedDescriptors = new List<SaveDescriptor>();

    public static string SavePath
    {
        get
        {
            return GetSavePath(GlobalStated.CurrentSaveCategory);
        }
        private set { }
    }

    /// <summary>
    /// Returns the save path of the application indepedantly from the Game Category.
    /// </summary>
    /// <returns>The Application save path</returns>
    public static string GetBaseSavePath()
    {
        // PSC is reassigned here as a side effect, and GetSavePath appends the category folder
        // with it, so this method must run before any use of PSC.
        string savePath = string.Empty;

        // Seperation char
        PSC = "" + Path.DirectorySeparatorChar;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            savePath = Application.persistentDataPath;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            savePath = Application.persistentDataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            savePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
        else
        {
            //return path for standalone player
            savePath = Environment.GetEnvironmentVariable("HOME");
        }
        // Every category folder sits under the same WolfQuest folder, so the base path always ends
        // with a separator.
        savePath += PSC + "WolfQuest" + PSC;
        return savePath;
    }

    /// <summary>
    /// Returns the folder for one save category and creates it if it is missing, so callers can
    /// list or write files without checking first. A category outside the four cases gets the bare
    /// base folder.
    /// </summary>
    public static string GetSavePath(SaveGameCategory category)
    {
        // This call must come before the switch because it sets PSC, which the category suffixes
        // use.
        string savePath = GetBaseSavePath();

        // Based on the current save category. Use the enum
        // Game types path
        switch (category)
        {
            case SaveGameCategory.WolfData:
                savePath += "Wolves" + PSC;
                break;
            case SaveGameCategory.SinglePlayer:
                savePath += "SinglePlayer" + PSC;
                break;
            case SaveGameCategory.MultiplayerOpen:
                savePath += "MultiplayerOpen" + PSC;
                break;
            case SaveGameCategory.MultiplayerPrivate:
                savePath += "MultiplayerPrivate" + PSC;
                break;
            default:
                break;
        }   // end switch

        // This runs on every call, including each SavePath read, so enumerating a fresh install
        // finds an empty folder instead of throwing.
        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }
        return savePath;
    }


    /// <summary>
    /// Deleting marks the cache dirty so the next list read drops the removed save. A missing file
    /// changes nothing and leaves the cache alone.
    /// </summary>
    public static void Remove(string fileName)
    {
        if (File.Exists(SavePath + fileName))
        {
            File.Delete(SavePath + fileName);
            UpdateCache();
        }
    }

    /// <summary>
    /// Expected to be called every time a save file is written. This function marks the cache dirty, which
    /// triggers a regeneration of the list of save file descriptors.
    /// </summary>
    public static void UpdateCache()
    {
        cacheDirty = true;
    }

    /// <summary>
    /// Populate the cached list of descriptors. This should be done after the cache is marked dirty.
    /// </summary>
    private static void PopulateCache()
    {
        // Rebuilds the descriptor list from disk, so every save file is read once per rebuild.
        if (cachedDescriptors == null)
        {
            cachedDescriptors = new List<SaveDescriptor>();
        }

        // Only the wolf files are read from the Wolves folder. The game folders are read through
        // their wolfquest files.
        cachedDescriptors.Clear();
        AddCategoryToCache(SaveGameCategory.WolfData, "wolf");
        AddCategoryToCache(SaveGameCategory.SinglePlayer, "wolfquest");
        AddCategoryToCache(SaveGameCategory.MultiplayerOpen, "wolfquest");
        AddCategoryToCache(SaveGameCategory.MultiplayerPrivate, "wolfquest");

        // Clearing the per-category arrays forces each array getter to rebuild from this new list,
        // even after another getter has already reset cacheDirty.
        wolfDataFiles = null;
        singlePlayerSaves = null;
        multiplayerOpenSaves = null;
        multiplayerPrivateSaves = null;

        // This runs after all categories are loaded because a renamed wolf must be applied to the
        // game saves that name it.
        FilterWolfNames();
    }

    /// <summary>
    /// For a given save directory and file extension, add all such the save file descriptors to the cache.
    /// </summary>
    /// <param name="category"> Category should be a SaveGameCategoy.WolfData, SaveGameCategory.SinglePlayerSaves, SaveGameCategory.MultiplayerOpen, or SaveGameCategory.MultiplayerPrivate</param>
    /// <param name="extension"> Which extension should be the source for the SaveDescriptors. Allows us to only pull in the wolf file of  SinglePlayer/Multiplayer/Wolf save pairs.</param>
    private static void AddCategoryToCache(SaveGameCategory category, string extension)
    {
        // Directory for save
        string savePath = GetSavePath(category);
        DirectoryInfo saveDirectory = new DirectoryInfo(savePath);

        // Add all save descriptors
        List<FileInfo> decriptorsFileInfo = new List<FileInfo>();

        // An empty folder gives an empty array, so the category just adds nothing.
        FileInfo[] filesFileInfo = saveDirectory.GetFiles("*." + extension);
        Dictionary<FileInfo, string> fileInfoPaths = new Dictionary<FileInfo, string>();
        for (int f = 0; f < filesFileInfo.Length; f++)
        {
            decriptorsFileInfo.Add(filesFileInfo[f]);
            // Keys are the FileInfo instances themselves, so the lookup below works only with the
            // objects from this same GetFiles call.
            fileInfoPaths.Add(filesFileInfo[f], savePath);
        }

        // Convert to file info
        FileInfo[] newDescriptorsList = decriptorsFileInfo.ToArray();

        // Sort by date
        Array.Sort(newDescriptorsList, new CompareFileInfo());

        for (int s = 0; s < newDescriptorsList.Length; s++)
        {
            SaveDescriptor newDescriptor = new SaveDescriptor();
            FileInfo fileInfoTemp = newDescriptorsList[s];
            newDescriptor.SaveName = fileInfoTemp.Name;
            newDescriptor.Path = fileInfoPaths[fileInfoTemp];
            newDescriptor.Category = category;

            bool isCattleRanch;
            // Files that fail to parse are left out of the cache silently and stay on disk.
            if (CanBeLoaded(newDescriptor, out isCattleRanch)) {
               	newDescriptor.isCattleRanchAutosave = isCattleRanch;
                cachedDescriptors.Add(newDescriptor);
            }
        }
    }

    /// <summary>
    /// Inspect each wolf in the existing save files and apply the language filter. If a filtered
    /// wolf name is detected, we update all of the saves that reference that wolf to use the
    /// new name.
    /// </summary>
    private static void FilterWolfNames()
    {
        // ApplyFilteredWolfName changes descriptor fields but never adds or removes list entries,
        // so iterating during the rename does not break the foreach.
        foreach (SaveDescriptor wolfFile in cachedDescriptors)
        {
            if (wolfFile.Category == SaveGameCategory.WolfData)
            {
                string filteredName = Lexicon.FilteredName(wolfFile.PrettyName);
                if (filteredName != wolfFile.PrettyName)
                {
                    ApplyFilteredWolfName(wolfFile, filteredName);
                }
            }
        }
    }

    /// <summary>
    /// Renames the wolf file and every game save that uses the old name. The order matters: the old
    /// file is read first, then deleted, and then written again under the new path.
    /// </summary>
    private static void ApplyFilteredWolfName(SaveDescriptor wolfFile, string filteredName)
    {
        string oldName = wolfFile.PrettyName;
        // Checked against the cached wolf names, so the new name cannot clash with another wolf
        // already on disk.
        string newName = GetUniqueWolfName(filteredName);

        WolfDataFacade wolf = WolfDataFacade.ReadWolf(wolfFile.Path + wolfFile.SaveName);

        // The old file is removed before the write, so if Persist fails the wolf exists only in
        // memory.
        File.Delete(wolfFile.Path + wolfFile.SaveName);
        // Replace changes every occurrence of the old name in the file name, not just the stem.
        wolfFile.SaveName = wolfFile.SaveName.Replace(oldName, newName);
        wolf.wolfFilePath = wolf.wolfFilePath.Replace(oldName, newName);

        // Persist marks the cache dirty, so the list is rebuilt on the next read.
        wolf.Persist(true);  // write it back out. bump the timestamp.

        foreach (SaveDescriptor saveFile in cachedDescriptors)
        {
            if (saveFile.Category != SaveGameCategory.WolfData)
            {
                SaveGameFacade save = SaveGameFacade.ReadSave(saveFile.Path + saveFile.SaveName);
                // Only an exact match on the stored name is renamed.
                if (save.pcData.wolf.name == oldName)
                {
                    save.pcData.wolf.name = newName;
                    save.path = saveFile.Path + saveFile.SaveName;
                    // The path is set explicitly so the save is written back to the file it was
                    // read from.
                    save.Persist(true);  // bump timestamp to force updating of mirrors.
                }
            }
        }
    }

    /// <summary>
    /// Name for a wolf that is not already being used by an existing save. Starts out by finding out
    /// a name that fits within the 11-character length limit, and then appending incrementing integer
    /// suffix.
    /// </summary>
    /// <param name="originalName"></param>
    /// <returns></returns>
    public static string GetUniqueWolfName(string originalName)
    {
        // Suffix 1 means the name is used unchanged, so it may be longer than 11 characters. From
        // 2 on, the name is cut so that name, dash and digits fit in 11. For example,
        // "Shadowfangs" with suffix 2 keeps 9 characters and gives "Shadowfan-2". With suffix 10
        // it keeps 8 and gives "Shadowfa-10".
        int suffixNumber = 1;
        while (true)
        {
            string suffixString = suffixNumber.ToString();
            string newName;
            if (suffixNumber == 1)
            {
                newName = originalName;
            }
            else
            {
                newName = originalName.Substring(0, Mathf.Min(originalName.Length, 11 - suffixString.Length - 1));
                newName += "-" + suffixString;
            }

            bool newNameIsUnique = true;
            foreach (SaveDescriptor saveFile in cachedDescriptors)
            {
                if (saveFile.Category == SaveGameCategory.WolfData && newName == saveFile.PrettyName)
                {
                    newNameIsUnique = false;
                }
            }

            // The candidate must also pass the language filter, because cutting the name or adding
            // a suffix can produce a word the filter changes.
            if (Lexicon.FilteredName(newName) != newName)
            {
                newNameIsUnique = false;
            }

            if (newNameIsUnique)
            {
                return newName;
            }
            suffixNumber++;
        }
    }

	/// <summary>
	/// Check to see if a SaveDescriptor is valid to be loaded. We don't load corrupt saves.
	/// </summary>
	/// <param name="saveDescriptor"></param>
	/// <param name="isCattleRanchAutosave"></param>
	/// <returns></returns>
    private static bool CanBeLoaded(SaveDescriptor saveDescriptor, out bool isCattleRanchAutosave)
    {
		// Set before the try so the out value is defined even when parsing throws.
		isCattleRanchAutosave = false;
        try
        {
            if (saveDescriptor.Category == SaveGameCategory.WolfData)
            {
                WolfDataFacade wolf = WolfDataFacade.ReadWolf(saveDescriptor.Path + saveDescriptor.SaveName);
                // Any missing or non-numeric timestamp or ID makes long.Parse throw, and the catch
                // then reports the file as not loadable.
                saveDescriptor.Modified = long.Parse(wolf.modified);
				saveDescriptor.CombuId = long.Parse(wolf.combuId);
				saveDescriptor.CombuUserId = long.Parse(wolf.combuUserId);
                return wolf != null;
            }

            // A game save that cannot be read, or that has bad numbers, lands in the catch the
            // same way as a bad wolf file.
            SaveGameFacade save = SaveGameFacade.ReadSave(saveDescriptor.Path + saveDescriptor.SaveName);
			isCattleRanchAutosave = save.isCattleRanchAutosave;
            saveDescriptor.Modified = long.Parse(save.modified);
			saveDescriptor.CombuId = long.Parse(save.combuId);
			saveDescriptor.CombuUserId = long.Parse(save.combuUserId);
			// In the limited version, only saves at location 0 are listed.
			return save != null && !(GameVariantManager.IsLimitedVersion() && save.locationIndex != 0);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// The four list getters share one dirty flag. Whichever getter runs first repopulates and
    /// clears the flag. The others then rebuild because PopulateCache set their arrays to null.
    /// </summary>
    public static SaveDescriptor[] WolfDataFiles
    {
        get
        {
            if (wolfDataFiles == null || cacheDirty)
            {
                if (cacheDirty)
                {
                    PopulateCache();
                }

                // First, count how many we will have
                int counter = 0;
                // The list is scanned twice, once to size the array and once to fill it, so the
                // array length always equals the number of matching entries.
                foreach (SaveDescriptor saveDescriptor in cachedDescriptors)
                {
                    if (saveDescriptor.Category == SaveGameCategory.WolfData)
                    {
                        counter++;
                    }
                }
                
				// Initialize the array
                wolfDataFiles = new SaveDescriptor[counter];

                // Now copy the wolves into the array
                counter = 0;
				foreach(SaveDescriptor saveDescriptor in cachedDescriptors)
                {
                    if (saveDescriptor.Category == SaveGameCategory.WolfData)
                    {
                        wolfDataFiles[counter] = saveDescriptor;
                        counter++;
                    }
                }

                // return the new list
                SortByModified(wolfDataFiles);
                cacheDirty = false;
            }

            return wolfDataFiles;
        }
        private set
        {
            wolfDataFiles = value;
        }
    }

    public static SaveDescriptor[] SinglePlayerSaves
    {
        get
        {
            if (singlePlayerSaves == null || cacheDirty)
            {
                if (cacheDirty)
                {
                    PopulateCache();
                }

				// First, count how many we will have
                int counter = 0;
                foreach (SaveDescriptor saveDescriptor in cachedDescriptors)
                {
                    if (saveDescriptor.Category == SaveGameCategory.SinglePlayer)
                    {
                        counter++;
                    }
                }

				// Initialize the array
                singlePlayerSaves = new SaveDescriptor[counter];

                // Now copy the wolves into the array
                counter = 0;
				foreach(SaveDescriptor saveDescriptor in cachedDescriptors)
                {
                    if (saveDescriptor.Category == SaveGameCategory.SinglePlayer)
                    {
                        singlePlayerSaves[counter] = saveDescriptor;
                        counter++;
                    }
                }

				// return the new list
                SortByModified(singlePlayerSaves);
                cacheDirty = false;
            }
            return singlePlayerSaves;
        }
        private set
        {
            singlePlayerSaves = value;
        }
    }

    public static SaveDescriptor[] MultiplayerOpenSaves
    {
        get
        {
            if (multiplayerOpenSaves == null || cacheDirty)
            {
                if (cacheDirty)
                {
                    PopulateCache();
                }

				// First, count how many we will have
                int counter = 0;
                foreach (SaveDescriptor saveDescriptor in cachedDescriptors)
                {
                    if (saveDescriptor.Category == SaveGameCategory.MultiplayerOpen)
                    {
                        counter++;
                    }
                }

				// Initialize the array
                multiplayerOpenSaves = new SaveDescriptor[counter];

                // Now copy the wolves into the array
                counter = 0;
                foreach (SaveDescriptor saveDescriptor in cachedDescriptors)
                {
                    if (saveDescriptor.Category == SaveGameCategory.MultiplayerOpen)
                    {
                        multiplayerOpenSaves[counter] = saveDescriptor;
                        counter++;
                    }
                }

				// return the new list
                SortByModified(multiplayerOpenSaves);
                cacheDirty = false;
            }

            return multiplayerOpenSaves;
        }
        private set
        {
            multiplayerOpenSaves = value;
        }
    }

    public static SaveDescriptor[] MultiplayerPrivateSaves
    {
        get
        {
            if (multiplayerPrivateSaves == null || cacheDirty)
            {
                if (cacheDirty)
                {
                    PopulateCache();
                }

				// First, count how many we will have
                int counter = 0;
                foreach (SaveDescriptor saveDescriptor in cachedDescriptors)
                {
                    if (saveDescriptor.Category == SaveGameCategory.MultiplayerPrivate)
                    {
                        counter++;
                    }
                }

                // Initialize the array
                multiplayerPrivateSaves = new SaveDescriptor[counter];

                // Now copy the wolves into the array
                counter = 0;
                foreach (SaveDescriptor saveDescriptor in cachedDescriptors)
                {
                    if (saveDescriptor.Category == SaveGameCategory.MultiplayerPrivate)
                    {
                        multiplayerPrivateSaves[counter] = saveDescriptor;
                        counter++;
                    }
                }

				// return the new list
                SortByModified(multiplayerPrivateSaves);
                cacheDirty = false;
            }

            return multiplayerPrivateSaves;
        }
        private set
        {
            multiplayerPrivateSaves = value;
        }
    }

    /// <summary>
    /// The sort is in place and descending by Modified, so index 0 is the most recent save.
    /// </summary>
    private static void SortByModified(SaveDescriptor[] saveDescriptors)
    {
        Array.Sort(saveDescriptors, delegate(SaveDescriptor saveDescriptor1, SaveDescriptor saveDescriptor2)
        {
            // Sort from most recently modified to least recently modified so
            // the most recently modified will end up at the top of the displayed
            // list in the load game/resume game screens.
            return saveDescriptor2.Modified.CompareTo(saveDescriptor1.Modified);
        });
    }

    /// <summary>
    /// Quick load Executor to be used in Quick save
    /// </summary>
    /// <param name="saveName"></param>
    /// <returns></returns>
    public static IEnumerator LoadSaveWithName(string saveName)
    {
        // This rebuilds the cache from disk unconditionally, so a save written just before is
        // found even if the cache was not marked dirty.
        PopulateCache();
        SaveDescriptor[] SinglePlayerSave = SinglePlayerSaves;
        SaveDescriptor lastSave = null;
        

        // If several entries match, the last one in Modified order wins.
        foreach (SaveDescriptor sd in SinglePlayerSave)
        {
			if (sd.SaveName == saveName)
			{
				lastSave = sd;
			}
        }

		// When nothing matches, this only logs. A null descriptor is still passed to
		// Loader.InitEp2.
		if (lastSave == null)
		{
			foreach (SaveDescriptor sd in SinglePlayerSave)
			{
                Debug.Log(sd.SaveName);
			}
			Debug.LogError("Couldn't find last save!");
		}

		Loader.InitEp2(lastSave);
		Loader.LoadLevel(2);
		yield return 0;
    }

    /// <summary>
    /// Setting the arrays to null does not mark the cache dirty, so the getters rebuild them from
    /// the current descriptor list without re-reading the disk.
    /// </summary>
    public static void Init(bool advanceTimeOfDay)
    {
        //Clear Caches
        WolfDataFiles = null;
        SinglePlayerSaves = null;
        MultiplayerOpenSaves = null;
        MultiplayerPrivateSaves = null;
  
        // Time of day advances only when a level other than index 0 is loaded.
        if (Application.loadedLevel > 0)
        {
            if (advanceTimeOfDay)
            {
                int todIdx = PlayerRest.TODIndex;
                PlayerRest.AdvanceTimeOfDay(todIdx, true);
            }
        }

    }

    public static void SaveEpisode2(string n, bool isCattleRanchAutosave)
    {
		// saveCallback must be assigned before this is called. The Slough Creek transition flag is
		// always false here.
		saveCallback(n, false, isCattleRanchAutosave);
    }

    /// <summary>
    /// Public access to the cached save game descriptors. This might call
    /// PopulateCache() if the cache is dirty (requires recomputing the
    /// descriptors) or empty (never computed).
    /// </summary>
    public static List<SaveDescriptor> CachedDescriptors
    {
        get
        {
            // When there are no saves at all, the list stays empty, so every read rescans the
            // disk.
            if (cachedDescriptors.Count == 0 || cacheDirty)
            {
                PopulateCache();
                cacheDirty = false;
            }
            return cachedDescriptors;
        }
        private set { }
    }

    /// <summary>
    /// Orders FileInfo objects by LastWriteTime, newest first. Both arguments must be FileInfo.
    /// </summary>
    public class CompareFileInfo : IComparer
    {
        int IComparer.Compare(System.Object x, System.Object y)
        {
            FileInfo yInfo = (FileInfo)y;
            FileInfo xInfo = (FileInfo)x;
            return System.DateTime.Compare(yInfo.LastWriteTime, xInfo.LastWriteTime);
        }

    }

} // SaveUtil
