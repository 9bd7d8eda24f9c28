/*
 * Shows the fishing scenes as a horizontal strip of cards that the player drags or taps to centre,
 * unlock and enter. OnInti builds one card per table row once. RefView then sets each card's art,
 * lock state and click handlers from the saved per-scene flags, and runs again after every unlock.
 * A card is centred by tweening the group so that card lands at world x 0, which the click
 * handlers also test. The isMoving flag is shared by the drag callbacks, the tweens and Update,
 * which rescales the cards and picks the panel to show only while it is set.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
public class UIChoose : UIBase
{
    /// <summary>
    /// Scene rows keyed by 1-based scene number; the card loop reads keys 1 to Count, so a gap in
    /// the keys would fail there.
    /// </summary>
    private Dictionary<int, Dictionary<string, object>> table = new Dictionary<int, Dictionary<string, object>>();
    private Transform group;
    private GameObject item;
    private List<GameObject> itemList = new List<GameObject>();
    /// <summary>
    /// Last chosen scene, kept across openings because it is static; it decides which card starts
    /// at full size.
    /// </summary>
    private static int sceneid = 1;
    private GameObject scroll;
    public static int sceneId { get => sceneid; set => sceneid = value; }
    private bool isMoving = false;
    public override void OnInti()
    {
        table = TableDataMgr.Ins.fishingList;
        item = transform.Find("gd/scrollNew/group/item").gameObject;
        group = transform.Find("gd/scrollNew/group");
        scroll = transform.Find("gd/scrollNew").gameObject;
        Tools.AddTriggersListener(scroll, EventTriggerType.BeginDrag, OnBeginDrag);
        Tools.AddTriggersListener(scroll, EventTriggerType.Drag, OnDragIng);
        Tools.AddTriggersListener(scroll, EventTriggerType.EndDrag, OnEndDrag);
        for (int i = 0; i < table.Count; i++)
        {
            var obj = Instantiate(item, group);
            obj.SetActive(true);
            obj.name = (i + 1).ToString();
            // Cards sit 500 local units apart, so card i starts at 500 times i, e.g. the third
            // card at 1000.
            obj.transform.localPosition += Vector3.right * 500 * i;
            obj.transform.localScale = sceneId == (i + 1) ? Vector3.one : Vector3.one * 0.8f;
            obj.transform.Find("IB/info2").GetComponent<Text>().text = table[i + 1]["des"].ToString();
            itemList.Add(obj);

        }


    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The title bar shows its return style while this screen is open; OnExit sets it back to
        // title only.
        FixedMainTitle.Ins.SetTopType(TitleType.retuen);
        RefView();

    }

    public override void OnExit()
    {
       
        base.OnExit();
        FixedMainTitle.Ins.SetTopType(TitleType.OnlyTitle);
    }

    public void RefView()
    {
        var data = DataMgr.Ins.UserData.userFishing;
        var tableData = TableDataMgr.Ins.fishingList;
        // Adds a false (locked but unlockable) entry for each scene in table order until the first
        // whose unlock level is above fisheryLv; the break means no later scene is looked at.
        // Entries already present, true or false, are left unchanged.
        foreach (KeyValuePair<int, Dictionary<string, object>> pair in tableData)
        {
            int unlock = (int)pair.Value["unlock"];
            if (DataMgr.Ins.UserData.fisheryLv < unlock)
            {
                break;
            }
            else if (!DataMgr.Ins.UserData.userFishing.ContainsKey(pair.Key.ToString()))
            {
                DataMgr.Ins.UserData.userFishing.Add(pair.Key.ToString(), false);
            }
        }

        // Each card takes one of three states: key true shows it open, key false shows a tappable
        // lock, and no key shows the lock with the required level.
        for (int i = 0; i < itemList.Count; i++)
        {
            // Art comes from UILogin.texture by card position, using sprite 3 for the card face
            // and sprite 4 for the lock cover.
            itemList[i].GetComponent<Image>().sprite = UILogin.texture[i].sprites[3];
            GameObject clock = itemList[i].transform.Find("clock").gameObject;
            clock.GetComponent<Image>().sprite = UILogin.texture[i].sprites[4];
            GameObject locak2 = itemList[i].transform.Find("clock/locak1/locak2").gameObject;
            GameObject locak1 = itemList[i].transform.Find("clock/locak1").gameObject;
            GameObject info = itemList[i].transform.Find("Info").gameObject;
            if (data.ContainsKey((i + 1).ToString()))
            {
                string lockStr = (i + 1).ToString();
                if (data[lockStr])
                {
                    clock.SetActive(false);
                    info.SetActive(false);
                    var btn = itemList[i].GetComponent<Button>();
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(() =>
                    {
                        // isMoving is true while the strip is moving, so clicks are ignored
                        // mid-slide or mid-drag.
                        if (!isMoving)
                        {
                            // A card counts as centred when its world x is within 0.1 of zero;
                            // only then does a tap open the scene, otherwise the tap just slides
                            // it to the centre.
                            if (Mathf.Abs(btn.transform.position.x) <= 0.1f)
                            {
                                // The card name is its 1-based scene number, set in OnInti.
                                sceneId = int.Parse(btn.name);
                                UIClode.Ins.Blink(() =>
                                {
                                    UIMgr.Ins.CloseUI();
                                    UIMgr.Ins.OpenUI(UIForm.UIFish);
                                });


                            }
                            else
                            {
                                isMoving = true;
                                // DOMoveX takes an absolute target, so the group goes to its own x
                                // minus the card's x; e.g. group at 1 and card at 3 gives target
                                // -2, which carries the card to 0.
                                float dis = group.transform.position.x - btn.transform.position.x;
                                group.transform.DOMoveX(dis, 0.2f).OnComplete(() => { isMoving = false; });

                            }
                        }

                    });

                }
                else
                {

                    clock.SetActive(true);
                    locak2.SetActive(true);
                    info.SetActive(true);
                    itemList[i].transform.Find("Info/lv").GetComponent<Text>().text = tableData[int.Parse(itemList[i].name)]["unlock"].ToString();
                    // This loops forever to hint that the lock can be tapped; the loop of an
                    // earlier refresh is killed first, so only one runs.
                    locak1.transform.DOKill();
                    locak1.transform.DOPunchScale(Vector3.one * 0.25f, 1, 1, 1f).SetLoops(-1, LoopType.Incremental);
                    var obj = itemList[i];
                    locak2.GetComponent<Button>().onClick.RemoveAllListeners();
                    locak2.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // Unlock sequence: the cover blinks three times while the padlock shakes
                        // and grows over 1.5 s, then the card pulses to 1.3 and back, the flag is
                        // set true and RefView rebuilds the card as open.
                        if (Mathf.Abs(obj.transform.position.x) <= 0.1f)
                        {
                            clock.GetComponent<Image>().DOColor(Color.clear, 0.3f).SetLoops(3);
                            Transform lockTrans = clock.transform.Find("locak1");
                            lockTrans.DOKill();
                            lockTrans.DOPunchRotation(Vector3.forward * 30, 1.5f, 4, 1).SetEase(Ease.Linear);
                            lockTrans.DOScale(Vector3.one * 1.5f, 1.5f).OnComplete(() =>
                            {
                                clock.transform.parent.DOScale(Vector3.one * 1.3f, 0.3f).OnComplete(() =>
                                {
                                    clock.transform.parent.DOScale(Vector3.one, 0.2f);
                                    clock.SetActive(false);
                                    data[lockStr] = true;
                                    info.SetActive(false);
                                    RefView();
                                });
                            });
                            // Listeners are cleared at once so a second tap cannot restart the
                            // sequence while it plays.
                            locak2.GetComponent<Button>().onClick.RemoveAllListeners();
                        }
                        else
                        {

                            isMoving = true;
                            float dis = group.transform.position.x - obj.transform.position.x;
                            group.transform.DOMoveX(dis, 0.2f).OnComplete(() => { isMoving = false; });
                        }

                    });

                }
            }
            else
            {
                // Scenes beyond the reached level get no click handler; they only show their
                // unlock level.
                info.SetActive(true);
                itemList[i].transform.Find("Info/lv").GetComponent<Text>().text = tableData[int.Parse(itemList[i].name)]["unlock"].ToString();
                clock.SetActive(true);
            }


        }

    }


    private void Update()
    {
        if (isMoving)
        {
            foreach (var item in itemList)
            {
                // Scale falls linearly with distance from the centre: x 0 gives 1 and x 2.25 gives
                // 0.85; it is only recomputed while isMoving is set.
                item.transform.localScale = Vector3.one * (1 - Mathf.Abs(item.transform.position.x) * 0.15f / 2.25f);

            }


            // Finds the card nearest x 0 and shows only its IB panel; on a tie the earlier card
            // wins because the comparison is strict.
            var sc = itemList[0];

            foreach (var item in itemList)
            {
                item.transform.Find("IB").gameObject.SetActive(false);
                if (Mathf.Abs(sc.transform.position.x) > Mathf.Abs(item.transform.position.x))
                {
                    sc = item;
                }

            }
            sc.transform.Find("IB").gameObject.SetActive(true);


        }
    }

    public void OnBeginDrag(BaseEventData baseEventData)
    {
        // Starting a drag sets isMoving, which blocks card taps and lets Update rescale until the
        // snap in OnEndDrag finishes.
        isMoving = true;
    }
    public void OnDragIng(BaseEventData baseEventData)
    {
      
    }
    public void OnEndDrag(BaseEventData baseEventData)
    {
       
       

        // The snap target is the card nearest the centre after the drag, picked the same way as in
        // Update.
        var sc = itemList[0];
        foreach (var item in itemList)
        {

            if (Mathf.Abs(sc.transform.position.x) > Mathf.Abs(item.transform.position.x))
            {
                sc = item;
            }
        }

        float dis = group.transform.position.x - sc.transform.position.x;
        group.transform.DOMoveX(dis, 0.2f).OnComplete(() =>
        {

            // Clearing isMoving stops Update from rescaling, and the snapped card's panel is forced
            // visible.
            sc.transform.Find("IB").gameObject.SetActive(true);
            isMoving = false;
        });
    }
}
