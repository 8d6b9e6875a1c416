// "button_num" of the Error window.
public enum Enum_Button_Num
{
	/// <summary>
	/// The value is the button count itself, so casting to int gives 2.
	/// </summary>
	TWO_BUTTON = 2,
}
