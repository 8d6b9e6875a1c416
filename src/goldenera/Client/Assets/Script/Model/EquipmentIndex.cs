// Crystal slots of an equipment: from this one (counted from 1) on they take super crystals.
public class EquipmentIndex
{
    /// <summary>
    /// Slots 1 to EQUIP_MAX_INLAY_CRYSTAL take normal crystals; the slot after them is the first
    /// for super crystals.
    /// </summary>
    public const int MAX_NORMAL_CRYSGAL_SLOT = Const.EQUIP_MAX_INLAY_CRYSTAL + 1;
}
