/*
 * Evaluates Bezier curves by repeated linear interpolation for two, three, four or any number of
 * control points. The list overload recurses until one point is left. The GetBeizerPointList
 * methods sample the quadratic or the general curve at evenly spaced t into an array.
 */
using System.Collections.Generic;
using UnityEngine;

public class BezierMath : MonoBehaviour
{
    public static Vector3 BezierPoint(Vector3 p0, Vector3 p1, float t)
    {
        return (1 - t) * p0 + t * p1;
    }

    public static Vector3 BezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        Vector3 a0 = (1 - t) * p0 + t * p1;
        Vector3 b0 = (1 - t) * p1 + t * p2;

        return (1 - t) * a0 + t * b0;
    }

    public static Vector3 BezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        Vector3 a0 = (1 - t) * p0 + t * p1;
        Vector3 b0 = (1 - t) * p1 + t * p2;
        Vector3 c0 = (1 - t) * p2 + t * p3;

        Vector3 a1 = (1 - t) * a0 + t * b0;
        Vector3 b1 = (1 - t) * b0 + t * c0;

        return (1 - t) * a1 + t * b1;
    }

    /// <summary>
    /// Each call lerps neighbouring pairs, so the list shrinks by one per call; three points give
    /// two, then one, which is returned. An empty list throws at p[0].
    /// </summary>
    public static Vector3 BezierPoint(float t, List<Vector3> p)
    {
        if (p.Count < 2)
        {
            return p[0];
        }
        List<Vector3> newP = new List<Vector3>();
        for (int i = 0; i < p.Count - 1; i++)
        {
            Vector3 temp = (1 - t) * p[i] + t * p[i + 1];
            newP.Add(temp);
        }

        return BezierPoint(t, newP);
    }

    //参数start:起点,control:控制点,end:终点,segmentNum 表示获取的坐标个数
    public static Vector3[] GetBeizerPointList(Vector3 startPoint, Vector3 controlPoint, Vector3 endPoint, int segmentNum)
    {
        Vector3[] path = new Vector3[segmentNum];   //将这个二次贝塞尔曲线分成segmentNum段,使用二次贝塞尔曲线方程计算出小碎片的位置。并存在数组里
        // Starts at i = 1, so the start point itself is never included and the last entry is the
        // end point at t = 1; segmentNum 4 gives t = 0.25, 0.5, 0.75 and 1.
        for (int i = 1; i <= segmentNum; i++)
        {
            float t = i / (float)segmentNum;        //用于控制生成线上点的位置 0 - 1 之间
            Vector3 pixel = BezierPoint(startPoint, controlPoint, endPoint, t);  //计算该时间的贝塞尔点 

            path[i - 1] = pixel;
        }

        return path;
    }

    //参数segmentNum : 分段个数 p : p0起点,p1，pn-2控制点(根据n是奇数或偶数区分)，最后是终点
    public static Vector3[] GetBeizerPointList(int segmentNum, List<Vector3> p)
    {

        // Same sampling as the quadratic version; segmentNum 0 gives an empty array and a negative
        // value throws.
        Vector3[] path = new Vector3[segmentNum];

        for (int i = 1; i <= segmentNum; i++)
        {
            Vector3 pixel = BezierPoint(i / (float)segmentNum, p);  //计算该时间的贝塞尔点 
            path[i - 1] = pixel;
        }

        return path;
    }
}
