/*
 * Shows one fish's encyclopedia page: name, description, icon and two bonus values from the fish
 * table row chosen by the static id, plus a state that decides which inclusion badges and buttons
 * appear. Grids set id, and optionally look1 or look2, before asking UIMgr to open the page, and
 * OnEnter reads them through RefView and RefType. Pressing put includes the fish: it updates every
 * open grid holding that fish, marks the page included, closes it and advances the matching
 * achievement and task.
 */
using SELVERA_C.CyraRix.Other;
using UnityEngine;
using UnityEngine.UI;

namespace SELVERA_C.CyraRix.Other
{
    /// <summary>
    /// 百科
    /// </summary>
    public class FishHandBook : UIBase
    {
        /// <summary>
        /// Fish table key read by RefView and by every lookup in PutFish, so it must be set before
        /// the page opens.
        /// </summary>
        public static int id;
        /// <summary>
        /// look1 forces the Null state so that neither badge nor button shows; look2 hides the put
        /// button and is cleared on exit, so it lasts for one opening.
        /// </summary>
        public static bool look1, look2;

        Text title;
        Button closeBtn;
        
        Image Icon;
        GameObject icon_yes, icon_no;

        Text explain;
        Text water;

        Text valu1;
        Text valu2;

        Button put;
        GameObject include;

        Button maskBtn;

        public RookieData rook;

        FisheryType m_type;
        /// <summary>
        /// The setter stores the state and refreshes the visuals.
        /// </summary>
        public FisheryType m_Type { get { return m_type; } set {
                m_type = value;
                icon_no.SetActive(value == FisheryType.NotIncluded);
                icon_yes.SetActive(value == FisheryType.Include);
                // The put button needs an uncollected fish and a page not opened in look2 mode;
                // the Null state hides all four objects.
                put.gameObject.SetActive(value == FisheryType.NotIncluded && !look2);
                include.SetActive(value == FisheryType.Include);
            } }

        public override void OnInti()
        {
            closeBtn = transform.Find("close").GetComponent<Button>();
            closeBtn.onClick.AddListener(UIMgr.Ins.CloseUI);
            title = transform.Find("Title").GetComponent<Text>();
            Icon = transform.Find("Icon").GetComponent<Image>();
            icon_yes = transform.Find("Icon/yes").gameObject;
            icon_no = transform.Find("Icon/no").gameObject;
            explain = transform.Find("explain/info/Text").GetComponent<Text>();
            water = transform.Find("explain/waterArea/Text").GetComponent<Text>();
            put = transform.Find("DownButton/put").GetComponent<Button>();
            put.onClick.AddListener(PutFish);
            include = transform.Find("DownButton/include").gameObject;

            valu1= transform.Find("tips/top/value").GetComponent<Text>();
            valu2 = transform.Find("tips/down/value").GetComponent<Text>();
            maskBtn = transform.GetComponent<Button>();
            maskBtn.onClick.AddListener(UIMgr.Ins.CloseUI);
            // ShowMask receives the initialised guide data with an empty completion callback, so
            // nothing runs here when the mask finishes.
            rook.Init();
            RookieLeader.Ins.ShowMask(rook, rook.id, () => {
                
                });
        }

        public override void OnEnter()
        {
            base.OnEnter();
            FixedMainTitle.Ins.SetTopType(TitleType.retuen);
            RefView();
        }

        public override void OnExit()
        {
            base.OnExit();
            // Resetting look2 means the next opening shows the put button again unless the caller
            // sets look2 first.
            look2 = false;
        }

        public void RefView()
        {
            title.text = TableDataMgr.Ins.fishList[id]["name"].ToString();
            explain.text = TableDataMgr.Ins.fishList[id]["des"].ToString();
            water.text = TableDataMgr.Ins.fishList[id]["des"].ToString();
            Icon.sprite = Resources.Load<Sprite>("Res/" + TableDataMgr.Ins.fishList[id]["img"].ToString());
            // Both values get a leading plus; a popularity of 5 reads "+5".
            valu1.text = "+" + TableDataMgr.Ins.fishList[id]["popularity"].ToString();
            valu2.text ="+" +  TableDataMgr.Ins.fishList[id]["gold_pro_min"].ToString();
            RefType();
        }

        public void PutFish()
        {
            // The same fish may appear in the encyclopedia grid and both bag lists; each present
            // grid is updated so they stay consistent. The bag's row took its count when the bag
            // was last open: it is read again first, so both rows use the same one fish.
            if (UIBag.bagGridMap.ContainsKey(id)) UIBag.bagGridMap[id].Init(id);
            if (UIFishingGround.fishGridMap.ContainsKey(id))
            {
                UIFishingGround.fishGridMap[id].BeInclude(id);
            }
            if (UIFishingGround.bagGridMap.ContainsKey(id))
            {
                UIFishingGround.bagGridMap[id].BeInclude(id);
            }
            if (UIBag.bagGridMap.ContainsKey(id))
            {
                UIBag.bagGridMap[id].BeInclude(id);
            }
            // Of the calls above, only UIFishGrid.BeInclude adds id to the included list and
            // raises prestige, so that happens only when a fish grid for this id exists.
            m_Type = FisheryType.Include;
            UIMgr.Ins.CloseUI();
            AchievementMgr.Ins.updatePro(TaskAchievType.ShouJiAiHao, 1);
            TaskMgr.Ins.updatePro(TaskAchievType.ShouJiAiHao, 1);
        }

        public void RefType()
        {
            // look1 takes priority over saved progress.
            if (look1)
            {
                m_Type = FisheryType.Null;
                return;
            }
            if (DataMgr.Ins.UserData.beenIncluded.Contains(id))
            {
                m_Type = FisheryType.Include;
            }
            else
            {
                m_Type = FisheryType.NotIncluded;
            }
        }
    }
}
