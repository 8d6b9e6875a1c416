/*
 * Queues exceptions for sending to Bugly and drains that queue one entry at a time. AddException
 * filters, caps and throttles by exception type under a lock. ReportException, which
 * BuglyReportHelper calls every fifth frame, sends and removes the oldest entry. Init must run
 * first, since it creates the lock object both methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;
using UnityEngine.UI;


public class BuglyReportManager
{
    public static DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
    static object m_exception_lock;

    public static Hashtable m_exception_type_hash;
    public static List<Exception> m_exception_list;

    static BuglyReportHelper m_bugly_report_helper;

    public static void Init()
    {
        m_exception_lock = new object();

        if (m_exception_list == null)
        {
            m_exception_list = new List<Exception>();
        }

        m_exception_type_hash = new Hashtable();
        m_bugly_report_helper = Manager.GetManagerObj().AddComponent<BuglyReportHelper>();
    }

    public static void AddException(Exception e)
    {
        lock (m_exception_lock)
        {
            if (m_exception_list == null)
            {
                m_exception_list = new List<Exception>();
            }

            //忽略某些exception, 不上传
            if (!NeedReportException(e))
            {
                return;
            }

            //10秒产生5个异常每秒，禁止自身增加异常的行为，造成死循环
            if (m_exception_list.Count > 5)
            {
                return;
            }

            string type_name = e.GetType().Name;
            // Seconds since the local-time Unix epoch: a tick is 100 ns, so dividing by 10,000,000
            // gives seconds.
            long type = (DateTime.Now.Ticks - startTime.Ticks) / 10000000;
            if (m_exception_type_hash.ContainsKey(type_name))
            {
                // Example: a NullReferenceException stored at second 100 blocks that type at
                // second 120; at second 135 it is queued and the hash is reset to hold only this
                // type, dropping the times of other types.
                if ((type - (long)m_exception_type_hash[type_name]) < 30)
                {
                    return;
                }
                else
                {
                    m_exception_list.Add(e);
                    m_exception_type_hash.Clear();
                    m_exception_type_hash.Add(type_name, type);
                }
            }
            else
            {
                m_exception_list.Add(e);
                m_exception_type_hash.Add(type_name, type);
            }
        }
    }

    public static void ReportException()
    {
        lock (m_exception_lock)
        {
            if (m_exception_list.Count > 0)
            {
                BuglyAgent.ReportException(m_exception_list[0], "catch a exception in new thread");
                m_exception_list.RemoveAt(0);
            }
        }
    }
    
    private static bool NeedReportException(Exception ex)
    {
        string ex_message = ex.Message;
        // 1. 由于CDN服务器多数是链接国外存放会频发此问题，属于安卓异常，常见错误号7；方法位于UnityEngine.Debug.LogError。
        if (ex_message.Contains("WebConnectionStream"))
        {
            return false;
        }

        return true;
    }
}
