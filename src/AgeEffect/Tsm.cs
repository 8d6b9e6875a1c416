// Statistics of the asset downloads
public static class Tsm
{
    public static class StatisEnum
    {
        // why an asset is downloaded, also its download priority (AssetUpdateManager.TryDownLoadAsset)
        public static class download_reason_e
        {
            /// <summary>
            /// A const int, not an enum member, so it passes as a plain int without a cast.
            /// </summary>
            public const int module11_pre_asset = 11;
        }
    }
}
