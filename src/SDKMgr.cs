/*
 * Forwards update checks, save clearing and log messages to methods on the current Android
 * activity, which is fetched through Unity's JNI bridge and cached in jo.
 */
using UnityEngine;
using LitJson;
public class SDKMgr
{
    public static bool isAutoLogin = false;

    private static AndroidJavaClass jc = null;
    private static AndroidJavaObject jo = null;

    public static AndroidJavaObject Java {
        get
        {
            // The lookup happens only on first access; later calls reuse the cached activity
            // object.
            if (jo == null)
            {
                jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return jo;
        }
    }

    public static void UpdateApp(string version, string URL)
    {
        Java.Call("checkUpdate", new object[] { version, URL, 1 });
    }

    public static void ClearSave()
    {
        Java.Call("ClearSave");
    }

    public static void TestLog(string msg)
    {
        Java.Call("TestLog", msg);
    }
   
}
