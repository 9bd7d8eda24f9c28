/*
 * Drives one visitor on a UI canvas through a per-frame state machine over PlayerMoveStauts. The
 * visitor walks a list of PathNode, fades out while hidden at a building, sits at a fishing seat
 * for a random span, and is destroyed when its route ends at the BIRTH node. UpdateEvent sometimes
 * gives it a PlayerDemand with a bubble and a draining bar. Dragging it onto the matching building
 * image, or tapping it for PULL_FISHING, meets the demand; otherwise the demand expires and Leave
 * sends it home. Stays and met demands pay coins through PlayerManeger. SetWalkPath must run
 * before the first Update.
 */
using DG.Tweening;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;

public class Player
{
    /// <summary>
    /// Fade step added or subtracted on each Hide or Show call, so a full fade between 1 and 0
    /// takes about 20 frames.
    /// </summary>
    public const float alphaSpeed = 0.05f;

    /// <summary>
    /// Minimum gap, in Tools.ToTimestamp units, between two pulses of the demand bubble; a pulse
    /// starts once the gap exceeds 2.
    /// </summary>
    private const int constDemandGetPro = 2;
    /// <summary>
    /// A new demand is rolled only once more than this many units have passed since
    /// demandRefreshTime, which is reset after each roll whether it hits or not.
    /// </summary>
    private const long constDemandRefreshTimeSpand = 2;
    /// <summary>
    /// Lifetime of an unmet demand: UpdateEvent expires it once the time since demandRefreshTime
    /// exceeds this, and UpdateDemandUIPro scales the progress bar against it in milliseconds.
    /// </summary>
    private const long constDemandExistSpand = 20;
    /// <summary>
    /// Cast to int and sent to the Animator's "status" parameter in UpdateUI, so the member order
    /// (STAND = 0 up to DIE = 5) must match the animator's conditions.
    /// </summary>
    public enum PlayerMoveStauts
    {
        STAND,
        MOVE,
        FISHING,
        HIDE,
        SHOW,
        DIE,
    }

    public enum PlayerDemandStatus
    {
        NULL,
        WAITE_COMPLETE,
        COMPLETE,
        NO_COMPLETE
    }

    /// <summary>
    /// UpdateEvent picks HOTEL, YUJU and FISHING by casting Random.Range(1, 4), so they must keep
    /// the values 1, 2 and 3; PULL_FISHING is only set on a player that is already fishing.
    /// </summary>
    public enum PlayerDemand
    {
        NULL,
        HOTEL,
        YUJU,
        FISHING,
        PULL_FISHING
    }

    public enum PlayerRole
    {
        NULL,
        VISITOR,
        SALEMAN,
        PAUPER,
        PEDLAR,
        GUIDE
    }

    public long createTime;

    private Transform playerTranform;
    private Transform imgTranform;
    private Transform maopaoTranform;
    private Transform deamandTranform;
    /// <summary>
    /// Logical local position; logic writes this field and Update and UpdateUI copy it onto the
    /// transform, so moving the transform alone is overwritten on the next frame.
    /// </summary>
    private Vector2 position;
    
    /// <summary>
    /// Node the player is heading for; targetNodeIndex is its index in walkPath and only
    /// GetNextNode and the path resets move it.
    /// </summary>
    private PathNode targetNode;
    private int targetNodeIndex;
    /// <summary>
    /// Opacity pushed to the image's CanvasGroup each frame; Show reaching 1 is what restarts
    /// walking, and UpdateEvent only rolls demands while it equals exactly 1.
    /// </summary>
    private float canvasGroupAlpha;
    private PlayerMoveStauts moveStatus = PlayerMoveStauts.STAND;
    private List<PathNode> walkPath;

    private bool bBegin;
    /// <summary>
    /// Seat node this player has reserved or sits on, or -1 when it holds none; each release
    /// through seatIdle resets it to -1.
    /// </summary>
    private int fishingSeatNodeId = -1;
    private long hideTime;
    /// <summary>
    /// Overwritten with Random.Range(15, 20) the first time Hide runs, so a value from
    /// SetHideTimeSpan only lasts until then.
    /// </summary>
    private long hideTimeSpan = 3;
    private float moveSpeed;

    /// <summary>
    /// Set by CheckReverseScale and by the fishing drop; UpdateUI applies playerRotation once and
    /// clears the flag.
    /// </summary>
    bool isRotation = false;
    Vector3 playerRotation;

    PlayerDemand demand = PlayerDemand.NULL;
    PlayerDemandStatus demandStatus = PlayerDemandStatus.NULL;
    /// <summary>
    /// Time of the last demand roll, and therefore of demand creation when a roll hits; both expiry
    /// and the progress bar count from it.
    /// </summary>
    long demandRefreshTime;
    /// <summary>
    /// Requests a one-time refresh of the bubble and tip objects in UpdateUI, which clears it after
    /// applying the change.
    /// </summary>
    bool bUpdateMaoPaoUI = false;

    /// <summary>
    /// Local position at drag start, restored when a drop doesn't complete the demand.
    /// </summary>
    Vector3 dragDefultLocalPostion;

    /// <summary>
    /// Once true, the player is heading back to the BIRTH node: no new demands are rolled, and
    /// UpdateEvent calls Leave again whenever the player stops moving.
    /// </summary>
    bool bLeave = false;

    int bClickTimes = 0;

    bool isWalkOver = false;

    long fishingStartTime = 0;
    int fishingTimeSpan = 0;


    /// <summary>
    /// Taps counted while a PULL_FISHING demand waits; OnClick resets the count after the sixth
    /// tap.
    /// </summary>
    int clickTimes = 0;

    /// <summary>
    /// True while a demand drag is in progress; it holds off demand expiry and Leave until the drop
    /// is handled.
    /// </summary>
    bool bDrag = false;

    /// <summary>
    /// Bubble phase of a waiting demand: the bubble shows for showDemandTime units before UpdateUI
    /// may switch to the tip phase below.
    /// </summary>
    long showDemandStartTime = 0;
    long showDemandTime = 2;
    bool bShowDemand = false;

    /// <summary>
    /// Tip phase: one of the four tip objects shows for showDemandTipTime units, then UpdateUI
    /// returns to the bubble.
    /// </summary>
    long showDemandTipStartTime = 0;
    long showDemandTipTime = 2;
    bool bShowDemandTip = false;
  
    GameObject cantingTip;
    GameObject yujudianTip;
    GameObject yuchangTip;
    GameObject diaoyuTip;

    Sprite cantingMaoPao;
    Sprite yujudianMaoPao;
    Sprite yuchangMaoPao;
    Sprite diaoyuMaoPao;

    /// <summary>
    /// Field initializers run before the constructor body, so PathManager.Ins must be ready when a
    /// Player is built; these ids decide which building getJianZhuDropCoin prices and where
    /// addJianzhuJinbi drops coins.
    /// </summary>
    int yuchangJinBiNodeId = PathManager.Ins.getJinbiNode(JinbiNodePosID.FISH);
    int hotelJinBiNodeId = PathManager.Ins.getJinbiNode(JinbiNodePosID.HOTEL);
    int yujuJinBiNodeId = PathManager.Ins.getJinbiNode(JinbiNodePosID.YUJU);

    /// <summary>
    /// The player moves under demandPlayerTsf while a demand waits, and ResumePlayerLayer puts it
    /// back under oldParentTsf.
    /// </summary>
    Transform oldParentTsf;
    Transform demandPlayerTsf;

    /// <summary>
    /// The demand progress bar has three fill images; UpdateDemandUIPro shows exactly one of them,
    /// chosen by the remaining time.
    /// </summary>
    Transform proLvTsf;
    Transform proHuangTsf;
    Transform proHongTsf;

    bool bChangeProTsf = false;
    bool isChangeProTsf = false;

    /// <summary>
    /// Time of the last bubble pulse; because it starts at 0, the first pulse fires on the first
    /// progress update.
    /// </summary>
    long maopaohuxiTime = 0;

    /// <summary>
    /// Binds the player to its prefab children by fixed paths, so a missing child makes a
    /// .gameObject lookup throw. The constructor hooks the drag and click handlers, loads the four
    /// bubble sprites from Resources and seeds position from the RectTransform. demand_player must
    /// be a child of the player's grandparent.
    /// </summary>
    public Player(Transform playerTranform)
    {
        this.playerTranform = playerTranform;
        oldParentTsf = playerTranform.parent;
        demandPlayerTsf = playerTranform.parent.parent.Find("demand_player");

        this.imgTranform = playerTranform.Find("img");
        this.maopaoTranform = playerTranform.Find("maopao");
        this.deamandTranform = playerTranform.Find("maopao/demand");

        cantingTip = playerTranform.Find("cantingtishi").gameObject;
        yujudianTip = playerTranform.Find("yujudiantishi").gameObject;
        yuchangTip = playerTranform.Find("yuchangtishi").gameObject;
        diaoyuTip = playerTranform.Find("diaoyu").gameObject;

        Tools.AddTriggersListener(this.playerTranform.gameObject, EventTriggerType.BeginDrag, OnBeginDrag);
        Tools.AddTriggersListener(this.playerTranform.gameObject, EventTriggerType.EndDrag, OnEndDrag);
        Tools.AddTriggersListener(this.playerTranform.gameObject, EventTriggerType.Drag, OnDrag);
        Tools.AddTriggersListener(this.playerTranform.gameObject, EventTriggerType.PointerClick, OnClick);

        position = this.playerTranform.GetComponent<RectTransform>().localPosition;
        bBegin = true;

        moveStatus = PlayerMoveStauts.STAND;
        canvasGroupAlpha = 1.0f;
        moveSpeed = 0.9f;
        isRotation = false;
        playerRotation = imgTranform.localRotation.eulerAngles;

        hideTime = 0;
        bLeave = false;

        bClickTimes = 0;

        isWalkOver = false;

        fishingStartTime = 0;
        fishingTimeSpan = 0;

        demand = PlayerDemand.NULL;
        demandStatus = PlayerDemandStatus.NULL;
        // Seeding with the current time makes the first demand roll wait more than
        // constDemandRefreshTimeSpand units after creation.
        demandRefreshTime = Tools.ToTimestamp(System.DateTime.Now);
        bUpdateMaoPaoUI = false;

        clickTimes = 0;

        showDemandStartTime = 0;

        bShowDemand = false;

        showDemandTipStartTime = 0;
        bShowDemandTip = false;
        cantingMaoPao = Resources.Load<Sprite>("Res/img_shijian_maopao_fandian");
        yujudianMaoPao = Resources.Load<Sprite>("Res/img_shijian_maopao_yuju");
        yuchangMaoPao = Resources.Load<Sprite>("Res/img_shijian_maopao_diaoyu");
        diaoyuMaoPao = Resources.Load<Sprite>("Res/img_shijian_maopao_yu");

        proLvTsf = playerTranform.Find("maopao/pro/lv");
        proHuangTsf = playerTranform.Find("maopao/pro/huang");
        proHongTsf = playerTranform.Find("maopao/pro/hong");

        bChangeProTsf = false;
        isChangeProTsf = false;

        maopaohuxiTime = 0;
    }
    public void SetMoveSpeed(float moveSpeed)
    {
        this.moveSpeed = moveSpeed;
    }

    /// <summary>
    /// Only a path with at least two nodes sets targetNode to its first entry and resets the index.
    /// A one-node or empty path is stored but leaves targetNode as it was, and Update then never
    /// starts the fade-in.
    /// </summary>
    public void SetWalkPath(List<PathNode> walkPath)
    {
        this.walkPath = walkPath;
        if (walkPath.Count > 1)
        {
            targetNode = walkPath[0];
            targetNodeIndex = 0;
        }
        
    }

    public void SetHideTimeSpan(int hideTimeSpan)
    {
        this.hideTimeSpan = hideTimeSpan;
    }

    private void SetFishingTimeSpan(int fishingTimeSpan)
    {
        this.fishingTimeSpan = fishingTimeSpan;
    }



    private void SetDemandStatus(PlayerDemandStatus demandStatus)
    {
        this.demandStatus = demandStatus;

    }

    private void SetDemand(PlayerDemand demand)
    {
        this.demand = demand;
    }

    private void SetBLeave(bool bLeave)
    {
        this.bLeave = bLeave;
    }

    public void SetFishingSeatNodeId(int nodeId)
    {
        fishingSeatNodeId = nodeId;
    }

    /// <summary>
    /// UpdateEvent runs first, so demand changes and Leave take effect before the state handlers
    /// below. Position and alpha reach the transform here and again in UpdateUI after the handlers.
    /// walkPath must be set before the first call.
    /// </summary>
    public void Update()
    {
        UpdateEvent();
        playerTranform.localPosition = position;
        imgTranform.GetComponent<CanvasGroup>().alpha = canvasGroupAlpha;
        // First frame only: a player with a real path starts invisible in SHOW and fades in, and
        // Show switches it to MOVE once alpha reaches 1.
        if (bBegin)
        {
            if (walkPath.Count > 1)
            {
                canvasGroupAlpha = 0;
                moveStatus = PlayerMoveStauts.SHOW;
                Show();
            }
            bBegin = false;
        }
        if (moveStatus == PlayerMoveStauts.MOVE)
        {
            Move(targetNode);
        }
        if (moveStatus == PlayerMoveStauts.FISHING)
        {
            // A waiting PULL_FISHING demand keeps the player seated past its span; only OnClick or
            // Leave moves it on.
            if (Tools.ToTimestamp(System.DateTime.Now) - fishingStartTime > fishingTimeSpan && demand != PlayerDemand.PULL_FISHING)
            {
                PlayerManeger.Ins.seatIdle(fishingSeatNodeId, "Fish over");
                SetFishingSeatNodeId(-1);
                changeToMoveStatus();

                PlayerManeger.Ins.addJianzhuJinbi(yuchangJinBiNodeId, getJianZhuDropCoin(yuchangJinBiNodeId));
            }
        }

        if (moveStatus == PlayerMoveStauts.HIDE)
        {
            // When the hide span has passed, the player switches to SHOW to fade back in, and the
            // building it was hidden in, judged by targetNode.type, pays its coins.
            if (Tools.ToTimestamp(System.DateTime.Now) - hideTime > hideTimeSpan)
            {
                moveStatus = PlayerMoveStauts.SHOW;
                if (targetNode.type == NodeType.HOTEL)
                {
                    PlayerManeger.Ins.addJianzhuJinbi(hotelJinBiNodeId, getJianZhuDropCoin(hotelJinBiNodeId));
                } else if (targetNode.type == NodeType.YUJU)
                {
                    PlayerManeger.Ins.addJianzhuJinbi(yujuJinBiNodeId, getJianZhuDropCoin(yujuJinBiNodeId));
                }
            }
            else
            {
                Hide();
            }

        }

        if (moveStatus == PlayerMoveStauts.SHOW)
        {
            Show();
        }



        UpdateUI();
    }

    /// <summary>
    /// Advances to the next path node and walks towards it; at the end of the path the player
    /// stands instead. The old target serves as the current position for facing, since the player
    /// stands on it.
    /// </summary>
    private void changeToMoveStatus()
    {
        PathNode nextNode = GetNextNode();
        if (nextNode != null)
        {
            CheckReverseScale(targetNode.pos, nextNode.pos);
            SetTargetNode(nextNode);
            moveStatus = PlayerMoveStauts.MOVE;
        }
        else
        {
            Stand();
        }
    }

    /// <summary>
    /// Mirrors the logical state onto the UI each frame: position, alpha, animator status, a
    /// pending rotation, the demand bubble and tip phases, the progress bar, and hiding the bubble
    /// once the demand ends.
    /// </summary>
    public void UpdateUI()
    {
        playerTranform.localPosition = position;
        long nowTime = Tools.ToTimestamp(System.DateTime.Now);
        imgTranform.GetComponent<CanvasGroup>().alpha = canvasGroupAlpha;
        imgTranform.GetComponent<Animator>().SetInteger("status", (int)moveStatus);
        if (isRotation)
        {
            imgTranform.localRotation = Quaternion.Euler(playerRotation);
            isRotation = false;
        }

        if (demand != PlayerDemand.NULL && demandStatus == PlayerDemandStatus.WAITE_COMPLETE)
        {
            // After the bubble has shown for showDemandTime, a coin flip either starts the tip
            // phase or sets showDemandTime to 1000 so the bubble stays; for example,
            // Random.Range(0, 2) returning 0 keeps the bubble.
            if (bShowDemand && nowTime - showDemandStartTime > showDemandTime)
            {
                if (UnityEngine.Random.Range(0, 2) == 1)
                {
                    bShowDemand = false;
                    bShowDemandTip = true;
                    showDemandTipStartTime = nowTime;
                    bUpdateMaoPaoUI = true;
                } else
                {
                    showDemandTime = 1000;
                }
            }

            // When the tip ends, the bubble returns with showDemandTime 1000. Expiry comes after
            // 20 units, so a demand shows its tip at most once.
            if (bShowDemandTip && nowTime - showDemandTipStartTime > showDemandTipTime)
            {
                bShowDemand = true;
                bShowDemandTip = false;
                showDemandStartTime = nowTime;
                showDemandTime = 1000;
                bUpdateMaoPaoUI = true;
            }
            
            // For each demand, the bubble phase sets that demand's sprite and hides all tips,
            // while the tip phase hides the bubble and shows only that demand's tip.
            if (bUpdateMaoPaoUI)
            {
                switch (demand)
                {
                    case PlayerDemand.HOTEL:
                        if (bShowDemand)
                        {
                            deamandTranform.GetComponent<Image>().sprite = cantingMaoPao;
                            maopaoTranform.gameObject.SetActive(true);

                            cantingTip.SetActive(false);
                            yujudianTip.SetActive(false);
                            yuchangTip.SetActive(false);
                            diaoyuTip.SetActive(false);
                        }

                        if (bShowDemandTip)
                        {
                            maopaoTranform.gameObject.SetActive(false);

                            cantingTip.SetActive(true);
                            yujudianTip.SetActive(false);
                            yuchangTip.SetActive(false);
                            diaoyuTip.SetActive(false);
                        }
                        break;
                    case PlayerDemand.YUJU:
                        if (bShowDemand)
                        {
                            deamandTranform.GetComponent<Image>().sprite = yujudianMaoPao;
                            maopaoTranform.gameObject.SetActive(true);

                            cantingTip.SetActive(false);
                            yujudianTip.SetActive(false);
                            yuchangTip.SetActive(false);
                            diaoyuTip.SetActive(false);
                        }
                        if (bShowDemandTip)
                        {
                            maopaoTranform.gameObject.SetActive(false);

                            cantingTip.SetActive(false);
                            yujudianTip.SetActive(true);
                            yuchangTip.SetActive(false);
                            diaoyuTip.SetActive(false);
                        }
                        break;
                    case PlayerDemand.FISHING:
                        if (bShowDemand)
                        {
                            deamandTranform.GetComponent<Image>().sprite = yuchangMaoPao;
                            maopaoTranform.gameObject.SetActive(true);

                            cantingTip.SetActive(false);
                            yujudianTip.SetActive(false);
                            yuchangTip.SetActive(false);
                            diaoyuTip.SetActive(false);
                        }
                        if (bShowDemandTip)
                        {
                            maopaoTranform.gameObject.SetActive(false);

                            cantingTip.SetActive(false);
                            yujudianTip.SetActive(false);
                            yuchangTip.SetActive(true);
                            diaoyuTip.SetActive(false);
                        }
                        break;
                    case PlayerDemand.PULL_FISHING:
                        if (bShowDemand)
                        {
                            deamandTranform.GetComponent<Image>().sprite = diaoyuMaoPao;
                            maopaoTranform.gameObject.SetActive(true);

                            cantingTip.SetActive(false);
                            yujudianTip.SetActive(false);
                            yuchangTip.SetActive(false);
                            diaoyuTip.SetActive(false);
                        }
                        if (bShowDemandTip)
                        {
                            maopaoTranform.gameObject.SetActive(false);

                            cantingTip.SetActive(false);
                            yujudianTip.SetActive(false);
                            yuchangTip.SetActive(false);
                            diaoyuTip.SetActive(true);
                        }
                        break;
                }
                bUpdateMaoPaoUI = false;
            }
        }

        if (demandStatus == PlayerDemandStatus.WAITE_COMPLETE)
        {
            UpdateDemandUIPro(nowTime);
        }


        // After completion or expiry, the bubble and all tips are hidden once, triggered by the
        // flag that the state change set.
        if (demandStatus == PlayerDemandStatus.COMPLETE || demandStatus == PlayerDemandStatus.NO_COMPLETE)
        {
            if (bUpdateMaoPaoUI)
            {
                maopaoTranform.gameObject.SetActive(false);
                bUpdateMaoPaoUI = false;

                cantingTip.SetActive(false);
                yujudianTip.SetActive(false);
                yuchangTip.SetActive(false);
                diaoyuTip.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fill = (E*1000 + 1000 - elapsed ms) / (E*1000), with E = constDemandExistSpand = 20. That
    /// gives 21000 / 20000 = 1.05 at 0 ms, 0.67 at 7600 ms, 0.34 at 14200 ms and 0.05 at 20000 ms,
    /// so the extra 1000 keeps the bar visible until expiry.
    /// </summary>
    private void UpdateDemandUIPro(long nowTime)
    {
        long demandStartTime = demandRefreshTime * 1000;
        var dateToday = System.DateTime.Now;
        dateToday = dateToday.ToUniversalTime();
        // Ticks count 100 ns, so dividing the offset difference by 10000 gives milliseconds, the
        // same scale as demandRefreshTime * 1000.
        long nowTimeTicks = (dateToday.Ticks - 621355968000000000) / 10000;
        Transform changeTsf = proLvTsf;
        float fillAmount = (constDemandExistSpand * 1000 + 1000 - (nowTimeTicks - demandStartTime)) * 1.0f / (constDemandExistSpand * 1000);
        // The thresholds pick one of the three bars; at 0 or below no branch matches and proLvTsf
        // stays chosen.
        if (fillAmount >= 0.67f)
        {
            changeTsf = proLvTsf;
        } else if (fillAmount < 0.67f && fillAmount >= 0.34f)
        {
            changeTsf = proHuangTsf;
        } else if (fillAmount < 0.34f && fillAmount > 0f)
        {
            changeTsf = proHongTsf;
        }


        changeTsf.GetComponent<Image>().fillAmount = fillAmount;
        proLvTsf.gameObject.SetActive(false);
        proHuangTsf.gameObject.SetActive(false);
        proHongTsf.gameObject.SetActive(false);
        changeTsf.gameObject.SetActive(true);

        // Once more than constDemandGetPro units have passed, the bubble pulses, growing by 0.1
        // per axis over 0.3 s for three Yoyo loops. An odd Yoyo count ends on the enlarged scale,
        // so OnComplete tweens it back to Vector3.one.
        if (nowTime - maopaohuxiTime > constDemandGetPro)
        {
            Vector3 targetScale = maopaoTranform.localScale + new Vector3(0.1f, 0.1f, 0.1f);

            var maopaoTweener = maopaoTranform.DOScale(targetScale, 0.3f);
            maopaoTweener.SetEase(Ease.Linear);
            maopaoTweener.SetLoops(3, LoopType.Yoyo);
            maopaoTweener.OnComplete(() => maopaoTranform.DOScale(Vector3.one, 0.3f));

            maopaohuxiTime = nowTime;
        }
    }

    public PlayerMoveStauts GetPlayerMoveStauts()
    {
        return moveStatus;
    }

    /// <summary>
    /// Sends the player home when its Collide reports a hit on an object whose name contains
    /// "chuandan" and whose own Collide isn't leaving; it returns true only when Leave was called.
    /// </summary>
    public bool checkChuanDan()
    {
        GameObject obj = playerTranform.gameObject;

        if (obj.GetComponent<Collide>().isCollide && !bLeave)
        {
            GameObject collideObj = obj.GetComponent<Collide>().collideObj;
            if (collideObj != null && collideObj.name != null && collideObj.name.Length > 0)
            {
                if (collideObj.name.Contains("chuandan"))
                {
                    if (!collideObj.transform.GetComponent<Collide>().isLeave)
                    {
                        Leave();
                        return true;
                    }
                }
            }
            
        }
        return false;
    }

    /// <summary>
    /// After stepping, Move checks in order: a chuandan hit, arrival within 3 units of a hide node
    /// or of a fish node with a reserved seat, then arrival within 1 unit. It returns false when
    /// not moving or when it entered Leave, HIDE or FISHING.
    /// </summary>
    public bool Move(PathNode targetNode)
    {
        if (moveStatus != PlayerMoveStauts.MOVE)
        {
            return false;
        }


        // From (0, 0) towards (3, 4) at speed 0.9, the step lands on (0.54, 0.72); a step may pass
        // the node, and the 1-unit check below still catches it at these speeds.
        position = CalPoinBySpeed(position, targetNode.pos, moveSpeed);

        double distance = Tools.CalDistance(position, targetNode.pos);

        if (!bLeave)
        {
            if (checkChuanDan())
            {
                return false;
            }
        }

        

        // The wider 3-unit window lets hide and fish nodes trigger before the 1-unit advance below
        // moves the target past them.
        if (distance <= 3)
        {
            if (PathManager.Ins.isHideNode(this.targetNode))
            {
                Hide();
                return false;
            }
            else if (PathManager.Ins.isFishNode(this.targetNode) && fishingSeatNodeId != -1)
            {
                //这里避免19个区域乘船位置发生错乱，当到达这个点时，直接设置坐标为基准乘船点
                position = this.targetNode.pos;
                Fishing();
                return false;
            }
        }

        if (distance <= 1)
        {
            PathNode nextNode = GetNextNode();
            if (nextNode != null)
            {
                CheckReverseScale(this.targetNode.pos, nextNode.pos);
                SetTargetNode(nextNode);
            }
            else
            {
                // Running out of nodes at a BIRTH node destroys the player; at any other node it
                // just stands.
                if (this.targetNode.type == NodeType.BIRTH)
                {
                    moveStatus = PlayerMoveStauts.DIE;
                    Die();
                }
                else
                {
                    Stand();
                }
            }
        }
        return true;
    }

    public bool Stand()
    {
        moveStatus = PlayerMoveStauts.STAND;
        return true;
    }

    /// <summary>
    /// The first call enters HIDE and draws a stay of 15 to 19 units, since Random.Range excludes
    /// 20. Every call, including the repeats Update makes while hidden, lowers alpha by alphaSpeed
    /// until it reaches 0.
    /// </summary>
    public void Hide()
    {
        if (moveStatus != PlayerMoveStauts.HIDE)
        {
            moveStatus = PlayerMoveStauts.HIDE;
            hideTime = Tools.ToTimestamp(System.DateTime.Now);
            hideTimeSpan = UnityEngine.Random.Range(15, 20);
        }
        if (canvasGroupAlpha > 0)
        {
            canvasGroupAlpha -= alphaSpeed;
            if (canvasGroupAlpha <= 0)
            {
                canvasGroupAlpha = 0;
            }
        }
    }

    /// <summary>
    /// Fades in by alphaSpeed per call, and the call that reaches 1 hands over to
    /// changeToMoveStatus.
    /// </summary>
    public void Show()
    {
        if (canvasGroupAlpha < 1)
        {
            canvasGroupAlpha += alphaSpeed;
            if (canvasGroupAlpha >= 1)
            {
                canvasGroupAlpha = 1;
                changeToMoveStatus();
            }
        }
    }

    /// <summary>
    /// Releases any held fishing seat, then destroys the player's GameObject.
    /// </summary>
    public void Die()
    {
        if (fishingSeatNodeId != -1)
        {
            PlayerManeger.Ins.seatIdle(fishingSeatNodeId, "Die");
            fishingSeatNodeId = -1;
        }
        Object.Destroy(playerTranform.gameObject);
    }

    /// <summary>
    /// The first call snaps the player onto the seat, draws a stay of 15 to 19 units and tells
    /// PlayerManeger the reserved seat is now in use; repeat calls change nothing.
    /// </summary>
    private void Fishing()
    {
        if (moveStatus != PlayerMoveStauts.FISHING)
        {
            moveStatus = PlayerMoveStauts.FISHING;
            position = targetNode.pos;

            fishingStartTime = Tools.ToTimestamp(System.DateTime.Now);
            fishingTimeSpan = UnityEngine.Random.Range(15, 20);
            PlayerManeger.Ins.seatFishing(fishingSeatNodeId);
        }
    }


    /// <summary>
    /// Compares both coordinates for exact float equality, so positions that differ only by
    /// rounding don't match.
    /// </summary>
    public bool IsContainsPos(Vector2 targetPos, List<Vector2> posList)
    {
        foreach (Vector2 pos in posList)
        {
            if (pos.x == targetPos.x && pos.y == targetPos.y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Advances targetNodeIndex as a side effect, so call it once per step; it returns null at the
    /// last node.
    /// </summary>
    private PathNode GetNextNode()
    {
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
    /// Walks back from the node before the current target to index 1, never checking index 0, and
    /// returns the nearest NORMAL or BIRTH node, else the current target. For example, at
    /// targetNodeIndex 5 it checks 4, 3, 2 and 1.
    /// </summary>
    private PathNode GetNewStartNode(Vector2 pos)
    {
        for (int i = targetNodeIndex - 1; i > 0; i--)
        {
            PathNode pathNode = walkPath[i];
            if (pathNode.type == NodeType.NORMAL || pathNode.type == NodeType.BIRTH)
            {
                return pathNode;
            }
        }
        return targetNode;
    }

    private void SetTargetNode(PathNode node)
    {
        targetNode = node;
    }

    public PathNode GetTargetNode()
    {
        return targetNode;
    }

    /// <summary>
    /// Heading right (next x greater) flips the image 180 degrees about y, and any other heading
    /// resets it; UpdateUI applies the result.
    /// </summary>
    public void CheckReverseScale(Vector2 curPos, Vector2 nextPos)
    {

        if (curPos.x < nextPos.x)
        {
            playerRotation = Vector3.up * 180;
        }
        else
        {
            playerRotation = Vector3.zero;
        }
        isRotation = true;
    }

    /// <summary>
    /// Moves speed units along the unit direction; if start equals end, the normalized vector is
    /// zero and the point stays put.
    /// </summary>
    public Vector2 CalPoinBySpeed(Vector2 startPos, Vector2 endPos, float speed)
    {
        Vector2 resultPos = new Vector2();
        Vector2 velocity = new Vector2(endPos.x - startPos.x, endPos.y - startPos.y).normalized;
        resultPos.x = startPos.x + velocity.x * speed;
        resultPos.y = startPos.y + velocity.y * speed;
        return resultPos;
    }

    private void UpPlayerLayer()
    {
        playerTranform.SetParent(demandPlayerTsf);
    }

    private void ResumePlayerLayer()
    {
        playerTranform.SetParent(oldParentTsf);
    }

    /// <summary>
    /// Each frame this may create a demand, expires a waiting one, and keeps sending a leaving
    /// player home.
    /// </summary>
    private void UpdateEvent()
    {
        if (demand == PlayerDemand.NULL && !bLeave)
        {
            if (moveStatus == PlayerMoveStauts.FISHING || moveStatus == PlayerMoveStauts.MOVE)
            {
                // Rolls only for a fully visible walker or fisher beyond path index 4, and only
                // when more than constDemandRefreshTimeSpand units have passed since the last
                // roll.
                if (canvasGroupAlpha == 1 && targetNodeIndex > 4 && Tools.ToTimestamp(System.DateTime.Now) - demandRefreshTime > constDemandRefreshTimeSpand)
                {
                    // Random.Range(0, 100) returns 0 to 99, so this is a 2% chance per roll.
                    if (UnityEngine.Random.Range(0, 100) < 2)
                    {
                        if (moveStatus == PlayerMoveStauts.FISHING)
                        {
                            SetDemand(PlayerDemand.PULL_FISHING);
                        } else
                        {
                            if (fishingSeatNodeId != -1)
                            {
                                PlayerManeger.Ins.seatIdle(fishingSeatNodeId, "Demand");
                                SetFishingSeatNodeId(-1);
                            }
                            // Random.Range(1, 4) yields 1, 2 or 3, cast to HOTEL, YUJU or FISHING.
                            // FISHING needs a reserved seat, and when none is free the draw
                            // repeats over 1 and 2, giving HOTEL or YUJU.
                            int randomFlag = Random.Range(1, 4);
                            if (randomFlag == (int)PlayerDemand.FISHING)
                            {
                                fishingSeatNodeId = PlayerManeger.Ins.yudingFishingSeat("Event");
                                if (fishingSeatNodeId == -1)
                                {
                                    randomFlag = Random.Range(1, 3);
                                }
                            }
                            SetDemand((PlayerDemand)randomFlag);
                            moveStatus = PlayerMoveStauts.STAND;
                        }
                        demandStatus = PlayerDemandStatus.WAITE_COMPLETE;
                        bUpdateMaoPaoUI = true;
                        showDemandStartTime = Tools.ToTimestamp(System.DateTime.Now);
                        bShowDemand = true;

                        UpPlayerLayer();
                    }
                    // Reset after every roll, so the next roll waits again and a new demand's
                    // expiry and bar count from here.
                    demandRefreshTime = Tools.ToTimestamp(System.DateTime.Now);
                }
            }
        }

        // Expiry is suspended while the player is dragged, so a drop in progress is handled first.
        if (demand != PlayerDemand.NULL && demandStatus == PlayerDemandStatus.WAITE_COMPLETE)
        {
            if (Tools.ToTimestamp(System.DateTime.Now) - demandRefreshTime > constDemandExistSpand)
            {
                if (!bDrag)
                {
                    demandStatus = PlayerDemandStatus.NO_COMPLETE;
                    bUpdateMaoPaoUI = true;
                    SetBLeave(true);
                    // Only FISHING frees its seat here; a PULL_FISHING player is still seated, and
                    // Leave frees that seat when the block below calls it.
                    if (demand == PlayerDemand.FISHING)
                    {
                        PlayerManeger.Ins.seatIdle(fishingSeatNodeId, "Demand OverTime");
                        SetFishingSeatNodeId(-1);
                    }
                    ShowHuixin();
                    ResumePlayerLayer();
                }
            }
        }

        // Runs each frame while leaving and not moving; Leave switches to MOVE, so the calls stop
        // once the player walks.
        if (bLeave)
        {
            if (!bDrag)
            {
                if (moveStatus != PlayerMoveStauts.MOVE)
                {
                    Leave();
                }
            }
        }
    }

    /// <summary>
    /// Frees any seat, then routes from the nearest earlier NORMAL or BIRTH node to the BIRTH node
    /// and walks it at full opacity. SetWalkPath makes that start node the first target, so the
    /// player walks back to it first.
    /// </summary>
    private void Leave()
    {
        if (fishingSeatNodeId != -1)
        {
            PlayerManeger.Ins.seatIdle(fishingSeatNodeId, "Leave");
            SetFishingSeatNodeId(-1);
        }
        PathNode curNode = GetNewStartNode(position);
        if (curNode == null)
        {
            moveStatus = PlayerMoveStauts.DIE;
            Die();
        }
        else
        {
            PathNode birthNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);
            List<PathNode> walkPath = PathManager.Ins.GetOnePath(curNode.id, birthNode.id);
            SetWalkPath(walkPath);
            CheckReverseScale(position, curNode.pos);
            moveStatus = PlayerMoveStauts.MOVE;
            canvasGroupAlpha = 1.0f;
        }

        bLeave = true;
    }

    /// <summary>
    /// Taps count only for a waiting PULL_FISHING demand while the player is seated.
    /// </summary>
    public void OnClick(BaseEventData baseEventData)
    {
        if (demand != PlayerDemand.PULL_FISHING || demandStatus != PlayerDemandStatus.WAITE_COMPLETE || moveStatus != PlayerMoveStauts.FISHING)
        {
            return;
        }


        clickTimes++;
        // Six taps are needed to reel in. The route home starts at index 0, the seat the visitor is
        // sitting on and still its target, so Move steps on to index 1 from there.
        if (clickTimes > 5)
        {
            demandStatus = PlayerDemandStatus.COMPLETE;
            bUpdateMaoPaoUI = true;
            clickTimes = 0;
            PathNode birthNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);
            walkPath = PathManager.Ins.GetOnePath(targetNode.id, birthNode.id);
            targetNodeIndex = 0;

            // Reeling in pays the fishing building, frees the seat and restores the layer in the
            // same step.
            PlayerManeger.Ins.addJianzhuJinbi(yuchangJinBiNodeId, getJianZhuDropCoin(yuchangJinBiNodeId));

            moveStatus = PlayerMoveStauts.MOVE;
            PlayerManeger.Ins.seatIdle(fishingSeatNodeId, "Fish DemandClick");
            SetFishingSeatNodeId(-1);
            ShowAixin2();

            ResumePlayerLayer();
        }
    }

    /// <summary>
    /// Activates the child animation and plays its "feiwen" clip once on track 0; it runs for each
    /// demand met.
    /// </summary>
    public void ShowAixin2()
    {
        playerTranform.Find("aixindonghua2").gameObject.SetActive(true);
        playerTranform.Find("aixindonghua2").GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "feiwen", false);
    }

    /// <summary>
    /// Plays the "feiwen001" clip once on track 0 of the child animation when a demand expires.
    /// </summary>
    public void ShowHuixin()
    {
        playerTranform.Find("huixindonghua").gameObject.SetActive(true);
        playerTranform.Find("huixindonghua").GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "feiwen001", false);
    }

    /// <summary>
    /// A drag is accepted only for a standing player with a waiting demand, and the start position
    /// is kept so a failed drop can snap back.
    /// </summary>
    public void OnBeginDrag(BaseEventData baseEventData)
    {
        if (demand == PlayerDemand.NULL || demandStatus != PlayerDemandStatus.WAITE_COMPLETE || moveStatus != PlayerMoveStauts.STAND)
        {
            return;
        }

        GameObject go = this.playerTranform.gameObject;
        dragDefultLocalPostion = go.transform.localPosition;
        bDrag = true;
    }

    public void OnEndDrag(BaseEventData baseEventData)
    {
        if (demand == PlayerDemand.NULL || demandStatus != PlayerDemandStatus.WAITE_COMPLETE || moveStatus != PlayerMoveStauts.STAND)
        {
            return;
        }

        GameObject go = this.playerTranform.gameObject;
        // Collide's flag and object decide the drop target, which must be a building image with
        // the name matching the demand.
        bool isCollide = go.GetComponent<Collide>().isCollide;
        GameObject collideObj = go.GetComponent<Collide>().collideObj;
        if (isCollide)
        {


            if (demandStatus == PlayerDemandStatus.WAITE_COMPLETE && demand != PlayerDemand.NULL)
            {
                // The player lands on the building node with a path to BIRTH, and Hide then
                // overrides the MOVE set just before it. Hide starts a stay of 15 to 19 units, and
                // when it ends Update pays the building again by targetNode.type.
                if ((demand == PlayerDemand.HOTEL && collideObj.name == "img_eat_shop") || (demand == PlayerDemand.YUJU && collideObj.name == "img_yuju_shop"))
                {
                    demandStatus = PlayerDemandStatus.COMPLETE;
                    bUpdateMaoPaoUI = true;
                    if (demand == PlayerDemand.HOTEL)
                    {
                        targetNode = PathManager.Ins.GetPathNode(NodeType.HOTEL);
                        PlayerManeger.Ins.addJianzhuJinbi(hotelJinBiNodeId, getJianZhuDropCoin(hotelJinBiNodeId));
                    }
                    else if (demand == PlayerDemand.YUJU)
                    {
                        targetNode = PathManager.Ins.GetPathNode(NodeType.YUJU);
                        PlayerManeger.Ins.addJianzhuJinbi(yujuJinBiNodeId, getJianZhuDropCoin(yujuJinBiNodeId));
                    }
                    position = targetNode.pos;

                    PathNode birthNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);
                    walkPath = PathManager.Ins.GetOnePath(targetNode.id, birthNode.id);
                    targetNodeIndex = 0;
                    moveStatus = PlayerMoveStauts.MOVE;
                    ShowAixin2();

                    ResumePlayerLayer();
                    Hide();

                    AchievementMgr.Ins.updatePro(TaskAchievType.GuiBingFuWu, 1);
                    TaskMgr.Ins.updatePro(TaskAchievType.GuiBingFuWu, 1);

                    FixedMainTitle.Ins.AddFishOnce();
                } else if (demand == PlayerDemand.FISHING && collideObj.name == "img_yuchang")
                {
                    demandStatus = PlayerDemandStatus.COMPLETE;
                    bUpdateMaoPaoUI = true;
                    if (fishingSeatNodeId != -1)
                    {
                        targetNode = PathManager.Ins.GetPathNode(fishingSeatNodeId);
                        if (fishingSeatNodeId == 85 || fishingSeatNodeId == 86)
                        {
                            playerRotation = new Vector3(0, 180, 0);
                        } else
                        {
                            playerRotation = new Vector3(0, 0, 0);
                        }
                        isRotation = true;
                        position = targetNode.pos;

                        // The new route runs from the seat back to the first node of the current
                        // path.
                        PathNode birthNode = walkPath[0];
                        walkPath = PathManager.Ins.GetOnePath(targetNode.id, birthNode.id);
                        targetNodeIndex = 0;
                        ShowAixin2();

                        ResumePlayerLayer();
                        Fishing();

                        PlayerManeger.Ins.addJianzhuJinbi(yuchangJinBiNodeId, getJianZhuDropCoin(yuchangJinBiNodeId));

                        AchievementMgr.Ins.updatePro(TaskAchievType.GuiBingFuWu, 1);
                        TaskMgr.Ins.updatePro(TaskAchievType.GuiBingFuWu, 1);

                        FixedMainTitle.Ins.AddFishOnce();
                    } else
                    {
                        demandStatus = PlayerDemandStatus.NO_COMPLETE;
                    }

                }
            }
        }

        // Any drop that doesn't complete the demand, including one on nothing or on the wrong
        // building, snaps the player back to where the drag began.
        if (demandStatus != PlayerDemandStatus.COMPLETE)
        {
            go.transform.localPosition = dragDefultLocalPostion;
            position = dragDefultLocalPostion;
        }

        // Clearing the collision flag keeps the next drag or checkChuanDan from acting on this
        // drop's hit.
        go.GetComponent<Collide>().isCollide = false;
        bDrag = false;
    }

    /// <summary>
    /// Projects the pointer's screen position onto the player's RectTransform plane with the event
    /// camera and moves the object there. The resulting local position is copied into position so
    /// Update doesn't pull it back.
    /// </summary>
    public void OnDrag(BaseEventData baseEventData)
    {
        if (demand == PlayerDemand.NULL || demandStatus != PlayerDemandStatus.WAITE_COMPLETE || moveStatus != PlayerMoveStauts.STAND)
        {
            return;
        }

        PointerEventData pointEventData = baseEventData as PointerEventData;
        Vector3 pos;
        GameObject go = this.playerTranform.gameObject;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(go.GetComponent<RectTransform>(), pointEventData.position, pointEventData.enterEventCamera, out pos);
        go.transform.position = pos;
        position = go.transform.localPosition;
    }

    public bool isLeave()
    {
        return bLeave;
    }

    /// <summary>
    /// Asks PathManager for a route from curNode to the BIRTH node without changing this player's
    /// state.
    /// </summary>
    public List<PathNode> getLeavePath(PathNode curNode)
    {
        PathNode birthNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);
        List<PathNode> walkPath = PathManager.Ins.GetOnePath(curNode.id, birthNode.id);
        return walkPath;
    }

    /// <summary>
    /// 用于获取建筑掉落金币
    /// </summary>
    /// <param name="jinbiNodeId">金币节点ID</param>
    /// <returns>掉落金币数值</returns>
    private int getJianZhuDropCoin(int jinbiNodeId)
    {
        // Sums guest_cost over the user's unlocked foods, fishing gear or included fish, depending
        // on which building's coin node is passed, with a floor of 10. For example, foods costing
        // 3 and 4 give 7, raised to 10, and an id matching none of the three also gives 10.
        int guestGold = 0;

        if (jinbiNodeId == hotelJinBiNodeId)
        {
            List<int> hotelIdList = DataMgr.Ins.UserData.getUserUnlockFoodList();

            for (int i = 0; i < hotelIdList.Count; i++)
            {
                Dictionary<string, object> foodJsonData = TableDataMgr.Ins.getFoodConfig(hotelIdList[i]);
                int singleFoodGold = int.Parse(foodJsonData["guest_cost"].ToString());
                guestGold += singleFoodGold;
            }
            
        } else if (jinbiNodeId == yujuJinBiNodeId)
        {
            List<int> fishingGearIdList = DataMgr.Ins.UserData.getGearIdList();
            for (int i = 0; i < fishingGearIdList.Count; i++)
            {
                Dictionary<string, object> gearJson = TableDataMgr.Ins.getFishingGearConfig(fishingGearIdList[i]);
                int singleGearGold = int.Parse(gearJson["guest_cost"].ToString());
                guestGold += singleGearGold;
            }


        } else if (jinbiNodeId == yuchangJinBiNodeId)
        {
            List<int> FishIdList = DataMgr.Ins.UserData.GetBeenIncludedList();

            for (int i = 0; i < FishIdList.Count; i++)
            {
                Dictionary<string, object> fishJsonData = TableDataMgr.Ins.getFishConfig(FishIdList[i]);
                int singleFishGold = int.Parse(fishJsonData["guest_cost"].ToString());
                guestGold += singleFishGold;
            }
        }

        if (guestGold <= 10)
        {
            guestGold = 10;
        }

        return guestGold;

    }
}
