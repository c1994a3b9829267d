using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x0200015F RID: 351
public class pathFinding : MonoBehaviour
{
    // Token: 0x02000160 RID: 352
    public enum nodeType
    {
        // Token: 0x04000747 RID: 1863
        none,

        // Token: 0x04000748 RID: 1864
        wall,

        // Token: 0x04000749 RID: 1865
        start,

        // Token: 0x0400074A RID: 1866
        end
    }

    // Token: 0x02000161 RID: 353
    [Serializable]
    public class node
    {
        // Token: 0x0400074B RID: 1867
        public nodeType tip;

        // Token: 0x0400074C RID: 1868
        public double endDist;

        // Token: 0x0400074D RID: 1869
        public double startDist;

        // Token: 0x0400074E RID: 1870
        public ncoord prevNode;

        // Token: 0x0400074F RID: 1871
        public GameObject show;
    }

    // Token: 0x02000162 RID: 354
    [Serializable]
    public struct ncoord
    {
        // Token: 0x06000C61 RID: 3169
        // RVA: 0x000861B0 Offset: 0x000861B0 VA: 0x000861B0
        public ncoord(double _x, double _y)
        {
            x = _x;
            y = _y;
        }

        // Token: 0x04000750 RID: 1872
        public double x;

        // Token: 0x04000751 RID: 1873
        public double y;
    }

    // Token: 0x06000C62 RID: 3170
    // RVA: 0x000861D0
    // Offset: 0x000861D0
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
        lastShowTest = !showTestCubes;
        ShowTestUpd();
    }

    // Token: 0x06000C63 RID: 3171
    // RVA: 0x000862FC
    // Offset: 0x000862FC
    private void Update()
    {
        ShowTestUpd();
        if (run)
        {
            run = false;
            Run();
        }
    }

    // Token: 0x06000C64 RID: 3172
    // RVA: 0x00086314
    // Offset: 0x00086314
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

    // Token: 0x06000C65 RID: 3173
    // RVA: 0x000863A0
    // Offset: 0x000863A0
    public void Run()
    {
        foreach (KeyValuePair<ncoord, node> keyValuePair in nodes)
        {
            keyValuePair.Value.tip = nodeType.none;
            keyValuePair.Value.endDist = 3.4028234663852886E+38;
            keyValuePair.Value.startDist = 3.4028234663852886E+38;
        }
        nodes[startNode].tip = nodeType.start;
        nodes[startNode].endDist = 3.4028234663852886E+38;
        nodes[startNode].startDist = 0.0;
        nodes[endNode].tip = nodeType.end;
        nodes[endNode].endDist = 0.0;
        nodes[endNode].startDist = 3.4028234663852886E+38;
        UpdNode(startNode);
    }

    // Token: 0x06000C66 RID: 3174
    // RVA: 0x00086488
    // Offset: 0x00086488
    public void UpdNode(ncoord _c)
    {
        List<ncoord> list = new List<ncoord>();
        ncoord key = new ncoord(_c.x - nodeSize, _c.y);
        if (nodes.ContainsKey(key))
        {
            list.Add(key);
        }
        key = new ncoord(_c.x + nodeSize, _c.y);
        if (nodes.ContainsKey(key))
        {
            list.Add(key);
        }
        key = new ncoord(_c.x, _c.y - nodeSize);
        if (nodes.ContainsKey(key))
        {
            list.Add(key);
        }
        key = new ncoord(_c.x, _c.y + nodeSize);
        if (nodes.ContainsKey(key))
        {
            list.Add(key);
        }
        foreach (ncoord ncoord in list)
        {
            double num = nodes[_c].startDist + Dist(ncoord, _c);
            double num2 = nodes[_c].startDist + Dist(ncoord, endNode);
            if (num < nodes[ncoord].startDist)
            {
                nodes[ncoord].startDist = num;
                nodes[ncoord].prevNode = _c;
            }
            if (num2 < nodes[ncoord].endDist)
            {
                nodes[ncoord].endDist = num2;
            }
            nodes[ncoord].show.GetComponentInChildren<Text>(true).text = "startDist: " + Math.Round(nodes[ncoord].startDist).ToString() + "\nendDist: " + Math.Round(nodes[ncoord].endDist).ToString();
        }
    }

    // Token: 0x06000C67 RID: 3175
    // RVA: 0x000866AC
    // Offset: 0x000866AC
    public double Dist(ncoord _n1, ncoord _n2)
    {
        return Math.Sqrt(Math.Pow(_n1.x - _n2.x, 2.0) + Math.Pow(_n1.y - _n2.y, 2.0));
    }

    // Token: 0x04000752 RID: 1874
    public Dictionary<ncoord, node> nodes = new Dictionary<ncoord, node>();

    // Token: 0x04000753 RID: 1875
    public List<ncoord> nodeCoords = new List<ncoord>();

    // Token: 0x04000754 RID: 1876
    public int mapSize;

    // Token: 0x04000755 RID: 1877
    public float nodeSize;

    // Token: 0x04000756 RID: 1878
    public bool showTestCubes;

    // Token: 0x04000757 RID: 1879
    public GameObject testCubePrefab;

    // Token: 0x04000758 RID: 1880
    public Material MdefNode;

    // Token: 0x04000759 RID: 1881
    public Material MWallNode;

    // Token: 0x0400075A RID: 1882
    public Material MPathNode;

    // Token: 0x0400075B RID: 1883
    public ncoord startNode;

    // Token: 0x0400075C RID: 1884
    public ncoord endNode;

    // Token: 0x0400075D RID: 1885
    public bool run;

    // Token: 0x0400075E RID: 1886
    private bool lastShowTest;
}
