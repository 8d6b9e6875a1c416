// "button_num" of the Error window.
public enum ButtonNumType
{
    /// <summary>
    /// Value 2 is the button count passed as button_num.
    /// </summary>
    DOUBLE_BUTTON = 2,
}
