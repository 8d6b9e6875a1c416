// Areas of the city a building can be built in (BuildingProperty numbers).
public class CanBuildAreaType
{
    /// <summary>
    /// Each constant is cast from BuildingProperty, so these ints follow that enum and compare with
    /// plain int fields.
    /// </summary>
    public const int CIVIL = (int)BuildingProperty.INSIDE;
    public const int ECONOMIC = (int)BuildingProperty.OUTSIDE;
    public const int DRAGON_ANIMAL = (int)BuildingProperty.DEVELOP;
    public const int SPECIAL = (int)BuildingProperty.SPECIAL;
}
