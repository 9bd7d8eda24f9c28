using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELVERA_C.CyraRix.Other
{
    /// <summary>
    /// 收集界面中背包的格子
    /// </summary>
    public class UIBagGrid : MonoBehaviour
    {
        Text number;
        Image icon;
        Text m_name;

        Button iconButton;

        Dictionary<int, int> userFishMap = new Dictionary<int, int>();

        void Awake()
        {
            number = transform.Find("num").GetComponent<Text>();
            icon = transform.Find("icon").GetComponent<Image>();
            m_name = transform.Find("name").GetComponent<Text>();

            iconButton = transform.GetComponent<Button>();
            iconButton.onClick.AddListener(IconOnClick);
        }

        public void Init(int id)
        {
            // Taken afresh each time the row is shown; counts are decremented here and written
            // back through updateUserFishCount.
            userFishMap = DataMgr.Ins.UserData.getUserFishMap();
            icon.sprite = Resources.Load<Sprite>("Res/" + TableDataMgr.Ins.fishList[id]["img"].ToString());
            // Throws if the fish id is absent from the user's fish map.
            number.text = userFishMap [id].ToString();
            m_name.text = TableDataMgr.Ins.fishList[id]["name"].ToString();
            // The new badge shows until the fish has been added to the collection.
            transform.Find("new").gameObject.SetActive(!DataMgr.Ins.UserData.beenIncluded.Contains(id));
        }

        public void IconOnClick()
        {
            FishHandBook.id = int.Parse(gameObject.name);
            UIMgr.Ins.OpenUI(UIForm.FishHandBook);
        }

        public void BeInclude(int id)
        {
            if (userFishMap.ContainsKey(id))
            {
                // Uses one fish per inclusion; at zero the grid removes itself from its screen's
                // lookup before being destroyed so later lookups miss it.
                DataMgr.Ins.UserData.updateUserFishCount(id, --userFishMap[id]);
                if (userFishMap[id] <= 0)
                {
                    (UIBag.bagGridMap.ContainsValue(this) ? UIBag.bagGridMap : UIFishingGround.bagGridMap).Remove(id);
                    GameObject.Destroy(gameObject);
                }
                else
                {
                    Init(id);
                }
            }
        }
    }
}
