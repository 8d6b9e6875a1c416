// Title types of the manor titles (Title.m_type, ManorModel.GetTitleList)
public enum ManorTitleType
{
    Normal = 1,
    Loyola = 2,
    Traitor = 3,
}

// Pages of the manor award title window
public enum ManorTitlePageState
{
    TitlePage = 0,
    HonorPage = 1,
}

// Tabs of the PlayerInfo window ("status")
public enum PlayerInfoStatus
{
    PlayerInfoAttack = 1,
}
