using UnityEngine;

/// <summary>
/// Holds files descriptors for available save files. This object should be loadable
/// from both local saves and COMBU.
/// </summary>
public class SaveDescriptor
{
    private string saveName;
    private long modified;
    private string path;
    /// <summary>
    /// Both Combu ids stay 0 unless assigned.
    /// </summary>
    private long combuId;
    private long combuUserId;
    public bool isCattleRanchAutosave;
    
    /// <summary>
    /// Descriptors count as single-player saves until Category is set.
    /// </summary>
    private SaveGameCategory category = SaveGameCategory.SinglePlayer;
    
    public SaveDescriptor()
    {
    }
    
    public string SaveName
    {
        get
        {
            return saveName;
        }
        set
        {
            saveName = value;
        }
    }
    
    public SaveGameCategory Category
    {
        get
        {
            return category;
        }
        set
        {
            category = value;
        }
    }
    public long Modified
    {
        get
        {
            return modified;
        }
        set 
        {
            modified = value;
        }
    }
    
    public string Path
    {
        get
        {
            return path;
        }
        set
        {
            path = value;
        }
    }

    public string PrettyName
    {
        get
        {
            // ".wolfquest" must be stripped before ".wolf", or "Den.wolfquest" would become
            // "Denquest". Replace removes every occurrence, not only a trailing one, and throws if
            // SaveName is null.
            return SaveName.Replace(".wolfquest", string.Empty).Replace(".wolf", string.Empty);
        }

        private set
        {
        }
    }

    /// <summary>
    /// Combu id (for combu published save files)
    /// </summary>
    public long CombuId
    {
        get
        {
            return combuId;
        }
        set
        {
            combuId = value;
        }
    }
    
    /// <summary>
    /// Combu user id (for combu published save files)
    /// </summary>
    public long CombuUserId
    {
        get
        {
            return combuUserId;
        }
        set
        {
            combuUserId = value;
        }
    }
}
