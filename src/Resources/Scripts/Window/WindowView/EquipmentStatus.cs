// Status of an equipment of the server (SvrEquipment.m_status).
public class EquipmentStatus
{
	/// <summary>
	/// eqs_wear is the status value compared with SvrEquipment.m_status.
	/// </summary>
	public const int eqs_wear = 2;
}
