// "type" of the mail write window (MAIL_SEND_TYPE numbers): a mail to a player, by name and uid.
public enum E_MailBelongType
{
    /// <summary>
    /// Takes its value from MAIL_SEND_TYPE.PLAYER_TO_PLAYERS, so the two always stay equal.
    /// </summary>
    MAIL_TUTORIAL = MAIL_SEND_TYPE.PLAYER_TO_PLAYERS,
}
