using UnityEngine;
using UnityEngine.UI;

public class PopOutLineReward : UIBase
{
    private Text coinNumText;
    private Vector3 flyCoinBeginPos;
    private long coinNum;
    public override void OnInti()
    {
        coinNumText = transform.Find("jinbi/jinbi_num").GetComponent<Text>();
        flyCoinBeginPos = transform.Find("jinbi/img_jinbi").position;
        transform.Find("bt_zjlq").GetComponent<Button>().onClick.AddListener(OnGetReward);
        transform.Find("bt_ewsq").GetComponent<Button>().onClick.AddListener(OnGetDoubleReward);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    /// <summary>
    /// The value is stored as a long. The payout is capped at what the int coin balance can still
    /// hold.
    /// </summary>
    public void InitCoin(long rewardNum)
    {
        coinNum = rewardNum;
        coinNumText.text = rewardNum.ToString();
    }
    private void OnGetReward()
    {
        int pay = (int)System.Math.Min(coinNum, (long)int.MaxValue - System.Math.Max(DataMgr.Ins.UserData.coin, 0));
        FlyCoin.Ins.flyCoin(flyCoinBeginPos, pay, null); 
        DataMgr.Ins.UserData.addUserCoin(CoinType.JinBi, pay);
        EventMgr.Instance.Send("UpdateMsg", null);
        UIMgr.Ins.CloseUI();
    }

    private void OnGetDoubleReward()
    {
        CSJMgrAndroid.ins.ShowAd(VideoType.Reward, TaskDoubleReward);
    }
    
    /// <summary>
    /// Runs as the ad-completion callback. Doubling before payout makes a 500 reward pay 1000.
    /// </summary>
    private void TaskDoubleReward()
    {
        coinNum *= 2;
        OnGetReward();
    }
}
