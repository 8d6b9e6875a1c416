/*
 * Every fifth frame, starts a SendRequest coroutine for each request Net reports ready;
 * StopRequest ends every coroutine this component started.
 */
using UnityEngine;

public class NetHelper : MonoBehaviour
{
    NetParam m_net_request;

    public void StopRequest()
    {
        StopAllCoroutines();
    }

    void Update()
    {
        if (Time.frameCount % 5 == 0)
        {
            NetRequest();
        }
    }

    void NetRequest()
    {
        m_net_request = Net.GetRequest();
        while (m_net_request != null)
        {
            StartCoroutine(Net.SendRequest(m_net_request));
            m_net_request = Net.GetRequest();
        }
    }
}
