/*
 * Forwards a named animation event to EventMgr with no payload.
 */
using UnityEngine;

public class AnimEvent : MonoBehaviour
{
    public void Send(string eventName)
    {
        EventMgr.Instance.Send(eventName, null);
    }
}
