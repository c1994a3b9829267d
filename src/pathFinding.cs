/*
 * Lays out a square grid of nodes spaced nodeSize apart, each with a debug cube, and works out
 * grid distances from a start node. Update keeps the cubes' visibility in line with showTestCubes
 * and runs a search once each time the run flag is set. Run resets every node, marks start and
 * end, and calls UpdNode. UpdNode relaxes a node's four axis neighbours and writes their distances
 * onto their cubes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class pathFinding : MonoBehaviour
{
    public enum nodeType
    {
        none,

        wall,

        start,

        end
    }

    [Serializable]
    public class node
    {
        /// <summary>
        /// Role of the node in the search. Run resets it to none before marking start and end.
        /// </summary>
        public nodeType tip;

        public double endDist;

        public double startDist;

        /// <summary>
        /// Neighbour through which the best startDist was reached.
        /// </summary>
        public ncoord prevNode;

        public GameObject show;
    }

    [Serializable]
    public struct ncoord
    {
        public ncoord(double _x, double _y)
        {
            x = _x;
            y = _y;
        }

        public double x;

        public double y;
    }

    /// <summary>
    /// Keys are x = j*nodeSize and y = i*nodeSize; mapSize 3 with nodeSize 2 gives 0, 2 and 4 on
    /// each axis. The cube sits at the same offset along right and forward. UpdNode rebuilds these
    /// values to find neighbours, so they must match exactly.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < mapSize; i++)
        {
            for (int j = 0; j < mapSize; j++)
            {
                ncoord key = new ncoord((double)j * nodeSize, (double)i * nodeSize);
                nodes.Add(key, new node());
                nodes[key].show = Instantiate<GameObject>(testCubePrefab, transform.position + Vector3.right * (float)key.x + Vector3.forward * (float)key.y, Quaternion.identity, transform);
                nodeCoords.Add(key);
            }
        }
        // Starts opposite to the flag so that the first ShowTestUpd always applies the visibility.
        lastShowTest = !showTestCubes;
        ShowTestUpd();
    }

    private void Update()
    {
        ShowTestUpd();
        if (run)
        {
            // One-shot trigger: it is cleared before Run so the search runs once per setting.
            run = false;
            Run();
        }
    }

    public void ShowTestUpd()
    {
        if (lastShowTest != showTestCubes)
        {
            lastShowTest = showTestCubes;
            foreach (KeyValuePair<ncoord, node> keyValuePair in nodes)
            {
                keyValuePair.Value.show.SetActive(showTestCubes);
            }
        }
    }

    /// <summary>
    /// float.MaxValue marks a node as unreached. startNode and endNode must be existing keys, or
    /// the dictionary indexer throws.
    /// </summary>
    public void Run()
    {
        foreach (KeyValuePair<ncoord, node> keyValuePair in nodes)
        {
            keyValuePair.Value.tip = nodeType.none;
            keyValuePair.Value.endDist = float.MaxValue;
            keyValuePair.Value.startDist = float.MaxValue;
        }
        nodes[startNode].tip = nodeType.start;
        nodes[startNode].endDist = float.MaxValue;
        nodes[startNode].startDist = 0.0;
        nodes[endNode].tip = nodeType.end;
        nodes[endNode].endDist = 0.0;
        nodes[endNode].startDist = float.MaxValue;
        UpdNode(startNode);
    }

    /// <summary>
    /// Neighbours are checked left, right, down, up; grid edges simply have fewer. A shorter
    /// startDist also records this node as prevNode, for later backtracking.
    /// </summary>
    public void UpdNode(ncoord _c)
    {
        List<ncoord> neighbours = new List<ncoord>();
        ncoord key = new ncoord(_c.x - nodeSize, _c.y);
        if (nodes.ContainsKey(key))
        {
            neighbours.Add(key);
        }
        key = new ncoord(_c.x + nodeSize, _c.y);
        if (nodes.ContainsKey(key))
        {
            neighbours.Add(key);
        }
        key = new ncoord(_c.x, _c.y - nodeSize);
        if (nodes.ContainsKey(key))
        {
            neighbours.Add(key);
        }
        key = new ncoord(_c.x, _c.y + nodeSize);
        if (nodes.ContainsKey(key))
        {
            neighbours.Add(key);
        }
        foreach (ncoord neighbour in neighbours)
        {
            double newStartDist = nodes[_c].startDist + Dist(neighbour, _c);
            double newEndDist = nodes[_c].startDist + Dist(neighbour, endNode);
            if (newStartDist < nodes[neighbour].startDist)
            {
                nodes[neighbour].startDist = newStartDist;
                nodes[neighbour].prevNode = _c;
            }
            if (newEndDist < nodes[neighbour].endDist)
            {
                nodes[neighbour].endDist = newEndDist;
            }
            nodes[neighbour].show.GetComponentInChildren<Text>(true).text = "startDist: " + Math.Round(nodes[neighbour].startDist).ToString() + "\nendDist: " + Math.Round(nodes[neighbour].endDist).ToString();
        }
    }

    /// <summary>
    /// Euclidean distance; (0,0) to (3,4) gives 5.
    /// </summary>
    public double Dist(ncoord _n1, ncoord _n2)
    {
        return Math.Sqrt(Math.Pow(_n1.x - _n2.x, 2.0) + Math.Pow(_n1.y - _n2.y, 2.0));
    }

    public Dictionary<ncoord, node> nodes = new Dictionary<ncoord, node>();

    public List<ncoord> nodeCoords = new List<ncoord>();

    public int mapSize;

    public float nodeSize;

    public bool showTestCubes;

    public GameObject testCubePrefab;

    public Material MdefNode;

    public Material MWallNode;

    public Material MPathNode;

    public ncoord startNode;

    public ncoord endNode;

    public bool run;

    private bool lastShowTest;
}
