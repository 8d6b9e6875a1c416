/// <summary>
/// Lazily builds one shared instance on first Instance access; Init makes sure the object from
/// Manager.GetManagerObj carries a PluginMsgHandler component, adding one only when absent, so
/// repeated Init calls add no duplicates.
/// </summary>
public class ThreePartModel
{
    static private ThreePartModel m_instance;

    public ThreePartModel()
    {
    }
#region property
    static public ThreePartModel Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new ThreePartModel();
            }
            return m_instance;
        }
    }
#endregion
#region function
    public void Init()
    {
        if (Manager.GetManagerObj().GetComponent<PluginMsgHandler>() == null)
        {
            Manager.GetManagerObj().AddComponent<PluginMsgHandler>();
        }
    }
#endregion
}
