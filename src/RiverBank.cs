/// <summary>
/// Which side of the Slough Creek river a creature is on, or Water while it is in the river. None means
/// not set.
/// </summary>
public enum RiverBank
{
    None,
    North,
    SouthEast,
    SouthWest,
    Water
}
