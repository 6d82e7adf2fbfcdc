/// <summary>
/// Lists eight fixed mission kinds, with None at zero as the default.
/// </summary>
public enum FixedMissionType
{
    None,
    ElkHunt,
    TerritoryChallenge,
    MateEncounter,
    DenDefense,
    Rendezvous,
    CattleRanch,
    ToSloughCreek
}
