using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's rules for a tap on the board.
/// </summary>
public class Game
{
    static Game instance;

    public static Game GetInstence()
    {
        return instance = instance ?? new Game();
    }

    /// <summary>
    /// A cell position with the LegendData row of what stands there.
    /// </summary>
    public class BoxData
    {
        public int X;
        public int Y;
        public SingleData Data;
    }

    //点击背景格子，参数为 "x|y"
    public void BoxClick(InputUIOnClickEvent e)
    {
        string[] xy = e.m_pram.Split('|');
        int x = int.Parse(xy[0]);
        int y = int.Parse(xy[1]);
        BoxManager manager = BoxManager.GetInstance();
        List<Box> group = new List<Box>();
        FindGroup(manager.all_box[x, y], group);
        // A lone box stays; a group of two or more clears and the column refills.
        if (group.Count < 2)
        {
            return;
        }
        int score = 0;
        foreach (Box box in group)
        {
            score += box.Data.GetInt("score");
            box.Die();
            manager.all_box[box.x, box.y] = null;
            manager.lay_square.DestroyItem(box);
        }
        manager.Fall();
        UIManager.OpenUIWindow<ShowTextWindow>().PlayShowNumAnim(score, manager.all_back_box[x, y].transform.position, Vector3.one);
    }

    //上下左右相连且ID相同的格子
    void FindGroup(Box box, List<Box> group)
    {
        BoxManager manager = BoxManager.GetInstance();
        if (box == null || group.Contains(box))
        {
            return;
        }
        group.Add(box);
        int[,] sides = { { 0, 1 }, { 0, -1 }, { -1, 0 }, { 1, 0 } };
        for (int i = 0; i < 4; i++)
        {
            int x = box.x + sides[i, 0];
            int y = box.y + sides[i, 1];
            if (x >= 0 && y >= 0 && x < manager.mapw && y < manager.maph && manager.all_box[x, y] != null && manager.all_box[x, y].id == box.id)
            {
                FindGroup(manager.all_box[x, y], group);
            }
        }
    }
}
