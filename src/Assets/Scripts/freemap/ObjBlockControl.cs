/*
 * Shows a marker over the blocks an object occupies: SetMapBlock caches and activates its
 * transform, which SetColor then needs to tint the sprite half-transparent and far back.
 */
using UnityEngine;

//所占地块的提示
public class ObjBlockControl : FreeCellControl
{
    private Transform m_trans;

    public override void SetMapBlock()
    {
        if(m_trans == null)
        {
            m_trans = this.transform;
        }
        if (!m_trans.gameObject.activeSelf)
        {
            m_trans.SetActive(true);
        }
        
    }

    public void SetColor(Color color)
    {
        SpriteRenderer sr = m_trans.GetOneWidget<SpriteRenderer>();
        if(sr != null)
        {
            sr.color = new Color(color.r, color.g, color.b, 0.5f);
            sr.sortingOrder = -30000;
        }
    }
}
