// Areas of the city the castle window counts buildings in (DocmBaseData.AREA_ID numbers).
public enum BuildingProperty
{
    /// <summary>
    /// Values equal the AREA_ID numbers, so a cast either way keeps the area.
    /// </summary>
    INSIDE = DocmBaseData.AREA_ID.LIVE,
    OUTSIDE = DocmBaseData.AREA_ID.PRODUCE,
    DEVELOP = DocmBaseData.AREA_ID.LAND_DEC,
    SPECIAL = DocmBaseData.AREA_ID.WATER_DEC,
}
