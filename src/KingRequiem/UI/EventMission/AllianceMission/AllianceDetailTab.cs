// Tabs of the alliance mission window ("tab_state").
public enum AllianceDetailTab
{
    Tab_1 = 0,
}
