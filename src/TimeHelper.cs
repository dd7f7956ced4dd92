/*
 * Static wrappers returning the local and UTC clock from DateTime, plus a time zone offset that is
 * always 0.
 */
using System;
using UnityEngine;

public class TimeHelper : MonoBehaviour
{
    public static DateTime Now
    {
        get
        {
            return DateTime.Now;
        }
    }

    public static DateTime UtcNow
    {
        get
        {
            return DateTime.UtcNow;
        }
    }

    public static int TimeZoneOffset
    {
        get
        {
            return 0;
        }
    }
}
