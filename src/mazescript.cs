/*
 * Builds a grid maze by depth-first carving with backtracking, then spawns wall and corner prefabs
 * under this transform; F4 destroys them and regenerates. Cells are numbered s = y * width + x.
 * wallsH holds the width - 1 walls between side-by-side cells in each row, and wallsV the walls
 * between each row and the next. Every wall starts standing and carving clears some of them;
 * AddWalls then spawns the ones left plus the outer border.
 */
using System.Collections.Generic;
using UnityEngine;

public class mazescript : MonoBehaviour
{
    public int width, height;
    public float size, halfSize;
    /// <summary>
    /// Hwidth by Hheight sizes wallsH and Vwidth by Vheight sizes wallsV; a 4 by 3 maze gets 3 * 3
    /// = 9 and 4 * 2 = 8 entries.
    /// </summary>
    public int count, Hwidth, Hheight, Vwidth, Vheight;
    public bool[] visited;
    public int visitedcount;
    public List<int> stack;
    public bool[] wallsH, wallsV;
    public Vector2[] coordsH, coordsV;
    public GameObject Gcorner, Gwall;
    public List<GameObject> walls;
    public List<GameObject> corners;
    private GameObject sg;
    private int d;
    private List<int> result;
    private int nextCell;
    private int currentCell;

    void Start()
    {
        GenerateMaze();
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F4))
        {
            DestroyMaze();
            DestroyCorners();
            GenerateMaze();
        }
    }

    public void DestroyMaze()
    {
        while (walls.Count > 0)
        {
            Destroy(walls[0]);
            walls.RemoveAt(0);
        }
    }

    /// <summary>
    /// width and height must each be at least 1, because cell 0 is marked visited before the loop;
    /// for a single cell the loop never runs.
    /// </summary>
    public void GenerateMaze()
    {
        halfSize = size * 0.5f;
        count = height * width;
        Hwidth = width - 1;
        Hheight = height;
        Vwidth = width;
        Vheight = height - 1;
        wallsH = new bool[Hheight * Hwidth];
        wallsV = new bool[Vheight * Vwidth];
        coordsH = new Vector2[Hheight * Hwidth];
        coordsV = new Vector2[Vheight * Vwidth];
        visited = new bool[count];
        d = 0;
        for (int y = 0; y < Hheight; y++)
        {
            for (int x = 0; x < Hwidth; x++)
            {
                wallsH[d] = true;
                coordsH[d] = new Vector2(x * size + halfSize, y * size - halfSize);
                d++;
            }
        }
        d = 0;
        for (int y = 0; y < Vheight; y++)
        {
            for (int x = 0; x < Vwidth; x++)
            {
                wallsV[d] = true;
                coordsV[d] = new Vector2(x * size, y * size);
                d++;
            }
        }
        stack.Clear();
        stack.Add(0);
        visited[0] = true;
        visitedcount = 1;
        currentCell = 0;
        // Each step goes from the cell on top of the stack to a random unvisited neighbour and
        // clears the wall between them, and a dead end pops the stack. The loop ends as soon as
        // the last cell is visited, so the stack is not emptied before that.
        while (visitedcount < count)
        {
            GetNeighbors(stack[stack.Count - 1], out result);
            if (result.Count > 0)
            {
                nextCell = result[Random.Range(0, result.Count)];
                visited[nextCell] = true;
                visitedcount++;
                stack.Add(nextCell);
                CalculateConnections(currentCell, nextCell);
                currentCell = nextCell;
            }
            else
            {
                stack.RemoveAt(stack.Count - 1);
                // After popping, currentCell must track the new top so the next carve opens the wall
                // from the right cell.
                currentCell = stack[stack.Count - 1];
            }
        }
        AddWalls();
        AddCorners();
    }

    /// <summary>
    /// Lists unvisited neighbours in the order s - width, s + 1, s + width, s - 1; the modulo
    /// checks stop the horizontal steps from wrapping into another row. The same list is both
    /// returned and set through R.
    /// </summary>
    public List<int> GetNeighbors(int s, out List<int> R)
    {
        R = new List<int>();
        if (s >= width)
            if (!visited[s - width])
                R.Add(s - width);
        if (s < count - 1 && s % width != width - 1)
            if (!visited[s + 1])
                R.Add(s + 1);
        if (s < count - width)
            if (!visited[s + width])
                R.Add(s + width);
        if (s > 0 && s % width != 0)
            if (!visited[s - 1])
                R.Add(s - 1);
        return (R);
    }

    /// <summary>
    /// Cells one apart sit side by side, so their wall in wallsH is at row * Hwidth + column of the
    /// left cell; with width 4, cells 6 and 7 give 1 * 3 + 2 = 5. Any other pair is vertical, and
    /// its wallsV index is the smaller cell number, since that array also has width entries per
    /// row.
    /// </summary>
    public void CalculateConnections(int s1, int s2)
    {
        if (s1 - s2 == -1)
        {
            wallsH[s1 / width * Hwidth + s1 % width] = false;
        }
        else if (s1 - s2 == 1)
        {
            wallsH[s2 / width * Hwidth + s2 % width] = false;
        }
        else
        {
            d = Mathf.Min(s1, s2);
            if (d < wallsV.Length)
            {
                wallsV[d] = false;
            }
        }
    }

    /// <summary>
    /// Spawns the remaining inner walls, then one border piece per row on each side and border
    /// pieces along the two ends.
    /// </summary>
    public void AddWalls()
    {
        for (int i = 0; i < wallsH.Length; i++)
        {
            if (wallsH[i])
            {
                sg = Spawn(Gwall, new Vector3(coordsH[i].x, 0, coordsH[i].y), Quaternion.Euler(0, -90, 0), transform);
                walls.Add(sg);
                sg.name = "MazeWall_H_" + i;
            }
        }
        for (int i = 0; i < wallsV.Length; i++)
        {
            if (wallsV[i])
            {
                sg = Spawn(Gwall, new Vector3(coordsV[i].x, 0, coordsV[i].y), Quaternion.Euler(0, 0, 0), transform);
                walls.Add(sg);
                sg.name = "MazeWall_V_" + i;
            }
        }
        for (int i = 0; i < height; i++)
        {
            sg = Spawn(Gwall, new Vector3(0 - halfSize, 0, i * size - halfSize), Quaternion.Euler(0, 90, 0), transform);
            walls.Add(sg);
            sg.name = "MazeBorder_H1_" + i;
        }
        for (int i = 0; i < height; i++)
        {
            sg = Spawn(Gwall, new Vector3(width * size - halfSize, 0, i * size - halfSize), Quaternion.Euler(0, 90, 0), transform);
            walls.Add(sg);
            sg.name = "MazeBorder_H2_" + i;
        }
        for (int i = 1; i < width; i++)
        {
            sg = Spawn(Gwall, new Vector3(i * size, 0, 0 - size), Quaternion.Euler(0, 0, 0), transform);
            walls.Add(sg);
            sg.name = "MazeBorder_V1_" + i;
        }
        for (int i = 0; i < width; i++)
        {
            sg = Spawn(Gwall, new Vector3(i * size, 0, height * size - size), Quaternion.Euler(0, 0, 0), transform);
            walls.Add(sg);
            sg.name = "MazeBorder_V2_" + i;
        }
    }

    public void DestroyCorners()
    {
        while (corners.Count > 0)
        {
            Destroy(corners[0]);
            corners.RemoveAt(0);
        }
    }

    public void AddCorners()
    {
        for (int y = 0; y < height + 1; y++)
        {
            for (int x = 0; x < width + 1; x++)
            {
                sg = Spawn(Gcorner, new Vector3(x * size - halfSize, 0, y * size - size), Quaternion.Euler(0, 0, 0), transform);
                corners.Add(sg);
            }
        }
    }

    /// <summary>
    /// Converts POS from the parent's local space to world space; ROT is applied as a world
    /// rotation, because Instantiate with a parent takes world position and rotation.
    /// </summary>
    public GameObject Spawn(GameObject GO, Vector3 POS, Quaternion ROT, Transform PARENT)
    {
        return (Instantiate(GO, PARENT.TransformPoint(POS), ROT, PARENT));
    }
}
