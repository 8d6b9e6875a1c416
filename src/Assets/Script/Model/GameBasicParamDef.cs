// Ids of basic factors of the player (GameData.GetBasicFactor).
public enum GameBasicParamDef
{
    /// <summary>
    /// Explicit ids, so adding or reordering members never changes 321 or 322.
    /// </summary>
    HERO_MAX_ENERGY_DRAGON = 321,
    IAP_PROMOTE_GEM_NUM = 322,
}
