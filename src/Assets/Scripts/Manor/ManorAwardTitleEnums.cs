// Title types of the manor titles (Title.m_type, ManorModel.GetTitleList)
public enum ManorTitleType
{
    /// <summary>
    /// Normal is 0, the default for an unset ManorTitleType.
    /// </summary>
    Normal = 0,
    Loyola = 1,
    Traitor = 2,
}

// Pages of the manor award title window
public enum ManorTitlePageState
{
    /// <summary>
    /// TitlePage is 1 and HonorPage 0, so a default ManorTitlePageState is HonorPage.
    /// </summary>
    TitlePage = 1,
    HonorPage = 0,
}

// Tabs of the PlayerInfo window ("status")
public enum PlayerInfoStatus
{
    PlayerInfoAttack = 1,
}
