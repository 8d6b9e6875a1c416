/*
 * Base view for scene UI: on first enable, it binds m_trans to its own transform and builds the
 * widget container around it.
 */
using UnityEngine;

///<summary>
/// 主场景界面的基类视图
///</summary>
public abstract class SceneBaseView : BaseView {

    public TransContainer m_ui_container;

    public virtual void OnEnable()
    {
        if (m_trans == null)
        {
            m_trans = transform;
            m_ui_container = new TransContainer(m_trans);
        }
    }
}
