/*
 * Builds and keeps the board of one level. CreateLevel reads the level row, sizes three mapw by
 * maph grids, and fills each cell with a back, an active and a front Box made from the LegendData
 * row that the level's map names. Game clears boxes from all_box and then calls Fall, which packs
 * each column's remaining active boxes downward and creates new ones entering from above the
 * board. The stored level row also serves the goal positions, the back styles and the random box
 * list.
 */
using UnityEngine;

/// <summary>
/// The board of the current level: a back, an active and a front Box for each map cell.
/// </summary>
public class BoxManager
{
    static BoxManager instance;

    public static BoxManager GetInstance()
    {
        return instance = instance ?? new BoxManager();
    }

    public int mapw;
    public int maph;
    public Box[,] all_back_box;
    public Box[,] all_box;
    public Box[,] all_front_box;
    /// <summary>
    /// The GameWindow; it creates and destroys the boxes of every layer.
    /// </summary>
    public UIBase lay_square;
    SingleData level;

    //按关卡表生成棋盘，地图从下往上逐行排列
    public void CreateLevel(int lv)
    {
        // The row is kept because GetCell, GetCubsPos, GetBoxStyle4Back and GetRandBoxID all read
        // it later.
        level = DataManager.GetData("level").GetLineFromKey(lv.ToString());
        mapw = level.GetInt("mapw");
        maph = level.GetInt("maph");
        all_back_box = new Box[mapw, maph];
        all_box = new Box[mapw, maph];
        all_front_box = new Box[mapw, maph];
        lay_square = UIManager.OpenUIWindow<GameWindow>();
        for (int y = 0; y < maph; y++)
        {
            for (int x = 0; x < mapw; x++)
            {
                SingleData cell = GetCell(x, y);
                all_back_box[x, y] = CreateBox(cell, x, y, Box.Layer.back, "lay_back");
                all_box[x, y] = CreateBox(cell, x, y, Box.Layer.active, "lay_square");
                all_front_box[x, y] = CreateBox(cell, x, y, Box.Layer.front, "lay_front");
            }
        }
    }

    SingleData GetCell(int x, int y)
    {
        // The map array is flat, row by row from y 0. On a 5-wide board, cell (2,1) is entry 1*5+2
        // = 7, and that entry's value is the LegendData key.
        return PlayerModel.GetInstence().GetLegenData().GetLineFromKey(level.GetIntArray("map")[y * mapw + x].ToString());
    }

    Box CreateBox(SingleData cell, int x, int y, Box.Layer layer, string layerName)
    {
        Box box = (Box)lay_square.CreateItem("Box", layerName);
        box.x = x;
        box.y = y;
        box.SetData(cell, layer);
        // Positions grow with x and y in steps of one box, so row 0 is placed lowest.
        box.transform.localPosition = new Vector3(x * box.Width, y * box.Height, 0);
        return box;
    }

    //消除后上面的格子落下，空出的顶部格子由地图格子生成新物件，从棋盘上方落入
    public void Fall()
    {
        for (int x = 0; x < mapw; x++)
        {
            // to is the lowest row not yet filled, and each surviving box drops to it in order.
            // Example: with maph 4 and boxes left only at y 0 and 3, the box at 3 moves to 1, to
            // ends at 2, and rows 2 and 3 are refilled.
            int to = 0;
            for (int y = 0; y < maph; y++)
            {
                Box box = all_box[x, y];
                if (box == null)
                {
                    continue;
                }
                if (y != to)
                {
                    all_box[x, y] = null;
                    all_box[x, to] = box;
                    SetMove(box, y, to);
                    box.Move();
                }
                to++;
            }
            // New boxes start at rows maph, maph+1 and so on above the top, so each drops the same
            // distance. Their content comes from the map cell of their target row, not from the
            // random list.
            for (int from = maph; to < maph; to++, from++)
            {
                Box box = CreateBox(GetCell(x, to), x, to, Box.Layer.active, "lay_square");
                all_box[x, to] = box;
                SetMove(box, from, to);
                box.Move();
            }
        }
    }

    static void SetMove(Box box, int from, int to)
    {
        // Only y changes in a fall. box.y is set to the target at once, so it matches the all_box
        // index that FindGroup reads.
        box.move_from_x = box.x;
        box.move_to_x = box.x;
        box.move_from_y = from;
        box.move_to_y = to;
        box.y = to;
    }

    //关卡目标物的位置：第 i 个目标在棋盘上方一行、左起第 i 格
    public Vector3 GetCubsPos(int key)
    {
        // The goal's index in the level's goals list picks the column. The result is one box
        // height above that column's top back box.
        int i = System.Array.IndexOf(level.GetIntArray("goals"), key);
        return all_back_box[i, maph - 1].transform.position + new Vector3(0, all_back_box[i, maph - 1].Height, 0);
    }

    public string GetBoxStyle4Back(int x, int y)
    {
        // Uses the same flat row-by-row indexing as the map.
        return level.GetStringArray("style")[y * mapw + x];
    }

    public int GetRandBoxID()
    {
        int[] list = level.GetIntArray("randomlist");
        // Unity's integer Random.Range excludes the upper bound, so each entry of randomlist can
        // be picked and the index stays in range.
        return list[Random.Range(0, list.Length)];
    }

    //物件是否有表情
    public bool GetFace(int id)
    {
        return DataManager.GetData("face").ContainsKey(id.ToString());
    }

    public string GetFaceStr(int id, int stage)
    {
        return DataManager.GetData("face").GetLineFromKey(id.ToString()).GetStringArray("faces")[stage];
    }
}
