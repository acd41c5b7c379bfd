/// <summary>
/// Holds string constants used as message identifiers. Each value is "Game_" followed by the
/// constant's own name, so a constant and its value can be matched directly.
/// </summary>
public class MessageID
{
    /// <summary>
    /// Constants come in pairs, and the second of each pair ends in Num; for the first two topics,
    /// the first member has no suffix, and for the others it ends in People.
    /// </summary>
    public const string jiankang = "Game_jiankang";
    public const string jiankangNum = "Game_jiankangNum";

    public const string kaiping = "Game_kaiping";
    public const string kaipingNum = "Game_kaipingNum";

    public const string OpenShopPeople = "Game_OpenShopPeople";
    public const string OpenShopNum = "Game_OpenShopNum";

    public const string OpenMissionPeople = "Game_OpenMissionPeople";
    public const string OpenMissionNum = "Game_OpenMissionNum";

    public const string OpenBuildPeople = "Game_OpenBuildPeople";
    public const string OpenBuildNum = "Game_OpenBuildNum";

    public const string OpenBackPagPeople = "Game_OpenBackPagPeople";
    public const string OpenBackPagNum = "Game_OpenBackPagNum";

    public const string OpenDeadPeople = "Game_OpenDeadPeople";
    public const string OpenDeadNum = "Game_OpenDeadNum";

    public const string OpenTutorialPeople = "Game_OpenTutorialPeople";
    public const string OpenTutorialNum = "Game_OpenTutorialNum";

    public const string OpenMissionCompletedPeople = "Game_OpenMissionCompletedPeople";
    public const string OpenMissionCompletedNum = "Game_OpenMissionCompletedNum";
}
