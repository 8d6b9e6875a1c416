/*
 * Keeps a static, case-insensitive set of asset names marked for debug loading. AddDebugAsset
 * stores each name lower-cased, and IsDebugAsset lower-cases its argument before the lookup.
 */
using System.Collections.Generic;

// Assets a developer loads from the project instead of the server (only when Const.IS_ASSETS_RELEASE is off).
public class DebugDynamicAsset
{
    private static HashSet<string> m_debug_asset_set = new HashSet<string>();

    public static void AddDebugAsset(string asset_name)
    {
        m_debug_asset_set.Add(asset_name.ToLower());
    }

    public static bool IsDebugAsset(string asset_name)
    {
        // Null or empty names are never debug assets. AddDebugAsset, by contrast, needs a non-null
        // name.
        return !string.IsNullOrEmpty(asset_name) && m_debug_asset_set.Contains(asset_name.ToLower());
    }
}
