// Mail types of the mails and reports
public enum MAIL_TYPE
{
    /// <summary>
    /// USER_MAIL is zero, and the two bear mail types sit at adjacent numbers.
    /// </summary>
    USER_MAIL = 0,
    MAIL_TYPE_ATK_BEAR = 43,
    MAIL_TYPE_DEF_BEAR = 44,
}
