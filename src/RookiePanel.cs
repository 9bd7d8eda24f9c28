/*
 * Runs a step-by-step tutorial in which every direct child is a step, and NextTask(id) shows only
 * child id-1. Step 1 reveals the phone chat lines one by one in a coroutine. Once all lines are
 * shown, a click on the phone shrinks it toward phoneTarget and opens step 2. Step 5 plays the
 * comic panels under "5/bg" in sequence, with canClick blocking taps while they animate. Any id
 * outside 0–5 clears the rookie flag and opens the main game UI.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RookiePanel : MonoBehaviour
{
    public List<GameObject> taskList = new List<GameObject>();
    public List<GameObject> talkList = new List<GameObject>();
    public Transform phoneTarget;

    Transform phoneTra;
    Button shrink;

    Button playNext;
    int index;

    bool canClick=true;
    List<Transform> comicList = new List<Transform>();

    private void Start()
    {
        // Child order defines step order: step n is taskList[n-1], and every step starts hidden.
        foreach (Transform item in transform)
        {
            taskList.Add(item.gameObject);
            item.gameObject.SetActive(false);
        }
        foreach (Transform item in transform.Find("phone/bg/chat frame"))
        {
            talkList.Add(item.gameObject);
            item.gameObject.SetActive(false);
        }

        phoneTra = transform.Find("phone");
        shrink = phoneTra.GetComponent<Button>();
        NextTask(1);

        playNext = transform.Find("5/bg").GetComponent<Button>();
        foreach (Transform item in playNext.transform)
        {
            comicList.Add(item);
        }

        // Taps are ignored while canClick is false, that is, while a comic panel sequence is
        // animating.
        playNext.onClick.AddListener(()=> {
            if (canClick)
            {
                PlayNext();
            }
        });

       
    }

    /// <summary>
    /// With isRookie false nothing happens; id 0 hides every step because no index equals -1, and
    /// ids 2 and 3 only switch the visible step.
    /// </summary>
    public void NextTask(int id,bool isRookie=true)
    {
        if (isRookie)
        {
            for (int i = 0; i < taskList.Count; i++)
            {
                if (i == id - 1)
                {
                    taskList[i].SetActive(true);
                }
                else
                {
                    taskList[i].SetActive(false);
                }
            }
            if (id == 1)
            {
                StartCoroutine(Talk());
            }
            else if (id == 0 || id == 2 || id == 3)
            {

            }
            else if (id == 4)
            {
                // Both masks start ten times larger and shrink to normal size in 0.3 s.
                taskList[3].transform.Find("F/mask").localScale = Vector3.one * 10;
                taskList[3].transform.Find("F/mask1").localScale = Vector3.one * 10;
                taskList[3].transform.Find("F/mask").DOScale(Vector3.one, 0.3f);
                taskList[3].transform.Find("F/mask1").DOScale(Vector3.one, 0.3f);
            }
            else if (id == 5)
            {
                PlayNext();
            }
            else
            {
                // Reached for id 6 from PlayNext and for any other id not listed above.
                DataMgr.Ins.UserData.rookie = false;
                UIMgr.Ins.CloseUI();
                UIMgr.Ins.OpenUI(UIForm.UIGameMain);
            }
        }
    }

    public void PlayNext()
    {
        // After the last comic panel, index equals the list count, which ends the tutorial.
        if (index == comicList.Count)
        {
            NextTask(6);
            gameObject.SetActive(false);
        }
        else
        {
            canClick = false;
            // Each panel slides to the world origin, and what follows depends on its children:
            // with none it advances at once, with one it fades in "talk", with two or more it also
            // zooms "mask/bg" first.
            comicList[index].DOMove(Vector3.zero, 0.3f).SetEase(Ease.Linear).OnComplete(() =>
            {
                if (comicList[index].childCount > 0)
                {
                    if (comicList[index].childCount >= 2)
                    {
                        Image imag = comicList[index].Find("talk").GetComponent<Image>();
                        Mask mask = comicList[index].Find("mask").GetComponent<Mask>();
                        Transform bg = comicList[index].Find("mask/bg");
                        bg.DOScale(new Vector3(0.5f, 0.4f, 0), 0.5f).SetDelay(0.6f);
                        bg.DOMove(Vector3.zero + Vector3.up * 3, 0.5f).SetDelay(0.6f).OnComplete(()=> {
                            bg.DOScale(new Vector3(1, 1, 0), 0.5f);
                            bg.DOMove(Vector3.zero, 0.5f).OnComplete(()=> {
                                // The zoomed background is moved under comic panel 2, a fixed
                                // index, whichever panel is playing.
                                bg.SetParent(comicList[2]);
                                imag.DOColor(Color.white, 0.5f).SetDelay(0.6f).OnComplete(() =>
                                {
                                    index++;
                                    // Panels with a talk image chain on until index reaches 4;
                                    // there the chain stops and taps are re-enabled, so the next
                                    // tap plays on from panel 4. Childless panels advance without
                                    // this check.
                                    if (index != 4)
                                    {
                                        PlayNext();
                                    }
                                    if (index == 4)
                                    {
                                        canClick = true;
                                    }
                                });
                            });                   
                        });                      
                    }
                    else
                    {
                        Image imag = comicList[index].Find("talk").GetComponent<Image>();
                        imag.DOColor(Color.white, 0.5f).SetDelay(0.6f).OnComplete(() =>
                        {
                            index++;
                            if (index != 4)
                            {
                                PlayNext();
                            }
                            if (index == 4)
                            {
                                canClick = true;
                            }

                        });
                    }
                }
                else
                {
                    index++;
                    PlayNext();
                }

            });
        }
    }

    IEnumerator Talk()
    {
        int count = 0;
        // The loop never exits; once every line is shown, each pass only waits.
        while (true)
        {
            // Delay before each line: 1.5 s before the second, 2 s before the last, otherwise a
            // random 0.2–0.5 s; e.g. 5 lines get random, 1.5, random, random, 2.
            float t = 0;
            if (count == 1)
            {
                t = 1.5f;
            }
            else if (count == talkList.Count - 1)
            {
                t = 2;
            }
            else
            {
                t = Random.Range(0.2f, 0.5f);
            }
            yield return new WaitForSeconds(t);

            if (count < talkList.Count)
            {
                talkList[count].SetActive(true);
                count++;
                if (count == talkList.Count)
                {
                    // The phone click is armed only after the final line appears, so the chat
                    // can't be skipped.
                    shrink.onClick.RemoveAllListeners();
                    shrink.onClick.AddListener(() =>
                    {
                        phoneTra.DOMove(new Vector3(phoneTarget.position.x, phoneTarget.position.y, phoneTra.transform.position.z), 0.5f).SetEase(Ease.Linear);
                        phoneTra.DOScale(Vector3.zero, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            NextTask(2);
                        });
                    });
                }
            }
        }
    }
}
