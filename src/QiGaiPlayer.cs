/*
 * Drives one clickable wandering character. From the birth node it walks to whichever building
 * with coins in PlayerManeger's coin table is the fewest path nodes away, clears that building's
 * coins on arrival and plans again, or heads for one of three fixed nodes when no building has
 * coins. Every click pauses it for a short scale pulse and lowers a progress bar, and ten clicks
 * or the end of its lifetime set it to DIE. PlayerManeger drops it from qigaiList once it reports
 * DIE, and its Update destroys the GameObject when it runs in that state. A tip bubble cycles on
 * and off while it stays, and Leave routes it back to the birth node.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QiGaiPlayer
{
    private const int maxClickTimes = 10;//最大点击次数10
    private const float moveSpeed = 1.35f;//移动速度1.35
    /// <summary>
    /// Compared against differences of Tools.ToTimestamp, so it is in that function's units.
    /// </summary>
    private const int maxExistTimeSpand = 50;//最大存在时间50
    private int showTipTime = 2;//显示气泡时间
    private int showNoTipTime = 8;//不显示气泡时间
    private Transform transform;//本体trasform
    private Transform playerTransform;//动画Trasform
    private int clickTimes;//点击次数
    private long createTime;//创建时间

    private List<PathNode> walkPath;//移动路径
    private PathNode startNode;//起点
    private PathNode targetNode;//目标点
    private QiGaiMoveStauts moveStatus;//移动状态
    private int targetNodeIndex;//当前目标点索引
    private bool isLeave;//是否离开

    /// <summary>
    /// While the character stays, this bubble is shown for showTipTime and then hidden for
    /// showNoTipTime, in turn.
    /// </summary>
    private UnityEngine.GameObject tipObj;
    private long showTipStartTime;//气泡显示当前时间
    private long showNoTipStratTime;//气泡不显示当前时间
    private bool bShowTip;//要显示文字
    private bool bUpdateTip;//打开或关闭文字

    Transform jinduTsf;//点击进度条
    Transform jindutiaoTsf;//点击进度条

    GameObject xingxingObj;//星星

    /// <summary>
    /// Expects child objects qigai_player, jindu, jindu/jindutiao, xingxing and tip, plus a Button
    /// on the root; a missing xingxing or tip child throws here.
    /// </summary>
    public QiGaiPlayer(Transform tsf)
    {
        transform = tsf;
        playerTransform = tsf.Find("qigai_player");
        jinduTsf = tsf.Find("jindu");
        jindutiaoTsf = tsf.Find("jindu/jindutiao");
        xingxingObj = tsf.Find("xingxing").gameObject;
        clickTimes = 0;
        createTime = Tools.ToTimestamp(DateTime.Now);
        startNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);
        createWalkPath(startNode);
        transform.localPosition = startNode.pos;
        moveStatus = QiGaiMoveStauts.MOVE;
        transform.GetComponent<Button>().onClick.AddListener(OnClick);
        transform.gameObject.SetActive(true);
        isLeave = false;
        tipObj = tsf.Find("tip").gameObject;
        showTipStartTime = Tools.ToTimestamp(DateTime.Now);
        showNoTipStratTime = showTipStartTime;
        bShowTip = false;
        bUpdateTip = false;
        bClickShow = false;
    }

    public void Update()
    {
        // The Animator parameter status takes the enum's number: 0 STAND, 1 MOVE, 2 DIE.
        playerTransform.GetComponent<Animator>().SetInteger("status", (int)moveStatus);
        long curTime = Tools.ToTimestamp(DateTime.Now);
        // The lifetime limit applies only before Leave; after Leave the character lives until it
        // reaches the birth node.
        if (curTime - createTime > maxExistTimeSpand && !isLeave) Die();
        if (moveStatus == QiGaiMoveStauts.MOVE)
        {
            Move();
        }
        else if (moveStatus == QiGaiMoveStauts.STAND)
        {

        }
        else if (moveStatus == QiGaiMoveStauts.DIE)
        {
            // Destroys the object and returns, skipping the bubble logic.
            GameObject.Destroy(transform.gameObject);
            return;
        }

        if (!isLeave)
        {
            // With whole-number timestamps and strict >, the bubble stays hidden for 9 units and
            // then shows for 3 (8 and 2, plus one) before hiding again.
            if (!bShowTip && (curTime - showNoTipStratTime) > showNoTipTime)
            {
                bShowTip = true;
                showTipStartTime = curTime;
                bUpdateTip = true;
            }

            if (bShowTip && (curTime - showTipStartTime) > showTipTime)
            {
                bShowTip = false;
                showNoTipStratTime = curTime;
                bUpdateTip = true;
            }

            // The bubble object is only touched when its state changes, not every frame.
            if (bUpdateTip)
            {
                if (bShowTip)
                {
                    tipObj.SetActive(true);
                }
                else
                {
                    tipObj.SetActive(false);
                }
                bUpdateTip = false;
            }
        }
        else
        {
            // Leave sets bUpdateTip, so the bubble is hidden once on departure.
            if (bUpdateTip)
            {
                tipObj.SetActive(false);
                bUpdateTip = false;
            }
        }
    }

    /// <summary>
    /// 死亡
    /// </summary>
    private void Die()
    {
        moveStatus = QiGaiMoveStauts.DIE;
    }

    public void Leave()
    {
        // The new target becomes walkPath[0], so the character first walks back to the turn-back
        // node and then follows the shortest path to birth. Coins are no longer collected once
        // isLeave is true.
        PathNode newStartNode = GetNewStartNode();
        if (newStartNode == null)
        {
            moveStatus = QiGaiMoveStauts.DIE;
            Die();
        }
        else
        {
            PathNode birthNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);
            List<PathNode> path = PathManager.Ins.GetMinPath(newStartNode.id, birthNode.id);
            walkPath = path;
            targetNode = walkPath[0];
            targetNodeIndex = 0;
            CheckReverseScale(transform.localPosition, newStartNode.pos);
        }
        isLeave = true;
        bUpdateTip = true;
    }

    /// <summary>
    /// Reads PlayerManeger's coin table live; a building counts only while its value is above 0 and
    /// the path to it has more than one node.
    /// </summary>
    private void createWalkPath(PathNode startNode)
    {
        List<List<PathNode>> pathList = new List<List<PathNode>>();

        //查看有金币的建筑算路径
        Dictionary<int, int> map = PlayerManeger.Ins.getJianzhuJinbiMap();
        foreach (var key in map)
        {
            if (key.Value > 0)
            {
                List<PathNode> path = PathManager.Ins.GetMinPath(startNode.id, key.Key);
                if (path != null && path.Count > 1)
                {
                    pathList.Add(path);
                }
            }
        }

        // minPath 0 marks that nothing is picked yet. Ties keep the earlier path, so lengths 5, 3,
        // 3 pick the first 3-node path.
        int minPath = 0;
        List<PathNode> shortPath = null;
        //找最短路径，步数最少的
        if (pathList.Count > 0)
        {
            for (int i = 0; i < pathList.Count; i++)
            {
                int pathCount = pathList[i].Count;
                if (minPath == 0)
                {
                    minPath = pathCount;
                    shortPath = pathList[i];
                }
                else
                {
                    if (pathCount < minPath)
                    {
                        minPath = pathCount;
                        shortPath = pathList[i];
                    }
                }
            }
        }
        else
        {
            //无金币则在店铺区域转圈圈
            PathNode workAreaNode = PathManager.Ins.GetPathNode(84);

            // Range(0, 3) gives 0, 1 or 2 with equal odds: 0 picks node 81, 1 picks node 82, and 2
            // keeps node 84.
            int rArea = UnityEngine.Random.Range(0, 3);
            if (rArea == 0)
            {
                workAreaNode = PathManager.Ins.GetPathNode(81);
            }
            else if (rArea == 1)
            {
                workAreaNode = PathManager.Ins.GetPathNode(82);
            }
            shortPath = PathManager.Ins.GetMinPath(startNode.id, workAreaNode.id);
        }

        // Index 0 is treated as the current node, so walking starts at index 1. A one-node path
        // leaves the previous walkPath and target in place.
        if (shortPath.Count > 1)
        {
            walkPath = shortPath;
            targetNode = walkPath[1];
            targetNodeIndex = 1;
        }
    }

    private void Move()
    {
        // Steps toward the target by moveSpeed on each Update call.
        transform.localPosition = Tools.CalPointBySpeed(transform.localPosition, targetNode.pos, moveSpeed);
        double distance = Tools.CalDistance(transform.localPosition, targetNode.pos);
        // Any JINBI-type target counts as reached within 30 units, even one passed on the way. Its
        // coins are cleared and a new route starts from it, returning before the 2-unit check.
        if (distance < 30 && targetNode.type == NodeType.JINBI)
        {
            if (!isLeave)
            {
                PlayerManeger.Ins.zeroJianzhuJinbi(targetNode.id);
                createWalkPath(targetNode);
                return;
            }
        }

        // At the end of the path, a leaving character at BIRTH dies; otherwise it plans again from
        // where it stands.
        if (distance <= 2f)
        {
            PathNode nextNode = GetNextNode();
            if (nextNode != null)
            {
                CheckReverseScale(targetNode.pos, nextNode.pos);
                targetNode = nextNode;
            }
            else
            {
                if (targetNode.type == NodeType.BIRTH && isLeave == true)
                {
                    Die();
                }
                else
                {
                    createWalkPath(targetNode);
                }
            }
        }

    }

    /// <summary>
    ///获取下一个点
    /// </summary>
    /// <returns></returns>
    private PathNode GetNextNode()
    {
        // Returns null at the last index, which Move reads as the end of the path.
        if (targetNodeIndex < walkPath.Count - 1)
        {
            targetNodeIndex++;
            return walkPath[targetNodeIndex];
        }
        return null;
    }

    /// <summary>
    /// Faces the sprite by rotating it 180° about Y when moving toward larger x, and back to no
    /// rotation otherwise; the scale is not touched.
    /// </summary>
    public void CheckReverseScale(Vector2 curPos, Vector2 nextPos)
    {
        if (curPos.x < nextPos.x)
        {
            playerTransform.localRotation = Quaternion.Euler(Vector3.up * 180);
        }
        else
        {
            playerTransform.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }

    /// <summary>
    /// 点击
    /// </summary>
    private void OnClick()
    {
        // Clicks during a pulse or after Leave are ignored, so one pulse counts one click.
        if (!isLeave)
        {
            if (!bClickShow)
            {
                clickTimes++;
                ClickShow();
            }
        }
    }

    public QiGaiMoveStauts GetMoveStauts()
    {
        return this.moveStatus;
    }

    /// <summary>
    /// Searches back from the node before the target down to index 1 for a NORMAL or BIRTH node; if
    /// none is found, it uses the current target.
    /// </summary>
    private PathNode GetNewStartNode()
    {
        for (int i = targetNodeIndex - 1; i > 0; i--)
        {
            PathNode node = walkPath[i];
            if (node.type == NodeType.NORMAL || node.type == NodeType.BIRTH)
            {
                return node;
            }
        }
        return targetNode;
    }

    public enum QiGaiMoveStauts
    {
        STAND = 0,
        MOVE = 1,
        DIE = 2,
    }

    public void ClickShow()
    {
        bClickShow = true;
        moveStatus = QiGaiMoveStauts.STAND;
        // The bar shows the clicks left: after 3 clicks it fills 7/10 = 0.7, and after 10 it is
        // empty.
        jindutiaoTsf.GetComponent<Image>().fillAmount = (maxClickTimes - clickTimes) / (float)maxClickTimes;
        xingxingObj.SetActive(true);
        xingxingObj.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "yishanyishan", false);
        Vector3 newScale = playerTransform.localScale;
        // Grows by 0.1 only from a scale of exactly 1, so a pulse never stacks on a larger scale.
        if (playerTransform.localScale.x == 1)
        {
            newScale = playerTransform.localScale + new Vector3(0.1f, 0.1f, 0.1f);
        }
        // A single loop plays only the grow half; OnTweenComplete then shrinks it back to one.
        playerTransform.DOScale(newScale, 0.2f).SetLoops(1, LoopType.Yoyo).OnComplete(OnTweenComplete);
    }

    private void OnTweenComplete()
    {
        // Resumes walking and reopens clicks; reaching maxClickTimes ends the character through
        // Die.
        playerTransform.DOScale(Vector3.one, 0.2f);
        moveStatus = QiGaiMoveStauts.MOVE;
        bClickShow = false;
        if (clickTimes >= maxClickTimes)
        {
            Die();
        }
    }

    /// <summary>
    /// True from ClickShow until the grow tween completes.
    /// </summary>
    bool bClickShow;
}
