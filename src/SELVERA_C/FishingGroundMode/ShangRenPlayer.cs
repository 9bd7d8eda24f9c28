/*
 * Controls one wandering character on the fishing ground, advanced by an outside caller invoking
 * Update each frame. It walks random paths between path nodes, blinks a tip on a timer, and each
 * click drops an animated coin worth 100 gold until five clicks are used. Leave sends it back
 * along a shortest path to the birth node. Reaching that node, using up the clicks or outliving
 * its lifetime sets DIE, and an Update pass then destroys the object and any coin in flight. A
 * click also pauses walking for a short scale tween and shrinks the progress bar.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;

namespace SELVERA_C.FishingGroundMode
{
    public class ShangRenPlayer
    {
        public enum ShangRenMoveStauts
        {
            NULL,
            STAND,
            MOVE,
            DIE,
        }

        /// <summary>
        /// Number of paying clicks; the bar empties at five, and the fifth coin's landing ends the
        /// visit.
        /// </summary>
        const int maxClickTimes = 5;
        /// <summary>
        /// The tip stays hidden for showNoTipTime, then shows for showTipTime, both in
        /// Tools.ToTimestamp units, and repeats while not leaving.
        /// </summary>
        int showTipTime = 2;
        int showNoTipTime = 8;
        /// <summary>
        /// Step passed to Tools.CalPointBySpeed on each Update while moving.
        /// </summary>
        const float moveSpeed = 0.9f;
        /// <summary>
        /// Lifetime measured from createTime; once it is exceeded the character dies unless it is
        /// already leaving.
        /// </summary>
        const int maxExistTimeSpand = 30;
        Transform transform;
        Transform playerTransform;
        Transform dropBeginTransform;
        Transform cloneCoinDropTransform;
        Transform dropTransform;

        int clickTimes;
        long createTime;
        List<PathNode> walkPath;
        PathNode startNode;
        PathNode targetNode;
        ShangRenMoveStauts moveStatus;
        /// <summary>
        /// Position of targetNode in walkPath, advanced by GetNextNode and searched backwards by
        /// GetNewStartNode.
        /// </summary>
        int targetNodeIndex;
        bool isLeave;
        GameObject tipObj;

        long showTipStartTime;
        long showNoTipStratTime;
        bool bShowTip;
        bool bUpdateTip;

        #region 金币飘动属性
        Transform coinDropTransform;
        private Vector3 coinLocalPos;
        private Vector3 coinDropPos;
        private Vector3 coinDropSpeed;
        private const float coinDropTime = 0.3f;
        /// <summary>
        /// True while a dropped coin animates; it blocks further clicks and makes Update run
        /// CoinDrop.
        /// </summary>
        private bool isDrop = false;
        /// <summary>
        /// Vertical acceleration that CoinDrop scales by the elapsed drop time.
        /// </summary>
        public const float g = -60f;
        private Vector3 Gravity = Vector3.zero;
        /// <summary>
        /// Seconds elapsed in the current coin flight, reset to zero when the coin is destroyed.
        /// </summary>
        private float dTime;
        private int startDropTime = 0;
        #endregion

        #region 金度条属性
        Transform jinduTsf;
        Transform jindutiaoTsf;
        #endregion

        #region 星星效果控制物体
        private GameObject xingxingObj;
        /// <summary>
        /// True during the click tween; clicks are blocked until OnTweenComplete.
        /// </summary>
        private bool bClickShow;
        #endregion

        public ShangRenPlayer(Transform tsf)
        {
            this.transform = tsf;
            playerTransform = tsf.Find("img");
            dropBeginTransform = this.transform.Find("coin_begin");
            jinduTsf = tsf.Find("jindu");
            jindutiaoTsf = tsf.Find("jindu/jindutiao");
            xingxingObj = tsf.Find("xingxing").gameObject;

            clickTimes = 0;
            createTime = Tools.ToTimestamp(System.DateTime.Now);
            startNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);
            createWalkPath(startNode);
            transform.localPosition = startNode.pos;
            moveStatus = ShangRenMoveStauts.MOVE;
            transform.GetComponent<Button>().onClick.AddListener(OnClick);
            playerTransform.gameObject.SetActive(true);
            isLeave = false;

            cloneCoinDropTransform = tsf.parent.Find("coin");
            coinDropTransform = cloneCoinDropTransform.Find("coin_drop");
            // Initial velocity that covers the offset from the coin template to its drop marker in
            // coinDropTime, with 9 added upward so the coin rises before gravity pulls it down.
            coinDropSpeed = new Vector3((coinDropTransform.position.x - cloneCoinDropTransform.position.x) / coinDropTime, (coinDropTransform.position.y - cloneCoinDropTransform.position.y) / coinDropTime - (-9f), 0);
            Gravity = Vector3.zero;
            isDrop = false;
            transform.gameObject.SetActive(true);

            tipObj = tsf.Find("tip").gameObject;
            showTipStartTime = Tools.ToTimestamp(System.DateTime.Now);
            showNoTipStratTime = showTipStartTime;
            bShowTip = false;
            bUpdateTip = false;
            bClickShow = false;
        }

        public void Update()
        {
            long tmpNow = Tools.ToTimestamp(System.DateTime.Now);
            // A leaving character is exempt, so it can finish walking home.
            if (tmpNow - createTime > maxExistTimeSpand && !isLeave)
            {
                Die();
            }
            if (isDrop)
            {
                CoinDrop();
            }

            if (moveStatus == ShangRenMoveStauts.MOVE)
            {
                Move();
            }
            else if (moveStatus == ShangRenMoveStauts.DIE)
            {
                // Destroys the character together with any coin still flying.
                GameObject.Destroy(transform.gameObject);
                if (isDrop)
                {
                    GameObject.Destroy(dropTransform.gameObject);
                }
                return;
            }

            if (!isLeave)
            {
                // After showNoTipTime hidden the tip turns on and after showTipTime shown it turns
                // off; bUpdateTip makes the object change only when the state switches.
                if (!bShowTip && tmpNow - showNoTipStratTime > showNoTipTime)
                {
                    bShowTip = true;
                    showTipStartTime = tmpNow;
                    bUpdateTip = true;
                }
                if (bShowTip && tmpNow - showTipStartTime > showTipTime)
                {
                    bShowTip = false;
                    showNoTipStratTime = tmpNow;
                    bUpdateTip = true;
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
                // Leave sets bUpdateTip, so the tip is hidden once when leaving begins.
                if (bUpdateTip)
                {
                    tipObj.SetActive(false);
                    bUpdateTip = false;
                }
            }

        }
        private void Die()
        {
            moveStatus = ShangRenMoveStauts.DIE;
        }

        public void Leave()
        {
            // GetNewStartNode falls back to the current target when no earlier usable node exists,
            // so null comes only from a null target.
            PathNode newStartNode = GetNewStartNode();
            if (newStartNode == null)
            {
                moveStatus = ShangRenMoveStauts.DIE;
                Die();
            }
            else
            {
                PathNode endNode = PathManager.Ins.GetPathNode(NodeType.BIRTH);
                List<PathNode> path = PathManager.Ins.GetMinPath(newStartNode.id, endNode.id);
                // Index 0 is the new start node itself, so the character first walks back to it
                // before heading home.
                walkPath = path;
                targetNode = walkPath[0];
                targetNodeIndex = 0;
                CheckReverseScale(transform.localPosition, newStartNode.pos);
            }
            isLeave = true;
            bUpdateTip = true;
        }

        void createWalkPath(PathNode startNode)
        {
            List<PathNode> walkNodes = PathManager.Ins.getAllWalkNode();
            // Random.Range with ints excludes the upper bound, so every walk node can be chosen.
            int randomIndex = Random.Range(0, walkNodes.Count);
            PathNode randomNode = walkNodes[randomIndex];
            List<PathNode> newPath = PathManager.Ins.GetOnePath(startNode.id, randomNode.id);
            // A one-node path keeps the old path, and Move tries again on the next frame because
            // the character is still within reach of its target.
            if (newPath.Count > 1)
            {
                walkPath = newPath;
                targetNode = walkPath[1];
                // Index 0 is the node already stood on, so walking starts toward index 1.
                targetNodeIndex = 1;
                CheckReverseScale(startNode.pos, targetNode.pos);
            }
        }

        void Move()
        {
            transform.localPosition = Tools.CalPointBySpeed(transform.localPosition, targetNode.pos, moveSpeed);
            // Arrival is accepted within 2 units, because stepping by moveSpeed may not land
            // exactly on the node.
            if (Tools.CalDistance(transform.localPosition, targetNode.pos) <= 2)
            {
                var node = GetNextNode();
                if (node != null)
                {
                    CheckReverseScale(targetNode.pos, node.pos);
                    targetNode = node;
                }
                else
                {
                    // Only a leaving character ends at the birth node; otherwise a new random path
                    // starts from the node just reached.
                    if (targetNode.type == NodeType.BIRTH && isLeave)
                    {
                        Die();
                    }
                    else
                        createWalkPath(targetNode);
                }
            }
        }

        PathNode GetNextNode()
        {
            if (targetNodeIndex < walkPath.Count - 1)
            {
                targetNodeIndex++;
                return walkPath[targetNodeIndex];
            }
            else return null;
        }

        public void CheckReverseScale(Vector2 curPos, Vector2 nextPos)
        {
            if (curPos.x < nextPos.x)
            {
                // Moving right turns the image 180 degrees about Y, mirroring it; moving left or
                // vertically resets it.
                playerTransform.localRotation = Quaternion.Euler(Vector3.up * 180);
            }
            else
            {
                playerTransform.localRotation = Quaternion.Euler(Vector3.zero);
            }
        }

        // 点击事件
        private void OnClick()
        {
            // Clicks are ignored while leaving, while a coin is still falling, and during the
            // click tween.
            if (isLeave || isDrop || bClickShow)
            {
                return;
            }
            clickTimes++;
            // Clicks beyond five add no coin, but the click tween still plays.
            if (clickTimes <= maxClickTimes)
            {
                // The coin template under the parent is cloned and placed at coin_begin; CoinDrop
                // then moves the clone.
                GameObject cloneObj = GameObject.Instantiate(cloneCoinDropTransform.gameObject, cloneCoinDropTransform.parent);
                dropTransform = cloneObj.transform;
                dropTransform.position = dropBeginTransform.position;
                dropTransform.gameObject.SetActive(true);
                isDrop = true;
                DataMgr.Ins.UserData.addUserCoin(CoinType.JinBi, 100);
                EventMgr.Instance.Send("UpdateMsg", null);
            }
            clickShow();
        }

        public ShangRenMoveStauts GetMoveStauts()
        {
            return moveStatus;
        }

        PathNode GetNewStartNode()
        {
            // Walks back from the node before the target down to index 1, looking for a NORMAL or
            // BIRTH node; index 0 is never checked.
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

        private void CoinDrop()
        {
            if (dTime < coinDropTime)
            {
                // dTime grows each frame, so the downward pull strengthens over the 0.3 s flight.
                Gravity.y = g * (dTime += Time.deltaTime);
                dropTransform.Translate(coinDropSpeed * Time.deltaTime);
                dropTransform.Translate(Gravity * Time.deltaTime);
            }
            else
            {
                // After the flight the coin fades by 0.05 alpha per frame, taking 20 frames from
                // full opacity.
                dropTransform.GetComponent<CanvasGroup>().alpha -= 0.05f;
                if (dropTransform.GetComponent<CanvasGroup>().alpha <= 0)
                {
                    dropTransform.GetComponent<CanvasGroup>().alpha = 0;
                    GameObject.Destroy(dropTransform.gameObject);
                    dTime = 0;
                    isDrop = false;
                    // The fifth coin's landing ends the visit.
                    if (clickTimes >= maxClickTimes)
                    {
                        Die();
                    }
                }
            }
        }

        public void clickShow()
        {
            bClickShow = true;
            moveStatus = ShangRenMoveStauts.STAND;
            // Remaining clicks as a fraction: after two clicks the bar fills to 3/5 = 0.6.
            jindutiaoTsf.GetComponent<Image>().fillAmount = (float)(maxClickTimes - clickTimes) / (float)maxClickTimes;
            xingxingObj.SetActive(true);
            xingxingObj.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "yishanyishan", false);
            var endValue = playerTransform.localScale;
            // Grows by 0.1 only from a scale of exactly 1, so a click while the scale is still
            // returning to one does not enlarge it further.
            if (playerTransform.localScale.x == 1) endValue = playerTransform.localScale + new Vector3(0.1f, 0.1f, 0.1f);
            // SetLoops(1) plays the tween once; OnTweenComplete then shrinks the image back and
            // resumes walking.
            playerTransform.DOScale(endValue, 0.2f).SetLoops(1, LoopType.Yoyo).OnComplete(OnTweenComplete);
        }

        void OnTweenComplete()
        {
            playerTransform.DOScale(Vector3.one, 0.2f);
            moveStatus = ShangRenMoveStauts.MOVE;
            bClickShow = false;
        }
    }
}
