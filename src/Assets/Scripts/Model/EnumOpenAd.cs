// Whether an ad of the IAP config opens.
public enum EnumOpenAd
{
    /// <summary>
    /// Zero, so a field left at its default value reads as NO.
    /// </summary>
    NO = 0,
}
