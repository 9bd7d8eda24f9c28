/*
 * Records, through 2D trigger callbacks, whether this object currently overlaps a collider and
 * which object it last touched or left.
 */
using UnityEngine;

public class Collide : MonoBehaviour 
{
    public bool isCollide = false;      // 当前鱼是否处于碰撞状态
    public GameObject collideObj;       // 碰撞的对象
    public bool isLeave = false;        // 是否离开

    // Use this for initialization
    void Start () 
    {
        isLeave = false;
        isCollide = false;
	}
	
	// Update is called once per frame
	void Update () 
    {
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        isCollide = true;
        collideObj = collision.gameObject;
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        // collideObj still holds the leaving object after exit, so isCollide is the flag that
        // tells whether an overlap is active.
        isCollide = false;
        collideObj = collision.gameObject;
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        isCollide = true;
        collideObj = collision.gameObject;
    }
}
