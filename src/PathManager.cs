/*
 * Holds the walk graph as a singleton. Nodes are registered through AddNode, indexed by id and
 * sorted by type into door, birth, fishing, guide, coin and walk lookups. Routes come from a
 * depth-first search that lists every simple path between two ids, passing only through NORMAL
 * nodes between its ends. GetMinPath takes the path with the fewest nodes and GetOnePath a random
 * one. Every id in relationNodeList must exist in nodeMap, since lookups index it directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathNode
{

    public int id;
    public string name;
    public Vector2 pos;
    public NodeType type;
    /// <summary>
    /// Ids of neighbour nodes; FindPath visits them in list order and reads the first entry
    /// unchecked.
    /// </summary>
    public List<int> relationNodeList;
    /// <summary>
    /// Cleared for JINBI nodes on registration and toggled through UpdateJinNodeStatus.
    /// </summary>
    public bool isValid;
    public JinbiNodePosID jinbiNodePosId;


    public PathNode(int id, string name, Vector2 pos, NodeType type, List<int> relationNodeList, JinbiNodePosID jinbiNodePosId)
	{
		this.id = id;
		this.name = name;
        this.type = type;
		this.pos = pos;
        this.relationNodeList = relationNodeList;
        this.isValid = true;
        this.jinbiNodePosId = jinbiNodePosId;
	}


}


public class PathManager
{
    public List<PathNode> nodeList;
	public Dictionary<int, PathNode> nodeMap;
    public PathNode houseDoor;
    public PathNode hotelDoor;
    public PathNode yujuDoor;
    public PathNode markDoor;
    public List<PathNode> fishingNodeList;//交互节点列表
    public List<PathNode> birthNodeList;//出生点节点列表
    public PathNode guideStandNode;
    public List<PathNode> jinbiNodeList;
    public List<PathNode> walkNodeList;
	public PathManager()
	{
          nodeList = new List<PathNode>();
          fishingNodeList = new List<PathNode>();
          jinbiNodeList = new List<PathNode>();
          nodeMap = new Dictionary<int, PathNode>();
          birthNodeList = new List<PathNode>();
          walkNodeList = new List<PathNode>();
	}



	private static PathManager _instance;
	public static PathManager Ins
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PathManager();
			}
			return _instance;
		}
	}




    public void AddNode(PathNode node)
    {
        nodeList.Add(node);
        // Dictionary.Add throws on a repeated id, so each id can be registered only once.
        nodeMap.Add(node.id, node);

        switch (node.type)
        {
            case NodeType.NORMAL:
                walkNodeList.Add(node);
                break;
            case NodeType.HOUSE:
                // Door and guide types hold one node each; a later node of the same type replaces
                // the earlier one.
                houseDoor = node;
                break;
            case NodeType.HOTEL:
                hotelDoor = node;
                break;
            case NodeType.YUJU:
                yujuDoor = node;
                break;
            case NodeType.MARK:
                markDoor = node;
                break;
            case NodeType.FISH:
                fishingNodeList.Add(node);
                break;
            case NodeType.GUIDE:
                guideStandNode = node;
                break;
            case NodeType.BIRTH:
                birthNodeList.Add(node);
                break;
            case NodeType.JINBI:
                node.isValid = false;
                jinbiNodeList.Add(node);
                break;
            default:
                break;
        }
    } 

    /// <summary>
    /// Updates every coin node that shares posId, not just the first.
    /// </summary>
    public void UpdateJinNodeStatus(JinbiNodePosID posId, bool isValid)
    {
        for (int i = 0; i < jinbiNodeList.Count; i++)
        {
            if (jinbiNodeList[i].jinbiNodePosId == posId)
            {
                jinbiNodeList[i].isValid = isValid;
            }
        }
    }

    public bool isHideNode(PathNode node)
    {
        if (node.type == NodeType.HOUSE || node.type == NodeType.HOTEL || node.type == NodeType.YUJU)
        {
            return true;
        }
        return false;
    }

    public bool isFishNode(PathNode node)
    {
        if (node.type == NodeType.FISH)
        {
            return true;
        }
        return false;
    }


    public PathNode GetPathNode(int nodeId)
	{
        if (nodeMap.ContainsKey(nodeId))
        {
            return nodeMap[nodeId];
        }
        return null;
	}

    public List<PathNode> getFishNodeList()
    {
        return fishingNodeList;
    }

    public List<PathNode> getJinbiNodeList()
    {
        return jinbiNodeList;
    }

    /// <summary>
    /// Returns the id of the first coin node with posId, or -1 when none matches.
    /// </summary>
    public int getJinbiNode(JinbiNodePosID posId)
    {
        for (int i = 0; i < jinbiNodeList.Count; i++)
        {
            if (jinbiNodeList[i].jinbiNodePosId == posId)
            {
                return jinbiNodeList[i].id;
            }
        }
        return -1;
    }

    /// <summary>
    /// Types without a case, such as NORMAL, FISH and JINBI, return null, as do door types not yet
    /// registered.
    /// </summary>
    public PathNode GetPathNode(NodeType type)
    {
        PathNode pathNode = null;
        switch (type)
        {
            case NodeType.HOUSE:
                pathNode = houseDoor;
                break;
            case NodeType.HOTEL:
                pathNode = hotelDoor;
                break;
            case NodeType.YUJU:
                pathNode = yujuDoor;
                break;
            case NodeType.MARK:
                pathNode = markDoor;
                break;
            case NodeType.GUIDE:
                pathNode = guideStandNode;
                break;
            case NodeType.BIRTH:
                pathNode = getBrithNode();
                break;
            default:
                break;

        }
        return pathNode;
    }

    private PathNode getBrithNode()
    {
        // Integer Range excludes the upper bound, so every birth node can be chosen. At least one
        // must be registered: an empty list yields index 0, and the lookup throws.
        int randIndex = UnityEngine.Random.Range(0, birthNodeList.Count);
        return birthNodeList[randIndex];
    }

    public bool IsNodeInStack(PathNode node, Stack nodeStack)
    {
        foreach (PathNode _node in nodeStack)
        {
            if (_node == node)
            {
                return true;
            }
        }
        return false;
    }

    public List<PathNode>  getAllWalkNode()
    {
        return walkNodeList;
    }


    /// <summary>
    /// Stack enumeration runs from top to bottom, so the copy is reversed to read from start to
    /// end.
    /// </summary>
    public void SavePath(Stack nodeStack, List<List<PathNode>> pathList)
    {

        List<PathNode> path = new List<PathNode>();
        foreach (PathNode node in nodeStack)
        {
            path.Add(node);
        }
        path.Reverse();
        pathList.Add(path);
    }


    /// <summary>
    /// Lengths are node counts, and the strict comparison keeps the first shortest path on ties.
    /// Returns null when no path exists.
    /// </summary>
    public List<PathNode> GetMinPath(int beginId,int endId)
    {
        int minLeng = 0;
        List<PathNode> path = null;
        List<List<PathNode>> pathList = GetAllPath(beginId, endId);
        for (int i = 0; i < pathList.Count; i++)
        {
            int leng = pathList[i].Count;
            if (minLeng == 0)
            {
                minLeng = leng;
                path = pathList[i];
            }
            else
            {
                if (leng < minLeng)
                {
                    minLeng = leng;
                    path = pathList[i];
                }
            }
        }
        return path;
    }

    public List<PathNode> GetOnePath(int beginId, int endId)
    {
        List<List<PathNode>> pathList = GetAllPath(beginId, endId);
        if (pathList.Count > 0)
        {

            int randIndex = UnityEngine.Random.Range(0, pathList.Count);
            return pathList[randIndex];
        }else
        {
            Debug.Log("GetOnePath null!---" + "beginId: " + beginId + " endId:" + endId);
            return null;
        }
        
    }


    /// <summary>
    /// Both ids must be keys of nodeMap; the indexer throws otherwise.
    /// </summary>
    public List<List<PathNode>> GetAllPath(int beginId, int endId)
    {
        PathNode startNode = nodeMap[beginId];
        PathNode endNode = nodeMap[endId];
        Stack nodeStack = new Stack();
        List<List<PathNode>> pathList = new List<List<PathNode>>();
        FindPath(startNode, null, startNode, endNode, nodeStack, pathList);
        return pathList;
    }


    /// <summary>
    /// nodeStack holds the current route, and reaching endNode copies it into pathList. Returns
    /// true after pushing endNode, which the caller then pops; after trying all neighbours, it pops
    /// currentNode and returns false. The two early false returns push nothing, so nothing needs
    /// popping. Every simple path is listed, so the cost grows with the number of such paths.
    /// </summary>
    public bool FindPath(PathNode currentNode, PathNode previousNode, PathNode startNode,
                     PathNode endNode, Stack nodeStack, List<List<PathNode>> pathList)
    {
        PathNode neighbour = null;
        if (currentNode != null && previousNode != null && currentNode == previousNode)
        {
            return false;
        }


        // Nodes other than NORMAL can only start or end a route, so doors, birth points and
        // similar nodes are never passed through.
        if (currentNode.type != NodeType.NORMAL && currentNode != startNode && currentNode != endNode)
        {
            return false;
        }

        if (currentNode != null)
        {
            int neibourIndex = 0;
            nodeStack.Push(currentNode);
            if (currentNode == endNode)
            {
                SavePath(nodeStack, pathList);
                return true;
            }

            neighbour = nodeMap[currentNode.relationNodeList[neibourIndex]];
            while (neighbour != null)
            {
                if (previousNode != null)
                {
                    // Skipping the start, the node just left and any node already on the route
                    // keeps each path free of cycles. The check is skipped at the first level,
                    // where previousNode is null.
                    if (neighbour == startNode || neighbour == previousNode || IsNodeInStack(neighbour, nodeStack))
                    {
                        neibourIndex++;
                        if (neibourIndex < currentNode.relationNodeList.Count)
                        {
                            neighbour = nodeMap[currentNode.relationNodeList[neibourIndex]];
                            continue;
                        }
                        else
                        {
                            neighbour = null;
                            continue;
                        }
                    }
                }
                if (FindPath(neighbour, currentNode, startNode,
                         endNode, nodeStack, pathList))
                {
                    // Removes endNode after a successful save; a deeper call that fails pops its
                    // own node.
                    nodeStack.Pop();
                }
                neibourIndex++;
                if (neibourIndex < currentNode.relationNodeList.Count)
                {
                    neighbour = nodeMap[currentNode.relationNodeList[neibourIndex]];
                }
                else
                {
                    neighbour = null;
                }
            }
            nodeStack.Pop();
            return false;
        }
        return false;
    }
}
