// Name, description and icons of an equipment.
public struct EquipmentBasic
{
  /// <summary>
  /// All four strings are null in default(EquipmentBasic) until they are filled.
  /// </summary>
  public string m_name;
  public string m_desc;
  public string m_icon_name;
  public string m_quality_icon;
}
