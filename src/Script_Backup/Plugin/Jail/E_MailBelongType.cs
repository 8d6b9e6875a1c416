// "type" of the mail write window (MAIL_SEND_TYPE numbers): a mail to support about the tutorial.
public enum E_MailBelongType
{
    MAIL_TUTORIAL = MAIL_SEND_TYPE.PLAYER_TO_SUPPORT,
}
