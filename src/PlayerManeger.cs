/*
 * Keeps every walking character in the scene. It spawns them from template transforms, ticks them
 * each frame, and drops each one whose status reaches DIE. Ordinary visitors come on a clock whose
 * gap shrinks as the ShengWang coin count grows, and the 30th and 50th visitor counts also bring a
 * ChuanDan or QiGai player and a ShangRen player. It also owns two tables keyed by path node id:
 * fishSeatMap holds the seat states that visitors reserve, occupy and free, and jinbiNodeMap holds
 * the coins piled at each building, which QiGaiPlayer reads and clears. The templates and the
 * PathManager node lists must exist before the matching create calls run.
 */
using SELVERA_C.FishingGroundMode;
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PlayerManeger
{
    /// <summary>
    /// Live visitors; entries are removed in Update once they report DIE.
    /// </summary>
    public List<Player> visitorList;
    public List<ShangRenPlayer> shangRenList;
    public List<QiGaiPlayer> qigaiList;
    public List<ChuanDanPlayer> chuandanList;
    public List<GuidePlayer> guideList;
    /// <summary>
    /// Visitor templates; CreateVistoer clones one picked at random, so it needs at least one
    /// entry.
    /// </summary>
    public List<Transform> visitorTsfmList;
    public List<Vector2> coinPosList;//金币位置
    /// <summary>
    /// Seat state per fishing node id, holding FishingSeatStatus values as ints; the constructor
    /// fills it with every fishing node.
    /// </summary>
    public Dictionary<int, int> fishSeatMap;//鱼塘状态 ;
    private static PlayerManeger _instance;
    /// <summary>
    /// Created lazily on first read, which runs the constructor and so needs PathManager's node
    /// lists to be ready.
    /// </summary>
    public static PlayerManeger Ins
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PlayerManeger();
            }
            return _instance;
        }
    }

    public static int testIdleSeatCount;
    public static int testGetSeatCount;

    /// <summary>
    /// Unix seconds of the last visitor spawn; starting at 0 makes the first Update spawn at once.
    /// </summary>
    private long refreshTimes = 0;
    private long refreshPlayerTimeSpand = 10;
    /// <summary>
    /// Set whenever a building's coins change; callers poll it with getBRefreshJinbiNode and reset
    /// it with setBRefreshJinbiNode.
    /// </summary>
    private bool bRefreshJinbiNode;

    public PlayerManeger()
    {
        this.visitorList = new List<Player>();
        this.shangRenList = new List<ShangRenPlayer>();
        this.qigaiList = new List<QiGaiPlayer>();
        this.chuandanList = new List<ChuanDanPlayer>();
        this.guideList = new List<GuidePlayer>();
        this.visitorTsfmList = new List<Transform>();
        this.coinPosList = new List<Vector2>();
        this.fishSeatMap = new Dictionary<int, int>();
        this.jinbiNodeMap = new Dictionary<int, int>();

        List<PathNode> fishNodeList = PathManager.Ins.getFishNodeList();
        for (var i = 0; i < fishNodeList.Count; i++)
        {
            // Every fishing node starts KONGXIAN; Add throws if two nodes share an id.
            fishSeatMap.Add(fishNodeList[i].id, (int)FishingSeatStatus.KONGXIAN);
        }

        List<PathNode> jinbiNodeList = PathManager.Ins.getJinbiNodeList();
        for (var i = 0; i < jinbiNodeList.Count; i++)
        {
            jinbiNodeMap.Add(jinbiNodeList[i].id, 0);
        }

        bRefreshJinbiNode = false;
        RefreshPlayerCount = 0;
        createQiGaiPlayerCount =  new List<int>();
        createShangrenPlayerCount = new List<int>();
    }

    public void Update()
    {
        // Seconds since the Unix epoch rounded to a whole number, so the spawn check below changes
        // at most once a second.
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        long curTime = Convert.ToInt64(ts.TotalSeconds);

        if (guideIsWorking())
        {
            // While any guide is working, visitors spawn every 3 seconds.
            refreshPlayerTimeSpand = 3;
        }
        else
        {
            // Integer division: ShengWang 0 gives 500/100+5 = 10 s, 150 gives 500/250+5 = 7 s, and
            // anything above 400 floors to the minimum of 5 s.
            refreshPlayerTimeSpand = 500 / (DataMgr.Ins.UserData.getUserCoin(CoinType.ShengWang)+100)+ 5;
        }

        if (curTime - refreshTimes >= refreshPlayerTimeSpand)
        {
            refreshTimes = curTime;
            CreateVistoer();
            RefreshPlayerCount++;
        }

        // Walks backward so removing a dead entry does not shift the ones still to visit; the next
        // three lists use the same pattern.
        for (int i = visitorList.Count - 1; i >= 0; i--)
        {
            Player player = visitorList[i];
            player.Update();
            if (player.GetPlayerMoveStauts() == Player.PlayerMoveStauts.DIE)
            {
                visitorList.Remove(player);
            }
        }

        for (int i = qigaiList.Count - 1; i >= 0; i--)
        {
            QiGaiPlayer player = qigaiList[i];
            player.Update();
            if (player.GetMoveStauts() == QiGaiPlayer.QiGaiMoveStauts.DIE)
            {
                qigaiList.Remove(player);
            }
        }

        for (int i = chuandanList.Count - 1; i >= 0; i--)
        {
            ChuanDanPlayer player = chuandanList[i];
            player.Update();
            if (player.GetMoveStauts() == ChuanDanPlayer.ChuanDanMoveStauts.DIE)
            {
                chuandanList.Remove(player);
            }
        }

        for (int i = shangRenList.Count - 1; i >= 0; i--)
        {
            ShangRenPlayer player = shangRenList[i];
            player.Update();
            if (player.GetMoveStauts() == ShangRenPlayer.ShangRenMoveStauts.DIE)
            {
                shangRenList.Remove(player);
            }
        }

        // Guides are never removed here; they only get UpdateGuide.
        for (int i = 0; i < guideList.Count; i++)
        {
            guideList[i].UpdateGuide();
        }


        // Update runs every frame but RefreshPlayerCount only moves on a spawn, so the Contains
        // check keeps a count such as 30 from spawning again every frame until the next visitor.
        // At 30, 60, 90, 120 and 150, a coin flip picks ChuanDan or QiGai.
        if (RefreshPlayerCount > 0 && RefreshPlayerCount % 30 == 0)
        {
            if (!createQiGaiPlayerCount.Contains(RefreshPlayerCount))
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    CreateChuanDanPlayer();
                }
                else
                {
                    CreateQiGaiPlayer();
                }
                createQiGaiPlayerCount.Add(RefreshPlayerCount);
            }
        }

        // ShangRen players come at 50, 100 and 150, guarded the same way.
        if (RefreshPlayerCount > 0 && RefreshPlayerCount % 50 == 0)

        {
            if (!createShangrenPlayerCount.Contains(RefreshPlayerCount))
            {
                CreateShangRenPlayer();
                createShangrenPlayerCount.Add(RefreshPlayerCount);
            }
        }

        // At 150 both special spawns above have already fired this frame. The counter and guard
        // lists then restart, and a count of 0 fails the > 0 checks until the next visitor.
        if (RefreshPlayerCount > 0 && RefreshPlayerCount % 150 == 0)
        {
            RefreshPlayerCount = 0;
            createQiGaiPlayerCount.Clear();
            createShangrenPlayerCount.Clear();
        }
    }


    private bool guideIsWorking()
    {
        for (int i = 0; i < guideList.Count; i++)
        {
            if (guideList[i].isWorking())
            {
                return true;
            }
        }
        return false;
    }

    public void AddVisitorTmpList(Transform Tsfm)
    {
        this.visitorTsfmList.Add(Tsfm);
    }

    public Transform guideTsf;
    public int RefreshPlayerCount;

    public void SetQiGaiTsf(Transform Tsfm)
    {
        this.qigaiTsf = Tsfm;
    }

    public Transform shangrenTsf;
    public Transform qigaiTsf;
    public Transform chuandanTsf;

    public void SetShangRenTsf(Transform Tsfm)
    {
        this.shangrenTsf = Tsfm;
    }

    public void SetChuanDanTsf(Transform Tsfm)
    {
        this.chuandanTsf = Tsfm;
    }


    /// <summary>
    /// Unlike the other setters, this wraps the transform in a GuidePlayer at once and starts
    /// ticking it.
    /// </summary>
    public void AddGuideTmpList(Transform Tsfm,Transform popTsfm)
    {
        GuidePlayer player = new GuidePlayer(Tsfm, popTsfm);
        guideList.Add(player);
    }

    public void CreateVistoer()
    {
        List<PathNode> allPathList = new List<PathNode>();
        // Reseeds Unity's shared generator from the clock's ticks cast to int before each spawn,
        // which also sets the sequence for any later Random.Range call.
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
        // The int overload excludes the upper bound, so every template index can come up; an empty
        // list makes the indexing below throw.
        int rIndex = UnityEngine.Random.Range(0, visitorTsfmList.Count);

        //旅客角色
        GameObject newPlayerObj = GameObject.Instantiate(visitorTsfmList[rIndex].gameObject, visitorTsfmList[rIndex].parent);
        Transform newPlayerTransform = newPlayerObj.transform;

        PathNode fishingNode = null;
        PathNode stayNode = null;
        int fishingSeatNodeId = -1;

        // Half of visitors try to reserve a free seat; a full pond leaves fishingNode null.
        int ifHasFishing = UnityEngine.Random.Range(0, 2);
        if (ifHasFishing == 1)
        {
            int fishingSeatId = yudingFishingSeat("create player");
            if (fishingSeatId != -1)
            {
                fishingNode = PathManager.Ins.GetPathNode(fishingSeatId);
                fishingSeatNodeId = fishingSeatId;
            }
        }

        // A seated visitor then goes to HOTEL or YUJU with equal odds. One without a seat uses
        // HOTEL as its first stop and YUJU as its second.
        if (fishingNode != null)
        {
            int rStayIndex = UnityEngine.Random.Range(0, 2);
            if (rStayIndex == 1)
            {
                stayNode = PathManager.Ins.GetPathNode(NodeType.HOTEL);
            }
            else
            {
                stayNode = PathManager.Ins.GetPathNode(NodeType.YUJU);
            }
        }
        else
        {
            fishingNode = PathManager.Ins.GetPathNode(NodeType.HOTEL);
            stayNode = PathManager.Ins.GetPathNode(NodeType.YUJU);
        }

        PathNode birthNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);
        // The route is birth, first stop, second stop, then birth again.
        List<PathNode> birthPath = PathManager.Ins.GetOnePath(birthNode.id, fishingNode.id);
        List<PathNode> fishingPath = PathManager.Ins.GetOnePath(fishingNode.id, stayNode.id);
        List<PathNode> stayPath = PathManager.Ins.GetOnePath(stayNode.id, birthNode.id);

        // Each later segment starts on the node the previous one ended on, so its first node is
        // dropped to avoid visiting that joint twice; an empty segment would throw here.
        fishingPath.Remove(fishingPath[0]);
        stayPath.Remove(stayPath[0]);

        allPathList.AddRange(birthPath);
        allPathList.AddRange(fishingPath);
        allPathList.AddRange(stayPath);

        newPlayerTransform.localPosition = birthNode.pos;
        newPlayerObj.SetActive(true);
        Player newPlayer = new Player(newPlayerTransform);
        newPlayer.SetWalkPath(allPathList);

        // Only a reserved seat is handed to the player; -1 means none.
        if (fishingSeatNodeId != -1)
        {
            newPlayer.SetFishingSeatNodeId(fishingSeatNodeId);
        }

        visitorList.Add(newPlayer);
    }

    public List<Player> getPlayerList()
    {
        return this.visitorList;
    }

    public PathNode getKongXianSeatNode()
    {
        return PathManager.Ins.fishingNodeList[0];
    }

    /// <summary>
    /// Unknown ids are ignored with no change.
    /// </summary>
    public void setFishingSeatStatus(int PathNodeId, int status)
    {
        if (fishSeatMap.ContainsKey(PathNodeId))
        {
            fishSeatMap[PathNodeId] = status;
        }
    }

    /// <summary>
    /// Moves a seat from YUDING to ZHANYONG. It returns false for unknown ids or any other state,
    /// so a seat is only taken after it has been reserved.
    /// </summary>
    public bool seatFishing(int pathNodeId)
    {
        if (fishSeatMap.ContainsKey(pathNodeId))
        {
            if (fishSeatMap[pathNodeId] == (int)FishingSeatStatus.YUDING)
            {
                fishSeatMap[pathNodeId] = (int)FishingSeatStatus.ZHANYONG;

                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Frees a reserved or occupied seat; a seat already KONGXIAN, or an unknown id, returns false.
    /// </summary>
    public bool seatIdle(int pathNodeId,string type)
    {
        if (fishSeatMap.ContainsKey(pathNodeId))
        {
            if (fishSeatMap[pathNodeId] == (int)FishingSeatStatus.YUDING || fishSeatMap[pathNodeId] == (int)FishingSeatStatus.ZHANYONG)
            {
                fishSeatMap[pathNodeId] = (int)FishingSeatStatus.KONGXIAN;
                return true;
            }
        }

        return false;
    }

    private int getIdleSeatCount()
    {
        int count = 0;
        foreach (var key in fishSeatMap)
        {
            if (key.Value == (int)FishingSeatStatus.KONGXIAN)
            {
                count = count + 1;
            }
        }

        return count;
    }


    /// <summary>
    /// Reserves the first free seat in dictionary order and returns its node id, or -1 when none is
    /// free. It returns right after the write, so the enumerator is never advanced after the
    /// dictionary has changed.
    /// </summary>
    public int yudingFishingSeat(string type)
    {
        foreach (var key in fishSeatMap)
        {
            if (key.Value == (int)FishingSeatStatus.KONGXIAN)
            {
                fishSeatMap[key.Key] = (int)FishingSeatStatus.YUDING;
                return key.Key;
            }
        }
        return -1;
    }

    /// <summary>
    /// Ids not in the map are ignored, yet the refresh flag is still raised.
    /// </summary>
    public void addJianzhuJinbi(int nodeId, int addCoin)
    {
        if (jinbiNodeMap.ContainsKey(nodeId))
        {
            jinbiNodeMap[nodeId] = jinbiNodeMap[nodeId] + addCoin;
        }

        bRefreshJinbiNode = true;
    }

    /// <summary>
    /// QiGaiPlayer calls this when it reaches a coin node.
    /// </summary>
    public void zeroJianzhuJinbi(int nodeId)
    {
        if (jinbiNodeMap.ContainsKey(nodeId))
        {
            jinbiNodeMap[nodeId] = 0;
        }
        bRefreshJinbiNode = true;
    }

    public bool getBRefreshJinbiNode()
    {
        return bRefreshJinbiNode;
    }

    public void setBRefreshJinbiNode(bool bRefresh)
    {
        bRefreshJinbiNode = bRefresh;
    }

    public Dictionary<int, int> jinbiNodeMap;

    /// <summary>
    /// Returns the dictionary itself, so callers see the current counts and could change them.
    /// </summary>
    public Dictionary<int, int> getJianzhuJinbiMap()
    {
        return jinbiNodeMap;
    }

    /// <summary>
    /// Unknown ids read as 0, the same as a building with no coins.
    /// </summary>
    public int getJianzhuJinbi(int nodeId)
    {
        if (jinbiNodeMap.ContainsKey(nodeId))
        {
            return jinbiNodeMap[nodeId];
        }
        else
        {
            return 0;
        }
    }

    public void addFishingPlayer()
    {

    }

    /// <summary>
    /// Needs SetChuanDanTsf first. The clone goes under the template's parent, and the
    /// ChuanDanPlayer constructor sets it up from there.
    /// </summary>
    public void CreateChuanDanPlayer()
    {
        GameObject newPlayerObj = GameObject.Instantiate(chuandanTsf.gameObject, chuandanTsf.parent);
        Transform newPlayerTransform = newPlayerObj.transform;

        ChuanDanPlayer newPlayer = new ChuanDanPlayer(newPlayerTransform);
        chuandanList.Add(newPlayer);
    }


    /// <summary>
    /// Needs SetQiGaiTsf first; the QiGaiPlayer constructor plans its route and shows it.
    /// </summary>
    public void CreateQiGaiPlayer()
    {
        GameObject newPlayerObj = GameObject.Instantiate(qigaiTsf.gameObject, qigaiTsf.parent);
        Transform newPlayerTransform = newPlayerObj.transform;

        QiGaiPlayer newPlayer = new QiGaiPlayer(newPlayerTransform);
        qigaiList.Add(newPlayer);
    }

    /// <summary>
    /// Needs SetShangRenTsf first; the clone goes under the template's parent.
    /// </summary>
    public void CreateShangRenPlayer()
    {
        GameObject newPlayerObj = GameObject.Instantiate(shangrenTsf.gameObject, shangrenTsf.parent);
        Transform newPlayerTransform = newPlayerObj.transform;
        ShangRenPlayer newPlayer = new ShangRenPlayer(newPlayerTransform);
        shangRenList.Add(newPlayer);
    }


    /// <summary>
    /// Refresh counts at which a special spawn has already happened in the current 150-count cycle;
    /// Update clears both at 150.
    /// </summary>
    public List<int> createQiGaiPlayerCount;
    public List<int> createShangrenPlayerCount;

    /// <summary>
    /// Seat states stored as ints in fishSeatMap. KONGXIAN is set by the constructor and seatIdle,
    /// YUDING by yudingFishingSeat, and ZHANYONG by seatFishing.
    /// </summary>
    public enum FishingSeatStatus
    {
        NULL = 0,
        KONGXIAN = 1,
        YUDING = 2,
        ZHANYONG = 3
    }
}
