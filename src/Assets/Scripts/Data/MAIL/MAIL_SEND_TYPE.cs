/// <summary>
/// Who sends a mail to whom, numbered in declared order from PLAYER_TO_PLAYERS 0 to
/// SUPPORT_TO_PLAYER 5.
/// </summary>
public enum MAIL_SEND_TYPE
{
    PLAYER_TO_PLAYERS = 0, //玩家到玩家
    PLAYER_TO_ALLIANCE,//玩家到联盟
    SYSTEM_TO_PLAYERS,//系统到玩家
    SYSTEM_TO_ALLIANCE,//系统到联盟
    PLAYER_TO_SUPPORT,//联系客服
    SUPPORT_TO_PLAYER,//回复客服
};
