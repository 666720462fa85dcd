/// <summary>
/// Enumerates four quest kinds, ReachLocation through XMustSurvive, as named constants.
/// </summary>
public enum QuestType {
    ReachLocation,
    KillEnemy,
    FindObject,
    XMustSurvive
}
