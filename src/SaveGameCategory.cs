/// <summary>
/// Saved as an int in wolf files and synced files, so the order must not change. Each names a save
/// sub-folder: Wolves, SinglePlayer, MultiplayerOpen and MultiplayerPrivate.
/// </summary>
public enum SaveGameCategory
{
    WolfData,
    SinglePlayer,
    MultiplayerOpen,
    MultiplayerPrivate
}
