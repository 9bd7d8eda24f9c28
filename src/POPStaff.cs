/*
 * A popup that assigns one owned staff member to one of four places, picked by SetType or reused
 * from curType on OnEnter. InitData rebuilds the list from the owned staff ids, leaving out anyone
 * assigned to another place. It reuses or clones row objects for the list and fills the info box
 * with whoever is already assigned here. Clicking a row highlights it and shows its details. The
 * select button then writes that staff id into the matching UserData field and closes the UI.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class POPStaff : UIBase
{
    public enum FromType
    {
        Main,
        Hotel,
        GearShop,
        Ground,
    }

    public Button btnColse;
    public Button btnSel;

    private Transform template;
    private Transform content;
    private Transform infoBox;
    private Transform tip;

    /// <summary>
    /// Staff ids shown in the list, mapped to their table rows; emptied and refilled on every
    /// InitData.
    /// </summary>
    private System.Collections.Generic.Dictionary<int,System.Collections.Generic.Dictionary<string,object>> myStaffList;

    private FromType curType;

    /// <summary>
    /// Must run before SetType or OnEnter, since it creates myStaffList and looks up every child
    /// transform the other methods use.
    /// </summary>
    public override void OnInti()
    {
        myStaffList = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, object>>();

        tip = transform.Find("Win/tip");
        tip.gameObject.SetActive(false);
        infoBox = transform.Find("Win/info_box");
        infoBox.Find("icon_bg/icon").gameObject.SetActive(false);
        content = transform.Find("Win/list/mak/content");
        template = transform.Find("Win/list/mak/item");
        template.gameObject.SetActive(false);
        btnColse.onClick.AddListener(UIMgr.Ins.CloseUI);
        SetBtnSel(true);
    }

    public void SetType(FromType type)
    {
        curType = type;
        InitData();
    }

    private void ClearAll()
    {
        myStaffList.Clear();
    }

    private void InitData()
    {
        ClearAll();
        ClearInfo();

        // The keys are strings, so each is parsed as an int; a key that isn't a plain number makes
        // int.Parse throw.
        foreach (var key in DataMgr.Ins.UserData.staffIds.Keys)
        {
            int staffID = int.Parse(key);
            if (!CanUsed(staffID))
                continue;

            var staff = TableDataMgr.Ins.staffList[staffID];
            myStaffList.Add(staffID, staff);
        }
        BindData(content, myStaffList, template);

        CheckShowTip();

        // This runs after ClearInfo, so no row is highlighted even when the info box already shows
        // the current assignment.
        RemoveSelected(content);
    }

    /// <summary>
    /// A staff member is usable unless assigned to one of the other three places, so the one
    /// already assigned here stays listed; any other curType value returns true.
    /// </summary>
    private bool CanUsed(int id)
    {
        if (curType == FromType.Main)
        {
            if (DataMgr.Ins.UserData.hotelStaffId == id ||
                DataMgr.Ins.UserData.gearStaffId == id ||
                DataMgr.Ins.UserData.groundStaffId == id)
            {
                return false;
            }
        }
        else if (curType == FromType.Hotel)
        {
            if (DataMgr.Ins.UserData.mainStaffId == id ||
                DataMgr.Ins.UserData.gearStaffId == id ||
                DataMgr.Ins.UserData.groundStaffId == id)
            {
                return false;
            }
        }
        else if (curType == FromType.GearShop)
        {
            if (DataMgr.Ins.UserData.mainStaffId == id ||
                DataMgr.Ins.UserData.hotelStaffId == id ||
                DataMgr.Ins.UserData.groundStaffId == id)
            {
                return false;
            }
        }
        else if (curType == FromType.Ground)
        {
            if (DataMgr.Ins.UserData.mainStaffId == id ||
                DataMgr.Ins.UserData.gearStaffId == id ||
                DataMgr.Ins.UserData.hotelStaffId == id)
            {
                return false;
            }
        }

        return true;
    }

    private void CheckShowTip()
    {
        // With nothing listed, the tip appears and the button is greyed last, after ClearInfo may
        // have shown and wired the current assignment; that listener returns at once because the
        // list is empty.
        if (myStaffList.Count <= 0)
        {
            tip.gameObject.SetActive(true);
            ClearInfo();
            SetBtnSel(true);
        }
        else
            tip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the staff member already assigned to the current place, or an empty info box and a
    /// select button that assigns nobody when that id is 0.
    /// </summary>
    private void ClearInfo()
    {
        int staffId = 0;
        switch (curType)
        {
            case FromType.Main:
                staffId = DataMgr.Ins.UserData.mainStaffId;
                break;
            case FromType.Hotel:
                staffId = DataMgr.Ins.UserData.hotelStaffId;
                break;
            case FromType.GearShop:
                staffId = DataMgr.Ins.UserData.gearStaffId;
                break;
            case FromType.Ground:
                staffId = DataMgr.Ins.UserData.groundStaffId;
                break;
        }
        // 0 means nobody is assigned here; removing the listeners leaves the select button doing
        // nothing.
        if (staffId == 0)
        {
            infoBox.Find("name").GetComponent<Text>().text = "角色：";
            infoBox.Find("des").GetComponent<Text>().text = "";
            infoBox.Find("icon_bg/icon").gameObject.SetActive(false);
            btnSel.onClick.RemoveAllListeners();
        }
        else
        {
            var staff = TableDataMgr.Ins.staffList[staffId];
            // Reuses the row-click display, so the current assignment appears as if selected and
            // the select button is rewired to it.
            OnItemClick(staff);
        }
    }

    private void BindData(Transform parent, System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string,object>> list, Transform template)
    {
        // With at least as many rows as entries, all rows are hidden first and only the first
        // list.Count are refilled, so leftovers stay hidden; e.g. 5 rows and 3 staff give rows 0–2
        // shown and rows 3–4 hidden.
        if (parent.childCount >= list.Count)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                parent.GetChild(i).gameObject.SetActive(false);
            }

            int index = 0;
            foreach (var item in list.Keys)
            {
                var tempT = parent.GetChild(index);
                SetTemplate(tempT, list[item]);
                index++;
            }
        }
        else
        {
            // Otherwise existing rows are refilled in order and clones of template are appended
            // for the rest; e.g. 2 rows and 4 staff refill rows 0–1 and add two clones.
            var ator = list.GetEnumerator();
            for (int i = 0; i < list.Count; i++)
            {
                if (ator.MoveNext())
                {
                    int itemID = ator.Current.Key;
                    var item = ator.Current.Value;
                    if (i < parent.childCount)
                    {
                        var tempT = parent.GetChild(i);
                        SetTemplate(tempT, item);
                    }
                    else
                    {
                        var tempT = UnityEngine.Object.Instantiate(template.gameObject, parent, false).GetComponent<Transform>();
                        SetTemplate(tempT, item);
                    }
                }
            }

        }
    }

    private void SetTemplate(Transform tempT, System.Collections.Generic.Dictionary<string,object> staff)
    {
        tempT.gameObject.SetActive(true);
        tempT.Find("icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/"+ staff["img"]);
        tempT.GetComponent<Button>().onClick.RemoveAllListeners();
        tempT.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Clears every row's sel mark before marking this one, so at most one row is
            // highlighted.
            RemoveSelected(content);
            SetItemActive(tempT, true);
            OnItemClick(staff);
        });
    }

    void OnItemClick(System.Collections.Generic.Dictionary<string,object> staff)
    {
        infoBox.Find("icon_bg/icon").gameObject.SetActive(true);
        infoBox.Find("name").GetComponent<Text>().text = "角色：" + staff["name"];

        var specialty = staff["specialty"].ToString();
        // para2 is scaled by 100 into text, e.g. 0.5 gives "50%"; if the specialty text contains
        // that exact string, it is moved to the end and wrapped in a colour tag.
        string percent = (float.Parse(staff["para2"].ToString()) * 100) + "%";
        if (specialty.Contains(percent))
        {
            specialty = specialty.Replace(percent, "");
            specialty += "<color=#1f9170>" + percent + "</color>";
        }
        infoBox.Find("des").GetComponent<Text>().text = specialty;
        infoBox.Find("icon_bg/icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Res/" + staff["img"]);
        SetBtnSel(false);
        btnSel.onClick.RemoveAllListeners();
        btnSel.onClick.AddListener(() =>
        {
            // An empty list blocks the assignment, even when the info box shows the current staff.
            if (myStaffList.Count <= 0)
                return;

            if (curType == FromType.Main)
            {
                // The id comes from the row's own "id" field, not from the dictionary key it was
                // listed under.
                DataMgr.Ins.UserData.mainStaffId = int.Parse(staff["id"].ToString());
            }
            else if (curType == FromType.Hotel)
            {
                DataMgr.Ins.UserData.hotelStaffId = int.Parse(staff["id"].ToString());
            }
            else if (curType == FromType.GearShop)
            {
                DataMgr.Ins.UserData.gearStaffId = int.Parse(staff["id"].ToString());
            }
            else if (curType == FromType.Ground)
            {
                DataMgr.Ins.UserData.groundStaffId = int.Parse(staff["id"].ToString());
            }
            UIMgr.Ins.CloseUI();
        });
    }

    void SetBtnSel(bool isGrey)
    {
        btnSel.transform.Find("off").gameObject.SetActive(isGrey);
        btnSel.transform.Find("text_off").gameObject.SetActive(isGrey);
        btnSel.transform.Find("text_on").gameObject.SetActive(!isGrey);
    }

    void RemoveSelected(Transform content)
    {
        for (int i = 0; i < content.childCount; i++)
        {
            SetItemActive(content.GetChild(i), false);
        }
    }

    void SetItemActive(Transform temp, bool active)
    {
        temp.Find("sel").gameObject.SetActive(active);
    }

    void OnUpGrade()
    {

    }

    /// <summary>
    /// Re-entering rebuilds from the last curType, so assignments made since then are reflected.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        InitData();
    }
}
