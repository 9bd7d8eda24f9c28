/*
 * Sets up an AudioSource on this object and picks, by the AudioType, when the assigned clip plays.
 * Ground loops at low volume right away. Button plays on each click of the Button on this object.
 * Effect plays each time the object is enabled, and End plays when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class AudioTool : MonoBehaviour
{
    public AudioType type;
    public AudioClip clip;

    public AudioSource audioS;



    /// <summary>
    /// Reuses an existing AudioSource or adds one. Awake runs before OnEnable, so audioS is ready
    /// when the Effect case plays.
    /// </summary>
    void Awake()
    {
        if (!gameObject.GetComponent<AudioSource>())
        {
            audioS = gameObject.AddComponent<AudioSource>();
        }
        else
        {
            audioS = gameObject.GetComponent<AudioSource>();
        }

        audioS.clip = clip;


        switch (type)
        {
            case AudioType.Ground:
                audioS.loop = true;
                audioS.volume = 0.2f;
                audioS.Play();
                break;
            case AudioType.Button:
                audioS.loop = false;
                audioS.playOnAwake = false;
                // Needs a Button on the same object; without one GetComponent returns null and
                // this line throws.
                transform.GetComponent<Button>().onClick.AddListener(() => { audioS.Play(); });
                break;
            case AudioType.Effect:
                audioS.loop = false;
                break;
            case AudioType.End:
                audioS.loop = false;
                break;
            default:
                break;
        }
    }

    private void OnEnable()
    {
        if (type == AudioType.Effect)
        {
            audioS.Play();
        }
    }

    private void OnDisable()
    {
        if (type == AudioType.End)
        {
            audioS.Play();
        }
    }
}
