// Troop types of UiUtil.SetTroopType: the city wall's.
public enum ETroopType
{
	/// <summary>
	/// Value 5 is passed to UiUtil.SetTroopType as the city wall's troop type.
	/// </summary>
	TROOP_CITYWALL = 5,
}
