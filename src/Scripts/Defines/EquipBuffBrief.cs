// One buff of an equipment: [id, min, max, time, type] of the table, or [id, num, time, type] of the server.
public struct EquipBuffBrief
{
  /// <summary>
  /// A struct kept in lists, so an element read from a List&lt;EquipBuffBrief&gt; is a copy; a
  /// changed m_cmp_status must be written back to the list.
  /// </summary>
  public int m_id;
  public int m_min_num;
  public int m_max_num;
  public long m_time;
  public int m_type;
  public string m_name;
  public int m_buff_equip_attr;
  public int m_buff_equip_attr_order;
  public int m_display_category;
  // Define.EUp_Down: the change against the equipment worn
  public int m_cmp_status;
}
