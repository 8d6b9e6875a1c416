/*
 * Names only texture number 0; other numbers remain bare values of the enum.
 */
namespace PldMap
{
    // Texture number of a tile's main asset ("<server_type>-<tile_type>-<texture_id>"); NONE until the tile's type gives one.
    public enum TILE_TEXTURE
    {
        NONE = 0,
    }
}
