/*
 * Receives string messages through a public method whose body does nothing.
 */
using UnityEngine;

public class SDKCallback : MonoBehaviour
{
    public void TestCallback(string msg)
    {
        
    }
}
