/*
 * Runs a match-three board whose cleared pieces add to five per-type scores and whose successful
 * swaps cost stamina. OnInti builds a row by line grid of ThreeDiabetesGrid cells, wires each
 * cell's click and detection events back to ChooseGrid and DetectionGround, and clears matches
 * already on the board. ChooseGrid takes two clicks on neighbouring cells and passes them to
 * SwapGrid, which animates the swap, keeps it only if DetectionGround clears a match at either
 * cell, and otherwise animates it back. DetectionGround destroys matched pieces and calls
 * ColumnLine to refill, while TimeEnumerator restores stamina offline and once per countdown.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 游戏棋盘UI面板类，负责三消游戏的核心逻辑和界面管理
/// </summary>
public class UIBoard : UIBase
{
    /// <summary>
    /// 记录游戏分数的列表，包含5种类型的分数
    /// </summary>
    private List<int> gameScores = new List<int>();
    
    /// <summary>
    /// 棋盘行数
    /// </summary>
    public int row;
    
    /// <summary>
    /// 棋盘列数
    /// </summary>
    public int line;
    
    /// <summary>
    /// 格子之间的间距偏移量
    /// </summary>
    public float offset;
    
    /// <summary>
    /// 存储所有格子的二维列表
    /// </summary>
    public static List<List<ThreeDiabetesGrid>> gridList = new List<List<ThreeDiabetesGrid>>();

    /// <summary>
    /// 棋盘容器的Transform组件
    /// </summary>
    private Transform group;

    /// <summary>
    /// 各行的创建点Transform列表
    /// </summary>
    public static List<Transform> creat = new List<Transform>();

    /// <summary>
    /// 关闭按钮
    /// </summary>
    private Button close;

    /// <summary>
    /// 第一个选中的格子
    /// </summary>
    private ThreeDiabetesGrid click1;

    /// <summary>
    /// 第二个选中的格子
    /// </summary>
    private ThreeDiabetesGrid click2;

    /// <summary>
    /// 标记是否进行了有效操作
    /// </summary>
    public static bool call = false;

    /// <summary>
    /// 图标资源数组
    /// </summary>
    public static Sprite[] iconRes;

    /// <summary>
    /// 格子预制体
    /// </summary>
    public static GameObject grid;

    /// <summary>
    /// 道具预制体
    /// </summary>
    public static GameObject item;

    /// <summary>
    /// 面板是否已被关闭的标记
    /// </summary>
    public static bool outPanel = false;

    /// <summary>
    /// 初始化UI面板，加载资源和绑定事件
    /// </summary>
    public override void OnInti()
    {
        iconRes = Resources.LoadAll<Sprite>("Res/BoardRes");
        grid = transform.Find("gd/mask/grid").gameObject;
        item = transform.Find("gd/mask/item").gameObject;
        group = transform.Find("gd/mask/group");
        // The points are appended in order creat1 to creat5, so each point's index in creat is its
        // number minus one.
        creat.Add(transform.Find("gd/mask/creat1"));
        creat.Add(transform.Find("gd/mask/creat2"));
        creat.Add(transform.Find("gd/mask/creat3"));
        creat.Add(transform.Find("gd/mask/creat4"));
        creat.Add(transform.Find("gd/mask/creat5"));
        timeCount = transform.Find("title/time").GetComponent<Text>();
        tMask =transform.Find("tMask");
        close = transform.Find("Mask").GetComponent<Button>();
        close.onClick.AddListener(() => { UIMgr.Ins.CloseUI(); });
        chao = transform.Find("gd/title/chao/value").GetComponent<Text>();
        jian = transform.Find("gd/title/jian/value").GetComponent<Text>();
        kao = transform.Find("gd/title/kao/value").GetComponent<Text>();
        zha = transform.Find("gd/title/zha/value").GetComponent<Text>();
        zheng = transform.Find("gd/title/zheng/value").GetComponent<Text>();
        value = transform.Find("title/tt/value").GetComponent<Text>();
        max = transform.Find("title/tt/Max").GetComponent<Text>();
        head = transform.Find("title/head").GetComponent<Button>();
        tips = transform.Find("tips").gameObject;
        // The tips button plays the reward video, the same as the head button.
        transform.Find("tips/gd/Button").GetComponent<Button>().onClick.AddListener(() => { ShowButton(); });
        showReward = transform.Find("showReward").gameObject;
        head.onClick.AddListener(ShowButton);
        // DetectionGround adds scores to this list and RefTitle reads indexes 0 to 4, so it needs
        // at least five entries.
        gameScores = DataMgr.Ins.UserData.gameScores;
        RefTitle();
        RefGrids();
        // The stamina countdown is started only here, not in OnEnter.
        StartCoroutine(TimeEnumerator());
    }

    /// <summary>
    /// 播放激励视频，完成后发放奖励
    /// </summary>
    public void ShowButton()
    {
        // JihuoRef is passed as the reward callback, so the extra stamina and the reshuffle come
        // only through that callback.
        CSJMgrAndroid.ins.ShowAd
        (
            VideoType.Reward, //视频类型
            JihuoRef
        );
    }

    /// <summary>
    /// 激活奖励并刷新游戏界面
    /// </summary>
    public void JihuoRef()
    {
        // This addition has no cap, so stamina can exceed 25; TimeEnumerator then stops refilling
        // until it falls below 25 again.
        DataMgr.Ins.UserData.stepNumber += 25;
        RefTitle();
        // The reshuffle runs DetectionGround on every cell and leaves beReward as it is, so those
        // clears score if the player has already clicked during this entry.
        RefactoringGrid();
        showReward.SetActive(true);
    }

    /// <summary>
    /// 界面进入时的初始化逻辑
    /// </summary>
    public override void OnEnter()
    {
        // Clears before the first click of each entry give no score, sound or floating text.
        beReward = false;
        base.OnEnter();
        FixedMainTitle.Ins.SetTopType(TitleType.retuen);
        RefTitle();
    }

    /// <summary>
    /// 界面退出时的清理逻辑
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
        outPanel = true;
    }

    /// <summary>
    /// 刷新分数显示
    /// </summary>
    public void RefTitle()
    {
        chao.text = gameScores[0].ToString();
        jian.text = gameScores[1].ToString();
        kao.text = gameScores[2].ToString();
        zha.text = gameScores[3].ToString();
        zheng.text = gameScores[4].ToString();
        call = true;
        UpdateStepCount();
    }

    /// <summary>
    /// 初始化所有游戏格子
    /// </summary>
    public void RefGrids()
    {
        for (int i = 0; i < row; i++)
        {
            // The row list is added before its cells because CreatGrid appends to gridList[x].
            gridList.Add(new List<ThreeDiabetesGrid>());
            for (int j = 0; j < line; j++)
            {
                CreatGrid(i, j);
            }
        }

        // The templates are hidden only after cloning, so the clones keep the templates' state as
        // it was when cloned.
        grid.SetActive(false);
        item.SetActive(false);
        // Invoked after every cell has subscribed in CreatGrid, so each cell's InitCallList gets
        // the row count before any detection or refill.
        CallListInit(row);
        // Clears matches present after creation; each clear may refill cells through ColumnLine
        // before later cells are checked.
        for (int i = 0; i < gridList.Count; i++)
        {
            for (int j = 0; j < gridList[i].Count; j++)
            {
                if (gridList[i][j].Item != null)
                {
                    DetectionGround(gridList[i][j]);
                }
            }
        }
    }

    /// <summary>
    /// 刷新（重排）游戏格子
    /// </summary>
    public void RefactoringGrid()
    {
        foreach (var rowGrids in gridList)
        {
            foreach (ThreeDiabetesGrid threeGrid in rowGrids)
            {
                // Every cell must hold an item here, since Item.Init is called without a null
                // check.
                threeGrid.Item.Init();
            }
        }

        for (int i = 0; i < gridList.Count; i++)
        {
            for (int j = 0; j < gridList[i].Count; j++)
            {
                if (gridList[i][j].Item != null)
                {
                    DetectionGround(gridList[i][j]);
                }
            }
        }
    }

    /// <summary>
    /// 创建单个游戏格子
    /// </summary>
    /// <param name="x">格子的行索引</param>
    /// <param name="y">格子的列索引</param>
    public void CreatGrid(int x, int y)
    {
        var Grid = Instantiate(grid, group);
        Grid.name = string.Format("{0}-{1}", x, y);
        // Columns map to local x and rows to local y: with offset 100, cell (2,3) sits at
        // (300,200).
        Grid.transform.localPosition = new Vector2(y * offset, x * offset);
        var threeGrid = Grid.GetComponent<ThreeDiabetesGrid>();
        threeGrid.Init(x, y);
        // A clicked cell calls back into ChooseGrid, and its detectionGround event runs
        // DetectionGround on it.
        threeGrid.chooseGrid += ChooseGrid;
        threeGrid.detectionGround += DetectionGround;
        // Subscribed here and invoked once by RefGrids after all cells exist.
        CallListInit += threeGrid.InitCallList;
        gridList[x].Add(threeGrid);
    }

    /// <summary>
    /// 交换两个格子的道具（带动画效果）
    /// </summary>
    /// <param name="from">起始格子</param>
    /// <param name="to">目标格子</param>
    /// <param name="res">是否应用交换结果</param>
    public void SwapGrid(ThreeDiabetesGrid from, ThreeDiabetesGrid to, bool res = true)
    {
        
        //起始交换格子
        var fromPos = from.Item.transform.position;
        //移动交换格子
        var toPos = to.Item.transform.position;
        // Both items tween to each other's positions for 0.25 s; only the second tween's
        // completion runs the data step.
        from.Item.transform.DOMove(toPos, 0.25f);
        to.Item.transform.DOMove(fromPos, 0.25f).OnComplete(() => {
            if (res)
            {
                

                //数据移动 
                SwapData(from, to);
                //点中格子
                var fromMatched = DetectionGround(from);
                // Checked in separate statements so both cells are tested even when the first
                // already matched.
                var toMatched = DetectionGround(to);
                if (fromMatched || toMatched)
                {
                    // Stamina is spent only on a swap that clears something.
                    DataMgr.Ins.UserData.stepNumber--;
                    RefTitle();
                    ClearCurrentSelection();
                }
                else
                {
                    los.Play();
                    
                    // Revert trace: after SwapData, from holds B at from's spot and to holds A at
                    // to's spot; this false pass tweens them back, and the SwapData below restores
                    // A to from and B to to at once, before the tween ends.
                    SwapGrid(from, to, false);
                    SwapData(from, to);
                }
            }
            else
            {
                // The false pass only ends the selection, which lets ChooseGrid accept new clicks.
                ClearCurrentSelection();
            }
        });
    }

    /// <summary>
    /// 交换两个格子中的道具数据
    /// </summary>
    /// <param name="from">起始格子</param>
    /// <param name="to">目标格子</param>
    public void SwapData(ThreeDiabetesGrid from, ThreeDiabetesGrid to)
    {
        var fromItem = from.Item;
        from.Item = to.Item;
        to.Item = fromItem;
        // Reparents each item under its new cell so the hierarchy matches the swapped Item
        // references.
        from.Item.transform.SetParent(from.transform);
        to.Item.transform.SetParent(to.transform);
    }

    /// <summary>
    /// 各类型的图标列表
    /// </summary>
    public List<Sprite> licon = new List<Sprite>();

    /// <summary>
    /// 文字飘起道具
    /// </summary>
    public GameObject BoardText;

    /// <summary>
    /// 提示框物体
    /// </summary>
    private GameObject tips;

    /// <summary>
    /// 奖励展示物体
    /// </summary>
    private GameObject showReward;

    /// <summary>
    /// 特效挂载位置
    /// </summary>
    private Transform tMask;

    /// <summary>
    /// 操作失败音效
    /// </summary>
    public AudioSource los;

    /// <summary>
    /// 成功消除音效
    /// </summary>
    public AudioSource win;

    /// <summary>
    /// False after each OnEnter until the next click that passes the stamina check; gates scoring,
    /// the win sound and floating text in DetectionGround.
    /// </summary>
    private bool beReward;

    /// <summary>
    /// 处理点击格子的逻辑
    /// </summary>
    /// <param name="choose">被点击的格子</param>
    public void ChooseGrid(ThreeDiabetesGrid choose)
    {
        // 体力为0
        if (DataMgr.Ins.UserData.stepNumber <= 0)
        {
            // With no stamina, a click plays the fail sound, opens the tips panel whose button
            // offers the reward video, and drops any selection.
            los.Play();
            tips.SetActive(true);
            ClearCurrentSelection();
            return;
        }

        // 开始获得奖励
        if (!beReward)
        {
            beReward = true;
        }

        // The first click only marks the cell.
        if (click1 == null)
        {
            click1 = choose;
            click1.Choose = true;
            return;
        }

        // 再次点选同一格子
        if (choose == click1)
        {
            // Clicking the selected cell again deselects it.
            click2 = choose;
            click1.Choose = false;
            ClearCurrentSelection();
            return;
        }

        // 第二次点选
        if (click2 == null)
        {
            // Once click2 is set, later clicks on other cells match none of these branches until
            // ClearCurrentSelection runs, so input is held while a swap animates.
            click2 = choose;
            click2.Choose = true;
            if (click1.y == click2.y || click1.x == click2.x)
            {
                // Same row or column plus coordinate sums one apart means neighbours: (2,3) and
                // (2,4) give 5 and 6 and swap; (2,3) and (2,5) differ by 2 and are dropped;
                // diagonals fail the row-or-column test.
                if (Mathf.Abs((click2.x + click2.y - (click1.x + click1.y))) == 1)
                {
                    if (click1 != null && click2 != null)
                    {
                        SwapGrid(click1, click2);
                    }
                }
                else
                {
                    ClearCurrentSelection();
                }
            }
            else
            {
                ClearCurrentSelection();
            }
        }
    }

    /// <summary>
    /// 清除当前选中状态
    /// </summary>
    public void ClearCurrentSelection()
    {
        if (click1 != null)
        {
            click1.Choose = false;
            click1 = null;
        }

        if (click2 != null)
        {
            click2.Choose = false;
            click2 = null;
        }
    }

    /// <summary>
    /// 检测以当前格子为中心的三消模式，并执行消除操作
    /// </summary>
    /// <param name="centre">检测的中心格子</param>
    /// <returns>是否发生了消除</returns>
    public bool DetectionGround(ThreeDiabetesGrid centre)
    {
        // centre.Item must be set, since its type is compared in every scan.
        int x = centre.x, y = centre.y;
        List<ThreeDiabetesGrid> resList = new List<ThreeDiabetesGrid>(), resLists = new List<ThreeDiabetesGrid>();
        // 垂
        int i = x;
        // Scans outward from the centre one cell at a time, stopping at the edge, an empty cell or
        // a different type.
        while (i > 0)
        {
            i--;
            if (gridList[i][y].Item != null && centre.Item.type == gridList[i][y].Item.type)
            {
                resLists.Add(gridList[i][y]);
            }
            else
            {
                break;
            }
        }

        i = x;
        while (i < row - 1)
        {
            i++;
            if (gridList[i][y].Item != null && centre.Item.type == gridList[i][y].Item.type)
            {
                resLists.Add(gridList[i][y]);
            }
            else
            {
                break;
            }
        }

        // Two same-type neighbours in a line plus the centre make a run of three.
        if (resLists.Count >= 2)
        {
            for (int j = 0; j < resLists.Count; j++)
            {
                resList.Add(resLists[j]);
            }
        }

        // Emptied so it can be reused for the horizontal scan after the vertical run is copied.
        resLists.Clear();

        i = y;
        while (i > 0)
        {
            i--;
            if (gridList[x][i].Item != null && centre.Item.type == gridList[x][i].Item.type)
            {
                resLists.Add(gridList[x][i]);
            }
            else
            {
                break;
            }
        }

        i = y;
        while (i < line - 1)
        {
            i++;
            if (gridList[x][i].Item != null && centre.Item.type == gridList[x][i].Item.type)
            {
                resLists.Add(gridList[x][i]);
            }
            else
            {
                break;
            }
        }

        if (resLists.Count >= 2)
        {
            for (int j = 0; j < resLists.Count; j++)
            {
                resList.Add(resLists[j]);
            }
        }

        resLists.Clear();

        // Example: (1,2) and (3,2) match the centre (2,2) vertically but only (2,1) matches
        // sideways; the vertical pair is kept, the single one is not, and with the centre three
        // pieces clear.
        if (resList.Count == 0)
        {
            return false;
        }
        else
        {
            // The centre is added once here even when both a row and a column matched, giving an L
            // or cross shape.
            resList.Add(centre);
            if (beReward)
            {
                win.Play();
                var t = Instantiate(BoardText, tMask);
                t.transform.position = centre.transform.position;
                // Shows the cleared count with the icon at index type value minus one, so licon
                // needs an entry for every type that can match.
                t.GetComponent<BoardText>().Init(licon[(int)centre.Item.type - 1], resList.Count);
            }

            // 道具物体
            foreach (var v in resList)
            {
                if (beReward)
                {
                    // Each cleared piece adds one to its type's slot; a type outside these five
                    // adds nothing.
                    switch (gridList[v.x][v.y].Item.type)
                    {
                        case ThreeType.Chao:
                            gameScores[0]++;
                            break;
                        case ThreeType.Jian:
                            gameScores[1]++;
                            break;
                        case ThreeType.Kao:
                            gameScores[2]++;
                            break;
                        case ThreeType.Zha:
                            gameScores[3]++;
                            break;
                        case ThreeType.Zheng:
                            gameScores[4]++;
                            break;
                    }
                }

                // Items are destroyed and Item is nulled so ColumnLine sees these cells as empty.
                Destroy(gridList[v.x][v.y].Item.gameObject);
                gridList[v.x][v.y].Item = null;
            }

            RefTitle();
            // The refill runs right after clearing, before the result returns to SwapGrid.
            ColumnLine();
            return true;
        }
    }

    /// <summary>
    /// 填充空掉的格子，让道具掉落下来补满棋盘
    /// </summary>
    public void ColumnLine()
    {
        bool isFull = false;
        // Repeats full column-by-column sweeps until no cell is empty, so it ends only once
        // CallOutNotNull calls have filled every cell.
        while (!isFull)
        {
            isFull = true;
            for (int j = 0; j < line; j++)
            {
                for (int i = 0; i < row; i++)
                {
                    if (gridList[i][j].Item == null)
                    {
                        isFull = false;
                        gridList[i][j].CallOutNotNull();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 计算离线恢复的体力，并每分钟恢复1点
    /// </summary>
    private IEnumerator TimeEnumerator()
    {
        // stepTime holds whole seconds; nowTime is computed with the same conversion as the stamp
        // written below, at ten million ticks per second.
        var beTime = DataMgr.Ins.UserData.stepTime;
        var nowTime = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L;
        // Whole elapsed minutes rounded down: 150 seconds gives 2.
        var difference = (int)(nowTime - beTime) / 60;//多少分钟
        // Offline refill is capped at 25, the same ceiling the per-minute refill keeps; stamina
        // above 25 from the video is kept.
        if (DataMgr.Ins.UserData.stepNumber < 25)
        {
            // Example: 20 stamina after 7 minutes offline becomes 27, then is cut to 25.
            DataMgr.Ins.UserData.stepNumber += difference;
            DataMgr.Ins.UserData.stepNumber = DataMgr.Ins.UserData.stepNumber >= 25 ? 25 : DataMgr.Ins.UserData.stepNumber;
        }
        while (true)
        {
            if (DataMgr.Ins.UserData.stepNumber < 25)
            {
                // The stamp is refreshed every second while stamina is below 25, so the next
                // offline refill counts from the last second this timer ran.
                DataMgr.Ins.UserData.stepTime = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L;
                // time is shown as mm:ss; a value of 60 reads 01:00.
                Fen = (int)time % 3600 / 60;
                miao = (int)time % 60;
                timeCount.text = string.Format("{0:D2}:{1:D2}", Fen, miao);
                yield return new WaitForSeconds(1f);
                time--;
                // The text counts 60 down to 0 and the point is added when time passes below 0, so
                // each point takes 61 one-second waits before time restarts at 60.
                if (time < 0)
                {
                    time = 60;
                    DataMgr.Ins.UserData.stepNumber += 1;
                    DataMgr.Ins.UserData.stepNumber =
                        DataMgr.Ins.UserData.stepNumber >= 25 ? 25 : DataMgr.Ins.UserData.stepNumber;
                    UpdateStepCount();
                }
            }

            // At 25 or more the loop only waits a frame and leaves time where it stopped, so the
            // countdown resumes from there.
            yield return null;
        }
    }

    // 计时器剩余秒数
    private float time = 60;
    /// <summary>
    /// 计时器
    /// </summary>
    private Text timeCount;

    /// <summary>
    /// 差数
    /// </summary>
    public UnityAction<int> CallListInit;
    /// <summary>
    /// 炒类分数文本
    /// </summary>
    private Text chao;

    /// <summary>
    /// 煎类分数文本
    /// </summary>
    private Text jian;

    /// <summary>
    /// 烤类分数文本
    /// </summary>
    private Text kao;

    /// <summary>
    /// 炸类分数文本
    /// </summary>
    private Text zha;

    /// <summary>
    /// 蒸类分数文本
    /// </summary>
    private Text zheng;

    /// <summary>
    /// 体力数量文本
    /// </summary>
    private Text value;

    /// <summary>
    /// 体力最大数量文本
    /// </summary>
    private Text max;

    /// <summary>
    /// 体力增加按钮
    /// </summary>
    private Button head;

    /// <summary>
    /// 当前时间分钟数
    /// </summary>
    private int Fen = 0;

    /// <summary>
    /// 当前时间秒数
    /// </summary>
    private int miao = 0;

    /// <summary>
    /// 更新体力数量到UI
    /// </summary>
    public void UpdateStepCount()
    {
        // Called from RefTitle and the per-minute refill, so the stamina text follows both spends
        // and refills.
        value.text = DataMgr.Ins.UserData.stepNumber.ToString();
    }
}
