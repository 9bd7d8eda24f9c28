/*
 * Scrolls this object along one axis, one step per physics tick, from a start offset until it
 * passes an end threshold, then snaps back and runs an optional callback. Init must come first to
 * set the direction and place the object; Play starts motion, and Stop halts it and returns it to
 * the start. With looping on it keeps cycling, otherwise it halts after one pass.
 */
using UnityEngine;
using System;

public class RollingNotice : MonoBehaviour
{
	public enum DirectionType
	{
		LToR,RToL,TToB,BToT
	}

	private DirectionType dirType;
	private bool isPlay;
	private bool isLoop;
	public float startPos;
	public float endPos;
    private float speed=5f;
	private Action action;

	public void Init(float startPos,float endPos, DirectionType directionType,bool isLoop = false,Action action = null)
    {
		this.startPos = startPos;
		this.endPos = endPos;
		this.isLoop = isLoop;
		this.action = action;
		dirType = directionType;
        switch (dirType)
		{
			// startPos is a distance on the side opposite the heading: LToR with startPos 300
			// begins at x = -300.
			case DirectionType.LToR:
				this.transform.localPosition = Vector3.left * startPos;
				break;
			case DirectionType.RToL:
				this.transform.localPosition = Vector3.right * startPos;
				break;
			case DirectionType.TToB:
				this.transform.localPosition = Vector3.up * startPos;
				break;
			case DirectionType.BToT:
				this.transform.localPosition = Vector3.down*startPos;
				break;
			default:
				break;
		}
    }

    public void SetSpeed(float s)
    {
        speed = s;
    }

    public void Play()
    {
		isPlay = true;
    }

    public void Stop()
    {
		isPlay = false;
        Vector3 v=Vector3.zero;
		switch (dirType)
		{
			case DirectionType.LToR:
                v = Vector3.left;
				break;
			case DirectionType.RToL:
                v = Vector3.right;
				break;
			case DirectionType.TToB:
                v = Vector3.up;
				break;
			case DirectionType.BToT:
                v = Vector3.down;
				break;
			default:
				break;
		}
        this.transform.localPosition = v*startPos;
    }

    void FixedUpdate()
    {

        if (isPlay)
        {
            Move();
        }
    }

    void Move()
    {
        bool isOver = false;
        Vector3 SV = Vector3.zero;
        Vector3 EV = Vector3.zero;
		switch (dirType)
		{
			case DirectionType.LToR:
                // endPos is measured on the heading side, so RToL ends once x <= -endPos and BToT
                // once y >= endPos.
                isOver = this.transform.localPosition.x >= endPos;
                SV = Vector3.left;
                EV = Vector3.right;
				break;
			case DirectionType.RToL:
                isOver = this.transform.localPosition.x <= -endPos;
                SV = Vector3.right;
                EV = Vector3.left;
				break;
			case DirectionType.TToB:
                isOver = this.transform.localPosition.y <= -endPos;
                SV = Vector3.up;
                EV = Vector3.down;
				break;
			case DirectionType.BToT:
                isOver = this.transform.localPosition.y >= endPos;
                SV = Vector3.down;
                EV = Vector3.up;
				break;
			default:
				break;
		}
        if (isOver)
        {
            // The object resets to the start before the callback runs, and isPlay stays true only
            // when looping.
            isPlay = isLoop;
            this.transform.localPosition = SV*startPos;
			action?.Invoke ();
        }
        else
        {
            // Moves speed units per FixedUpdate, so pace follows the fixed timestep: the default 5
            // at a 0.02 s step is 250 units per second.
            this.transform.localPosition += EV * speed;
        }
    }
}
