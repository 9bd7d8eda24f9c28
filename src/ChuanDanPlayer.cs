/*
 * Drives one walking character on the path graph. The constructor places it on a random birth node
 * and builds a route, and the owner's per-frame Update moves it node by node, cycles its tip
 * bubble and destroys it once its status becomes DIE. Each route heads for whichever moving,
 * non-leaving Player's target node is the fewest nodes away, or for one of three fixed stay nodes
 * when there is none. Clicks pause it, drain a progress bar and play a scale tween whose
 * completion resumes walking. Leave turns it back toward a birth node, where it dies on arrival.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChuanDanPlayer
{
    private Transform transform;

    private Transform playerTransform;
    /// <summary>
    /// Clicks needed before the character dies; also the denominator of the progress-bar fill.
    /// </summary>
    private const int maxClickTimes = 10;
    private int clickTimes;

    /// <summary>
    /// Creation timestamp, compared with maxExistTimeSpand in Update in whatever units
    /// Tools.ToTimestamp returns.
    /// </summary>
    private long createTime;

    private const float moveSpeed = 1.8f;

    private ChuanDanMoveStauts moveStatus;
    public enum ChuanDanMoveStauts
    {
        STAND = 0,
        MOVE = 1,
        DIE = 2
    }

    /// <summary>
    /// Current route; targetNode is always walkPath[targetNodeIndex] while walking.
    /// </summary>
    List<PathNode> walkPath;
    PathNode startNode;
    PathNode targetNode;

    int targetNodeIndex;


    /// <summary>
    /// Lifetime limit; Update calls Die once curTime - createTime exceeds it, unless the character
    /// is already leaving.
    /// </summary>
    private const int maxExistTimeSpand = 30;

    private bool isLeave;


    #region 消息头
    private GameObject tipObj;
    private long showTipStartTime;
    private long showNoTipStratTime;
    /// <summary>
    /// The tip stays visible for more than showTipTime and hidden for more than showNoTipTime, then
    /// repeats; with 2 and 8, each cycle lasts a little over 10 timestamp units.
    /// </summary>
    private int showTipTime = 2;
    private int showNoTipTime = 8;
    private bool bShowTip;

    /// <summary>
    /// Set whenever bShowTip flips, so tipObj.SetActive runs only on a change and not every frame.
    /// </summary>
    private bool bUpdateTip;

    private Transform jinduTsf;
    private Transform jindutiaoTsf;
    private GameObject xingxingObj;

    private bool bClickShow;
    #endregion


    public ChuanDanPlayer(Transform tsf)
    {
        transform = tsf;
        playerTransform = tsf.Find("chuandan_player");
        jinduTsf = tsf.Find("jindu");
        jindutiaoTsf = tsf.Find("jindu/jindutiao");
        xingxingObj = tsf.Find("xingxing").gameObject;
        clickTimes = 0;

        createTime = Tools.ToTimestamp(System.DateTime.Now);

        startNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);

        createWalkPath(startNode);
        transform.localPosition = startNode.pos;
        moveStatus = ChuanDanMoveStauts.MOVE;

        transform.gameObject.SetActive(true);

        isLeave = false;
        transform.GetComponent<Button>().onClick.AddListener(OnClick);


        tipObj = tsf.Find("tip").gameObject;

        showTipStartTime = Tools.ToTimestamp(System.DateTime.Now);
        showNoTipStratTime = showTipStartTime;
        bShowTip = false;
        bUpdateTip = false;
        bClickShow = false;
    }

    public void Update()
    {

        long curTime = Tools.ToTimestamp(System.DateTime.Now);
        // If Die runs here, the DIE branch below destroys the object within this same call.
        if (curTime - createTime > maxExistTimeSpand && !isLeave)
        {
            Die();
        }

        if (moveStatus == ChuanDanMoveStauts.MOVE)
        {
            Move();
        }
        else if (moveStatus == ChuanDanMoveStauts.DIE)
        {

            // The return skips the tip logic in the frame the object is destroyed.
            GameObject.Destroy(transform.gameObject);
            return;
        }


        if (!isLeave)
        {
            // Both checks can run in one frame, but a flip to shown sets showTipStartTime to
            // curTime, so the second check cannot hide the tip again at once.
            if (!bShowTip)
            {
                if (curTime - showNoTipStratTime > showNoTipTime)
                {
                    bShowTip = true;
                    showTipStartTime = curTime;
                    bUpdateTip = true;
                }
            }

            if (bShowTip)
            {
                if (curTime - showTipStartTime > showTipTime)
                {
                    bShowTip = false;
                    showNoTipStratTime = curTime;
                    bUpdateTip = true;
                }
            }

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
            // After Leave sets bUpdateTip, this hides the tip once and keeps it hidden for the
            // rest of the walk.
            if (bUpdateTip)
            {
                tipObj.SetActive(false);
                bUpdateTip = false;
            }
        }

        
    }

    private void Die()
    {
        moveStatus = ChuanDanMoveStauts.DIE;
    }

    /// <summary>
    /// Picks a node on the route already walked to turn back from, routes from it to a random birth
    /// node, and marks the character and its Collide component as leaving. walkPath[0] becomes the
    /// first target, so the character first walks back to that turn-back node.
    /// </summary>
    public void Leave()
    {
        PathNode startNode = GetNewStartNode();
        if (startNode == null)
        {
            moveStatus = ChuanDanMoveStauts.DIE;
            Die();
        }
        else
        {
            PathNode birthNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);

            List < PathNode > newWalkPath = PathManager.Ins.GetMinPath(startNode.id, birthNode.id);
            walkPath = newWalkPath;
            targetNode = walkPath[0];
            targetNodeIndex = 0;
            CheckReverseScale(transform.localPosition,startNode.pos);
        }
        isLeave = true;

        bUpdateTip = true;
        transform.GetComponent<Collide>().isLeave = true;
    }

    /// <summary>
    /// Collects the shortest route from startNode to the target node of each moving Player that is
    /// not leaving, keeping only routes of more than one node, and picks the shortest by node
    /// count; ties go to the first. Index 0 is startNode itself, so walking begins at index 1. A
    /// single-node route leaves walkPath unchanged.
    /// </summary>
    private void createWalkPath(PathNode startNode)
    {
        List<List<PathNode>> allMinPath = new List<List<PathNode>>();
        List<Player> playerList = PlayerManeger.Ins.getPlayerList();
        for (int i = 0; i < playerList.Count; i++)
        {
            var _player = playerList[i];
            if (!_player.isLeave() && _player.GetPlayerMoveStauts() == Player.PlayerMoveStauts.MOVE)
            {
                PathNode node = playerList[i].GetTargetNode();
                List<PathNode> newPaht = PathManager.Ins.GetMinPath(startNode.id, node.id);
                if (newPaht != null && newPaht.Count > 1)
                {
                    allMinPath.Add(newPaht);

                }

            }

        }


        int mixWalkLen = 0;
        List<PathNode> destWalkPath = null;
        if (allMinPath.Count > 0)
        {
            for (int i = 0; i < allMinPath.Count; i++)
            {
                int len = allMinPath[i].Count;
                if (mixWalkLen == 0)
                {
                    mixWalkLen = len;
                    destWalkPath = allMinPath[i];
                }
                else
                {
                    if (len < mixWalkLen)
                    {
                        mixWalkLen = len;

                        destWalkPath = allMinPath[i];
                    }
                }
            }
        }
        else
        {
            PathNode stayNode = PathManager.Ins.GetPathNode(84);
            // Integer Range excludes the upper bound: 0 picks 81, 1 picks 82, and 2 keeps 84.
            int rStayIndex = UnityEngine.Random.Range(0, 3);
            if (rStayIndex == 0)
            {
                stayNode = PathManager.Ins.GetPathNode(81);
            }else if(rStayIndex==1)
            {
                stayNode = PathManager.Ins.GetPathNode(82);
            }

            destWalkPath = PathManager.Ins.GetMinPath(startNode.id, stayNode.id);
        }


        if (destWalkPath.Count > 1)
        {
            walkPath = destWalkPath;
            targetNode = walkPath[1];
            targetNodeIndex = 1;
        }

    }

    private void Move()
    {

        transform.localPosition = Tools.CalPointBySpeed(transform.localPosition, targetNode.pos, moveSpeed);
        double distance = Tools.CalDistance(transform.localPosition, targetNode.pos);
        // Within 2 units the node counts as reached. The next node is then taken from the route;
        // at the route's end, the character either dies at a birth node while leaving or gets a
        // fresh route from the reached node.
        if (distance <= 2)
        {
            PathNode nextNode = GetNextNode();
            if (nextNode != null)
            {
                // Uses the reached node's position rather than the current one, so the facing
                // follows the next segment.
                CheckReverseScale(targetNode.pos, nextNode.pos);
                targetNode = nextNode;
            }
            else if (targetNode.type == NodeType.BIRTH && isLeave)
            {
                Die();
            }
            else
            {
                createWalkPath(targetNode);
            }
        }
    }

    private PathNode GetNextNode()
    {


        // Returns null at the last index without moving past it.
        if (targetNodeIndex < walkPath.Count - 1)
        {
            targetNodeIndex++;
            return walkPath[targetNodeIndex];
        }
        else
        {
            return null;
        }


    }

    /// <summary>
    /// Mirrors the sprite with a 180-degree Y rotation when the next point lies to the right, and
    /// resets the rotation otherwise, including when both x values are equal.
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

    private void OnClick()
    {
        // Ignored while leaving or while a click tween is still running, so rapid clicks count
        // once per tween.
        if(isLeave || bClickShow)
            return;

        clickTimes++;
        ClickShow();
    }
    public ChuanDanMoveStauts GetMoveStauts()
    {
        return moveStatus;
    }

    /// <summary>
    /// Searches backward from the node before the current target down to index 1, returning the
    /// first NORMAL or BIRTH node. Index 0 is never checked, and if nothing matches, the current
    /// target is used.
    /// </summary>
    private PathNode GetNewStartNode()
    {
        for (int i = targetNodeIndex - 1; i > 0; i--)
        {
            PathNode node = walkPath[i];

            if (node.type ==  NodeType.NORMAL || node.type == NodeType.BIRTH)
                return node;

	    }




        return targetNode;


    }

    /// <summary>
    /// Stops the walk and sets the bar to the remaining share of clicks: after 3 clicks, (10 - 3) /
    /// 10 = 0.7. It plays the star animation once and scales the sprite up by 0.1 only when its x
    /// scale is 1.
    /// </summary>
    public void ClickShow()
    {
        bClickShow = true;
        moveStatus = ChuanDanMoveStauts.STAND;
        var image = jindutiaoTsf.GetComponent<Image>();
        image.fillAmount = ( maxClickTimes - clickTimes ) /(float)maxClickTimes;
        xingxingObj.SetActive(true);
        xingxingObj.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "yishanyishan", false);

        Vector3 newScale = playerTransform.localScale;
        if (playerTransform.localScale.x == 1)
        {
            newScale = playerTransform.localScale + new Vector3(0.1f, 0.1f, 0.1f);
        }

        var tweener = ShortcutExtensions.DOScale(playerTransform, newScale, 0.2f);
        TweenSettingsExtensions.SetLoops(tweener, 1, LoopType.Yoyo);
        TweenSettingsExtensions.OnComplete(tweener, OnTweenComplete);
    }

    private void OnTweenComplete()
    {
        // Scales back to one and lets walking and clicking resume. The click limit is checked only
        // here, so the final click still plays its tween before death.
        ShortcutExtensions.DOScale(playerTransform, Vector3.one, 0.2f);
        moveStatus = ChuanDanMoveStauts.MOVE;
        bClickShow = false;
        if (clickTimes >= maxClickTimes)
        {
            Die();
        }
    }

}
