/*
 * Form is an empty component. FormParam reports its GameObject's name as a key and, as its value,
 * the text of a UIInput on it or, if there is none, its label text.
 */
using UnityEngine;

public class Form : MonoBehaviour
{
}

public class FormParam : MonoBehaviour
{
    Transform m_trans;

    //获得Param的Value
    public string ParamValue()
    {
        if (m_trans == null)
        {
            m_trans = transform;
        }

        UIInput ip = m_trans.GetComponent<UIInput>();
        if (ip != null)
        {
            return ip.value;
        }

        string str = UiUtil.GetLabel(m_trans);

        return str;
    }

    //获得Param的Key
    public string ParamKey()
    {
        if (m_trans == null)
        {
            m_trans = transform;
        }

        return m_trans.name;
    }
}
