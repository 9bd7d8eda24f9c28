/*
 * Runs named timers in static storage: Init must be called before Start, Remove or RemoveAll, and
 * Update must be called every frame to advance them. Each tick adds unscaled delta time, so timers
 * keep running when timeScale is zero, and fires the action once elapsed time exceeds the
 * duration. Looping timers restart from zero; one-shot timers are removed after firing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Timer
{
    /// <summary>
    /// list_keys gives a stable iteration order and must hold the same keys as dic_timer.
    /// </summary>
    static List<string> list_keys;
    static Dictionary<string, TimerStruct> dic_timer;
    public static void Init()
    {
        list_keys = new List<string>();
        dic_timer = new Dictionary<string, TimerStruct>();
    }

    public static void Update()
    {
        if (list_keys == null)
        {
            return;
        }
        for (int i = 0; i < list_keys.Count; i++)
        {
            string key = list_keys[i];
            TimerStruct ts = dic_timer[key];
            // Firing needs t strictly greater than time, so a timer with time 0 fires on its
            // second Update, after the first has added delta time.
            if (dic_timer[key].t > dic_timer[key].time)
            {
                dic_timer[key].Action();
                // The action may remove its own timer; Update then ends for this frame and later
                // timers miss one tick.
                if (!dic_timer.ContainsKey(key))
                {
                    return;
                }
                if (dic_timer[key].isLoop)
                {
                    // Time past the duration is dropped on restart, so each loop interval runs
                    // slightly longer than time.
                    dic_timer[key].t = 0;
                }
                else
                {
                    // The next timer moves into this index, so the loop looks at it again.
                    Remove(key);
                    i--;
                }
            }
            else
            {
                dic_timer[key].t += Time.unscaledDeltaTime;
            }
        }
    }

    public static void Start(string key, float time, Action action, bool isLoop = false)
    {
        // A duplicate key is logged and the existing timer keeps its settings.
        if (!dic_timer.ContainsKey(key))
        {
            list_keys.Add(key);
            TimerStruct ts = new TimerStruct();
            ts.time = time;
            ts.action = action;
            ts.isLoop = isLoop;
            dic_timer.Add(key, ts);
        }
        else
        {
            Log.E("计时器已存在 " + key);
        }
    }

    public static void Remove(string key)
    {
        if (dic_timer.ContainsKey(key))
        {
            dic_timer.Remove(key);
        }
        for (int i = 0; i < list_keys.Count; i++)
        {
            if (list_keys[i] == key)
            {
                list_keys.RemoveAt(i);
                return;
            }
        }
    }

    public static void RemoveAll()
    {
        dic_timer.Clear();
        list_keys.Clear();
    }

    class TimerStruct
    {
        public float time;
        public float t;
        public Action action;
        public bool isLoop;

        public void Action()
        {
            action?.Invoke();
        }
    }
}
