/*
 * A MonoBehaviour whose Start and Update contain no code.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using LitJson;

public class PedlarPlayer : MonoBehaviour
{

    private void Start()
    {
    }

    private void Update()
    {

    }
}
