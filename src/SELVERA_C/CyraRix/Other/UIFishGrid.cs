/*
 * Shows one fish in the encyclopedia grid, with a sprite, name colour and tag chosen from three
 * states: included, reachable but not included, and not yet reachable. RefType picks the state
 * from saved progress and fishery level, and a click opens FishHandBook in look2 mode. BeInclude,
 * called from the handbook's put action, records the fish as included and grants its popularity as
 * prestige.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SELVERA_C.CyraRix.Other
{
    public class UIFishGrid : MonoBehaviour
    {
        GameObject tag_not;
        GameObject tag_not_find;
        GameObject tag_yes;
        Image icon;
        Image self;

        Button iconButton;
        Text m_name;

        /// <summary>
        /// Index 0 serves included, 1 not included and 2 not found, so this list and collist each
        /// need three entries.
        /// </summary>
        public List<Sprite> sprlist;
        public List<Color> collist;

        FisheryType m_type;
        public FisheryType m_Type { get { return m_type; } set {

                m_type = value;

                tag_not.SetActive(value == FisheryType.NotIncluded);
                tag_yes.SetActive(value == FisheryType.Include);
                tag_not_find.SetActive(value == FisheryType.NotFound);

                // Any other state only hides all three tags and keeps the previous sprite and
                // colour.
                if (value == FisheryType.Include)
                {
                    self.sprite = sprlist[0];
                    m_name.color = collist[0];
                }
                else if (value == FisheryType.NotIncluded)
                {
                    self.sprite = sprlist[1];
                    m_name.color = collist[1];
                }
                else if (value == FisheryType.NotFound)
                {
                    self.sprite = sprlist[2];
                    m_name.color = collist[2];
                }
            } }

        void Awake()
        {
            self = transform.GetComponent<Image>();
            tag_not_find = transform.Find("tag/notFonud").gameObject;
            tag_not = transform.Find("tag/not").gameObject;
            tag_yes = transform.Find("tag/yes").gameObject;
            icon = transform.Find("icon").GetComponent<Image>();
            iconButton = transform.GetComponent<Button>();
            m_name = transform.Find("name").GetComponent<Text>();
            iconButton.onClick.AddListener(IconOnClick);
        }
        
        public void Init(int id)
        {
            m_name.text = TableDataMgr.Ins.fishList[id]["name"].ToString();
            icon.sprite = Resources.Load<Sprite>("Res/" +TableDataMgr.Ins.fishList[id]["img"].ToString()) ;
            RefType(id);
        }

        public void IconOnClick()
        {
            // look2 hides the handbook's put button, so opening from this grid only views the
            // fish.
            FishHandBook.look2 = true;
            FishHandBook.id = int.Parse(gameObject.name);
            UIMgr.Ins.OpenUI(UIForm.FishHandBook);
        }

        public void BeInclude(int id)
        {
            // A repeated call for an id already included changes nothing, so prestige is granted
            // once.
            if (!DataMgr.Ins.UserData.beenIncluded.Contains(id))
            {
                DataMgr.Ins.UserData.beenIncluded.Add(id);
                m_Type = FisheryType.Include;
                DataMgr.Ins.UserData.prestige += (int)TableDataMgr.Ins.fishList[id]["popularity"];
                // Announces the prestige change through the event manager.
                EventMgr.Instance.Send("UpdateMsg", null);
            }
        }

        public void RefType(int id)
        {
            if (DataMgr.Ins.UserData.beenIncluded.Contains(id))
            {
                m_Type = FisheryType.Include;
            }
            else
            {
                // Ids up to twice the fishery level are reachable: at level 3, ids up to 6 show as
                // not included and 7 upward as not found.
                if (id > DataMgr.Ins.UserData.fisheryLv *2)
                {
                    m_Type = FisheryType.NotFound;
                }
                else
                {
                    m_Type = FisheryType.NotIncluded;
                }
            }
        }
    }
}
