/*
 * Plays a coin reward animation. It clones a template, shows a "+num" label that rises and fades,
 * spawns five coin images at the start position, and moves them straight to the target taken from
 * FixedMainTitle. Once all coins have arrived, it destroys the clone and invokes the callback. Ins
 * creates the prefab under Canvas/POPUP_1 on first access. A repeating Timer drives every step and
 * is named with random numbers, so that flights running at the same time use different timers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FlyCoin : MonoBehaviour
{
    public Transform flyTsf;
    private static FlyCoin ins;
    public static FlyCoin Ins
    {
        get
        {
            // Unity's null comparison is also true for a destroyed instance, so a destroyed
            // singleton is re-created here.
            if (ins == null)
            {
                ins = Instantiate(Resources.Load("Prefab/FlyCoin") as GameObject, GameObject.Find("Canvas/POPUP_1").transform).GetComponent<FlyCoin>();
            }
            return ins;
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void flyCoin(Vector3 beginPos, int num, System.Action action = null)
    {
        // Each call works on its own clone of flyTsf, so several flights can run at once without
        // sharing objects.
        Transform flyTsfClone = Instantiate(flyTsf.gameObject, flyTsf.parent).transform;

        Transform coinImg = flyTsfClone.Find("img_coin");
        Transform coinNum = flyTsfClone.Find("coin_num");
        List<GameObject> objCoinFlyList = new List<GameObject>();
        coinNum.GetComponent<Text>().text = "+" + num.ToString();
        coinNum.gameObject.SetActive(true);

        coinNum.position = beginPos;
        // The target is read once, so coins fly to where the gold display was when the flight
        // started.
        Vector3 endPos = FixedMainTitle.Ins.jinbi.position;
        Vector3 xiangliang = (endPos - beginPos).normalized;


        // timeSpance starts at 2, so the first coin spawns on the first tick. It is then reset to
        // 0 and incremented, which spawns one coin every second tick until five exist.
        int createCount = 0;
        int timeSpance = 2;

        int a = UnityEngine.Random.Range(0, 10000);
        int b = UnityEngine.Random.Range(0, 10000);
        int c = UnityEngine.Random.Range(0, 10000);
        // Three random parts make it unlikely that two running flights share a timer name.
        string timerName = "flyCoin_"+a+"_"+b+"_"+c;
        

        Timer.Start(timerName, 0.02f, () =>
        {
            if (createCount < 5)
            {
                if (timeSpance == 2)
                {
                    GameObject coin = Instantiate(coinImg.gameObject, coinImg.parent);
                    coin.SetActive(true);
                    coin.transform.position = beginPos;
                    coin.transform.localScale = new Vector3(0.7f, 0.7f, 0);
                    objCoinFlyList.Add(coin);
                    createCount++;
                    timeSpance = 0;
                }
                timeSpance++;
            }

            for (int i = 0; i < objCoinFlyList.Count; i++)
            {
                GameObject obj = objCoinFlyList[i];
                // Each coin moves straight along the start-to-end direction; its last step stops on
                // the target, so every coin arrives whatever the frame time.
                obj.transform.position += xiangliang * Mathf.Min(20 * Time.deltaTime, Tools.CalDistance(obj.transform.position, endPos));

                if (Tools.CalDistance(obj.transform.position, endPos) <= 0.2)
                {
                    objCoinFlyList.Remove(obj);
                    Destroy(obj);
                }
            }
            // The label loses 0.05 alpha per tick, so it fades out after about 20 ticks, and it
            // rises 2 units per second meanwhile.
            if (coinNum.GetComponent<CanvasGroup>().alpha > 0)
            {
                coinNum.GetComponent<CanvasGroup>().alpha -= 0.05f;
                coinNum.position += Vector3.up * 2 * Time.deltaTime;
            }
            // Clamps the last decrement, which can overshoot below zero.
            if (coinNum.GetComponent<CanvasGroup>().alpha < 0)
            {
                coinNum.GetComponent<CanvasGroup>().alpha = 0;
            }

            // Cleanup, the callback and timer removal happen only once all five coins have spawned
            // and arrived.
            if (createCount == 5 && objCoinFlyList.Count == 0)
            {
                Destroy(flyTsfClone.gameObject);
                Destroy(coinNum.gameObject);

                action?.Invoke();

                Timer.Remove(timerName);
            }
        }, true);
    }
}
