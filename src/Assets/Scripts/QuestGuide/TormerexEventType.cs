// Quest guide types of the QuestGuide window ("quest_guide_type", as Defines.QuestGuideType)
public static class TormerexEventType
{
    /// <summary>
    /// These are plain int constants rather than enum members, so they compare directly with
    /// integer guide-type values. The numbers jump from 103 to 150.
    /// </summary>
    public const int GUIDE_TYPE_TASK100_BUILD = 100;
    public const int GUIDE_TYPE_TASK101_BUILD_UPGRADE = 101;
    public const int GUIDE_TYPE_TASK102_CLEAN = 102;
    public const int GUIDE_TYPE_TASK103_BUILD_LEVEL01 = 103;
    public const int GUIDE_TYPE_TASK150_UPGRADE_CLICK_BUILD = 150;
    public const int GUIDE_TYPE_TASK151_UPGRADE_CLICK_OTHER = 151;
}
