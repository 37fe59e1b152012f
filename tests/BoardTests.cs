/*
 * Drives the board built by Scene.Start through its cell and tap calls and checks the result in
 * the stub scene. It covers which sprites and children each layer shows and how a tap clears a
 * group, drops and refills the columns. It also checks how timed effects finish as FrameLoop.Run
 * advances 1/30 s frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BoardTests
{
    [Fact]
    public void StartShowsEachLayerAsItsRowSays()
    {
        BoxManager board = Scene.Start();

        // all_back_box, all_box and all_front_box are the back, middle and front layers, indexed
        // [x, y].
        Assert.Equal("border_corner@0", Scene.Sprite(board.all_back_box[0, 0], "sprite_broder"));
        Assert.Equal("bg_tile@3", Scene.Sprite(board.all_back_box[1, 0], "lay_icon"));
        Assert.False(board.all_back_box[1, 0].GetGameObject("sprite_broder").activeSelf);

        Assert.Equal("egg_red@5", Scene.Sprite(board.all_box[0, 0], "lay_icon"));
        Assert.Equal(6, board.all_box[0, 0].GetGameObject("img_Sprite").GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Contains(board.all_box[2, 0].id, new[] { 401, 402 });
        Assert.Contains(board.all_box[0, 1].id, new[] { 401, 402, 403 });
        Assert.Equal(50001, board.all_box[0, 2].id);
        // Cell [2, 1] at (256, 128, 0) fits a spacing of 128 units per cell on both axes.
        Assert.Equal(new Vector3(256, 128, 0), board.all_box[2, 1].transform.localPosition);

        Assert.Equal("ice@12", Scene.Sprite(board.all_front_box[1, 1], "lay_icon"));
        Assert.Null(board.all_front_box[0, 0].GetGameObject("lay_icon").GetComponentInChildren<SpriteRenderer>());
    }

    [Fact]
    public void TapClearsAGroupDropsTheRestAndRefillsButLeavesALoneCell()
    {
        BoxManager board = Scene.Start();
        Box bomb = board.all_box[0, 2];
        Box[,] before = (Box[,])board.all_box.Clone();

        // Tapping the lone bomb at [0, 2] prints nothing and leaves every cell in place.
        Assert.Equal("", Scene.Output(() => Scene.Click(board.all_back_box[0, 2], "star_btn_click")));
        Assert.Equal(before, board.all_box);

        Box red = board.all_box[0, 0];
        // Tapping [1, 0] clears the group holding the red egg at [0, 0]. The egg is destroyed,
        // which detaches it, and a death effect appears.
        string sounds = Scene.Output(() => Scene.Click(board.all_back_box[1, 0], "star_btn_click"));
        Assert.Contains("sound SE_017", sounds);
        Assert.Null(red.transform.parent);
        Assert.NotNull(Scene.Root("Effect_die"));
        // The bomb falls into the gap, and the column is refilled from the top with a new 50001
        // that starts at or above maph, off the board.
        Assert.True(bomb.y < 2);
        Assert.Same(bomb, board.all_box[0, bomb.y]);
        Box fresh = board.all_box[0, 2];
        Assert.Equal(50001, fresh.id);
        Assert.True(fresh.move_from_y >= board.maph);

        // Run(2) gives 60 frames, enough for each falling box to land on its back cell and for the
        // death effect to end.
        FrameLoop.Run(2);
        for (int x = 0; x < board.mapw; x++)
            for (int y = 0; y < board.maph; y++)
            {
                Assert.Equal(y, board.all_box[x, y].y);
                Assert.Equal(board.all_back_box[x, y].transform.localPosition, board.all_box[x, y].transform.localPosition);
            }
        Assert.Null(Scene.Root("Effect_die"));
    }

    [Fact]
    public void FaceNumberAndBordersFollowTheCellCalls()
    {
        BoxManager board = Scene.Start();
        Box red = board.all_box[0, 0];
        int[] faceids = { 5, 6, 9, 1 };
        string[] faces = { "face_red_2", "face_red_3", "face_red_1", "face_red_0" };
        for (int i = 0; i < 4; i++)
        {
            red.Change(faceids[i]);
            Assert.True(red.GetGameObject("img_face_icon").activeSelf);
            Assert.Equal(faces[i], red.GetGameObject("img_Sprite").GetComponent<SpriteRenderer>().sprite.name);
        }
        board.all_box[0, 2].Change(1);
        Assert.False(board.all_box[0, 2].GetGameObject("img_face_icon").activeSelf);

        red.SetNum(3);
        Assert.True(red.GetGameObject("txt_num").activeSelf);
        red.SetNum(0);
        Assert.False(red.GetGameObject("txt_num").activeSelf);

        // The neighbours to the right [1, 0] and above [0, 1] are passed in, so those borders hide
        // while the left and bottom ones show.
        red.SetBorder(new List<Box> { board.all_box[1, 0], board.all_box[0, 1] });
        Assert.False(red.GetGameObject("border_right").activeSelf);
        Assert.False(red.GetGameObject("border_up").activeSelf);
        Assert.True(red.GetGameObject("border_left").activeSelf);
        Assert.True(red.GetGameObject("border_down").activeSelf);
        red.ClearBoder();
        Assert.False(red.GetGameObject("border_left").activeSelf);

        Assert.Equal("sound hit pitch 1\n", Scene.Output(red.Swing));
        red.R2Def();
        Assert.Equal(-1, red.id);
        Assert.Equal(0, red.GetGameObject("lay_icon").transform.childCount);
    }

    [Fact]
    public void DieRaisesEggPitchUntilItStartsOverAndTakesTheHittersEffect()
    {
        BoxManager board = Scene.Start();
        Box red = board.all_box[0, 0];
        string sounds = Scene.Output(() =>
        {
            // Each Die raises the egg pitch by 0.02 from 1. The 16th call reaches 1.3, the 17th
            // starts over at 1 and the 18th gives 1.02.
            for (int i = 0; i < 18; i++) red.Die();
        });
        Assert.Contains("pitch 1.3\nsound SE_017 pitch 1\nsound SE_017 pitch 1.02\n", sounds);

        // A hitter given as BoxData adds that row's effect, here Effect_ice for row 601.
        red.Die(new Game.BoxData { X = 1, Y = 1, Data = PlayerModel.GetInstence().GetLegenData()["601"] });
        Assert.NotNull(Scene.Root("Effect_ice"));
    }

    [Fact]
    public void BoomWaitsByDistanceOrFlatForBigIdsAndShowKeepsItsHoldEffectUntilDestroyed()
    {
        BoxManager board = Scene.Start();
        DataTable rows = PlayerModel.GetInstence().GetLegenData();
        Box near = board.all_box[2, 2];
        Box far = board.all_box[1, 2];
        // The 50001 hitter gives a flat wait, while the 401 hitter two cells away waits by
        // distance. So near is gone after Run(0.07f), about 2 frames, but far lasts longer.
        near.Boom(new Game.BoxData { X = 0, Y = 0, Data = rows["50001"] });
        far.Boom(new Game.BoxData { X = 1, Y = 0, Data = rows["401"] });
        Assert.Null(board.all_box[2, 2]);
        FrameLoop.Run(0.07f);
        Assert.Null(near.transform.parent);
        Assert.NotNull(far.transform.parent);
        FrameLoop.Run(0.05f);
        Assert.Null(far.transform.parent);

        Box green = board.all_box[1, 1];
        green.Show(new Game.BoxData { X = 1, Y = 1, Data = rows["403"] });
        Assert.Equal("Effect_show", green.GetGameObject("lay_front_eff").transform.GetChild(0).gameObject.name);
        GameObject hold = green.GetGameObject("lay_back_eff").transform.GetChild(0).gameObject;
        // Destroying the box deactivates its held effect and returns it to the pool, so the next
        // pooled create gives back the same object.
        board.lay_square.DestroyItem(green);
        Assert.False(hold.activeSelf);
        Assert.Same(hold, GameObjectManager.CreateGameObjectByPool("Effect_hold"));
    }

    [Fact]
    public void MergeMovesToTheTarget()
    {
        BoxManager board = Scene.Start();
        Box red = board.all_box[0, 0];
        red.target_x = 2;
        red.target_y = 1;
        // About 12 frames (0.4 s) are enough to land on back cell [2, 1].
        red.Merge();
        FrameLoop.Run(0.4f);
        Assert.Equal(board.all_back_box[2, 1].transform.localPosition, red.transform.localPosition);
    }
}
