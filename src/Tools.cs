/*
 * Mostly static helpers for 2D geometry in degrees, Unix-second time conversion, format checks by
 * regular expression, text extraction between markers and MD5 hashing.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tools
{
    /// <summary>
    /// Angle is in degrees, counterclockwise from +x: radius 2 and angle 90 around (0,0) give about
    /// (0,2).
    /// </summary>
    public static Vector2 calRingPoint(Vector2 center, float raidius, float angle)
    {
        return new Vector2
        {
            x = center.x + raidius * (float)Math.Cos(angle * Math.PI / 180),
            y = center.y + raidius * (float)Math.Sin(angle * Math.PI / 180)
        };
    }

    public static float calcAngle(Vector2 p1, Vector2 p2)
    {
        float y = p2.y - p1.y;
        float x = p2.x - p1.x;
        // The result is in degrees from -180 to 180; from (0,0) to (0,-1) it is -90.
        float result = (float)(Math.Atan2(y, x) * (180 / Math.PI)) % 360;
        return result;
    }

    /// <summary>
    /// 计算通过 开始坐标 和 结束坐标 指定角度的移动后的坐标
    /// </summary>
    public static Vector2 CalPointByAngle(Vector2 startPos, Vector2 endPos, double angle)
    {
        // Rotates endPos around startPos counterclockwise by angle degrees: start (0,0), end (1,0)
        // and angle 90 give about (0,1).
        return new Vector2()
        {
            x = (endPos.x - startPos.x) * (float)Math.Cos(angle / 180 * Math.PI) - (endPos.y - startPos.y) * (float)Math.Sin(angle / 180 * Math.PI) + startPos.x,
            y = (endPos.y - startPos.y) * (float)Math.Cos(angle / 180 * Math.PI) + (endPos.x - startPos.x) * (float)Math.Sin(angle / 180 * Math.PI) + startPos.y
        };
    }
    /// <summary>
    /// 根据速度计算 开始坐标 结束坐标 下一个位置
    /// </summary>
    public static Vector2 CalPointBySpeed(Vector2 start, Vector2 end, float speed)
    {
        // Steps speed units toward end and may overshoot it; when start equals end the normalized
        // direction is zero and start comes back unchanged.
        Vector2 dirV = new Vector2(end.x - start.x, end.y - start.y).normalized;
        start.x = start.x + dirV.x * speed;
        start.y = start.y + dirV.y * speed;
        return start;
    }
    /// <summary>
    /// 向量的垂直向量
    /// </summary>
    public static Vector2 GetVerticalDir(Vector2 dir)
    {
        // Rotates 90 degrees counterclockwise before normalizing: (2,0) gives (0,1).
        return new Vector2(-dir.y, dir.x).normalized;
    }
    public static float CalDistance(Vector2 pos1, Vector2 pos2)
    {
        //x^2+y^2
        return (float)Math.Sqrt(Math.Pow(pos1.x - pos2.x, 2) + Math.Pow(pos1.y - pos2.y, 2));
    }
    public static long ToTimestamp(System.DateTime datetime)
    {

        // Converts to UTC ticks, subtracts a fixed tick offset and divides by 10,000,000 ticks per
        // second, truncating to whole seconds.
        return (datetime.ToUniversalTime().Ticks - 621355968000000000) / 10000000;
    }

    public static string IntToDate(int ss, bool isOn = false)
    {
        // The base moment is converted to local time before ss seconds are added; isOn adds hours,
        // minutes and seconds to the format.
        DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        DateTime time = start.AddSeconds(ss);
        if (isOn)
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        else
            return time.ToString("yyyy-MM-dd");
    }
    public bool IsIdentityCardNum(string num)
    {
        // Accepts 15 digits, 18 digits, or 17 digits followed by a digit or X in either case.
        return Regex.IsMatch(num, @"^(\d{15}$|^\d{18}$|^\d{17}(\d|X|x))$", RegexOptions.IgnoreCase);
    }
    public bool IsChinese(string word)
    {
        // True when any character in U+4E00 to U+9FA5 appears anywhere, not only when the whole
        // word is Chinese.
        return Regex.IsMatch(word, @"[\u4E00-\u9fa5]");
    }

    public static bool IsPhone(string phone)
    {
        Regex rx1 = new Regex(@"^1[3578][01379]\d{8}$");
        Regex rx2 = new Regex(@"^1[34578][01256]\d{8}$");
        Regex rx3 = new Regex(@"^(134[012345678]\d{7}|1[34578][012356789]\d{8})$");

        // The phone must be 11 digits starting with 1 and match at least one of three prefix
        // patterns.
        if (rx1.IsMatch(phone) || rx2.IsMatch(phone) || rx3.IsMatch(phone))
            return true;
        else
            return false;
    }

    public static string GetValue(string str, string s, string e)
    {
        // s and e go into the pattern as raw regex text; the lazy match returns the text between
        // the first s and the next e, so '<a>1</a>' with '<a>' and '</a>' gives '1', and no match
        // gives an empty string.
        Regex rg = new Regex("(?<=(" + s + "))[.\\s\\S]*?(?=(" + e + "))", RegexOptions.Multiline | RegexOptions.Singleline);
        return rg.Match(str).Value;
    }

    public static string GetMD5Hash(string strHash_)
    {
        System.Security.Cryptography.MD5CryptoServiceProvider MD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        // ASCII encoding turns non-ASCII characters into '?' before hashing; the result is 32
        // lowercase hex characters.
        byte[] bytValue = System.Text.Encoding.ASCII.GetBytes(strHash_);

        byte[] bytHash = MD5.ComputeHash(bytValue);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < bytHash.Length; i++)
        {
            sb.Append(bytHash[i].ToString("x2"));
        }
        return sb.ToString().ToLower();
    }

    /// <summary>
    /// 给物体添加EventTriggerListener监听
    /// </summary>
    public static void AddTriggersListener(GameObject obj, EventTriggerType eventID, UnityAction<BaseEventData> action)
    {
        EventTrigger trigger = obj.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = obj.AddComponent<EventTrigger>();
        }
        // An empty triggers list is replaced; otherwise entries are appended, so repeated calls
        // add more listeners for the same event.
        if (trigger.triggers.Count == 0)
        {
            trigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
        }
        UnityAction<BaseEventData> callBack = new UnityAction<BaseEventData>(action);
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = eventID;
        entry.callback.AddListener(callBack);
        trigger.triggers.Add(entry);
    }
}
