/// <summary>
/// The stage of the final journey's rendezvous dialog.
/// </summary>
public enum RendezvousDialogProgression
{
    None,
    FetchFamily,
    Howl,
    Over
}
