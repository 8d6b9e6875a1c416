/*
 * Every fifth frame, sends at most one queued exception to Bugly.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuglyReportHelper : MonoBehaviour
{
    void Update()
    {
        if (Time.frameCount % 5 == 0)
        {
            BuglyReportManager.ReportException();
        }
    }
}
