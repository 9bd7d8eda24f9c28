/*
 * Static logging calls by level and tag whose bodies, as shown, discard their arguments.
 */
using UnityEngine;
public class Log
{
    public static void L(object o = null)
    {
    }
    public static void L(string tag, object o = null)
    {
    }
    public static void W(string tag, object o = null)
    {
    }
    public static void E(string tag, object o = null)
    {
    }
}
