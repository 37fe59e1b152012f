/*
 * Drives the game's effect window through whole scenes. Each test starts a fresh board with
 * Scene.Start and triggers a score popup or a flight animation. It then advances time with
 * FrameLoop.Run and checks positions, alpha, spawned objects and printed sound lines between
 * steps. Bursts are counted as active root objects named Effect_shoujilongdan, so each burst check
 * relies on earlier bursts having gone or on a fresh scene. Sounds are captured from console
 * output, so the exact text, including its trailing newline, is part of what is asserted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests
{
    static void Near(Vector3 expected, Vector3 actual)
    {
        // Compares the squared distance against 1e-6, so the two vectors may lie up to about 0.001
        // apart; on failure the message shows both vectors.
        Assert.True((expected - actual).x * (expected - actual).x + (expected - actual).y * (expected - actual).y + (expected - actual).z * (expected - actual).z < 1e-6f, expected + " != " + actual);
    }

    static List<Vector3> Bursts()
    {
        // Positions come back in root order, which the flight test relies on when it checks bursts
        // by index; inactive objects with the same name are not counted.
        return GameObject.roots.Where(g => g.name == "Effect_shoujilongdan" && g.activeSelf).Select(g => g.transform.position).ToList();
    }

    [Fact]
    public void ClearShowsTheScoreRisingThenTheWindowCloses()
    {
        BoxManager board = Scene.Start();
        List<Box> boxes = board.all_box.Cast<Box>().ToList();
        // The boxes whose transform parent is null after this click are the cleared ones, and the
        // sum of their score values is the number the popup must show.
        Scene.Click(board.all_back_box[1, 0], "star_btn_click");
        int score = boxes.Where(b => b.transform.parent == null).Sum(b => b.Data.GetInt("score"));

        ShowTextWindow window = UIManager.GetUI<ShowTextWindow>();
        Text number = window.GetGameObject("ShowNum").GetComponent<Text>();
        Assert.Equal(score.ToString(), number.text);
        // The popup's NumPos anchor must sit at the clicked cell's world position.
        Near(board.all_back_box[1, 0].transform.position, window.GetGameObject("NumPos").transform.position);

        // After 0.5 s the number has risen into the 187 to 226 local y band and is still fully
        // opaque. By 0.8 s it has started to fade, and by 1.0 s the window is gone.
        FrameLoop.Run(0.5f);
        Assert.InRange(number.transform.localPosition.y, 187f, 226f);
        Assert.Equal(1f, number.color.a);
        FrameLoop.Run(0.3f);
        Assert.InRange(number.color.a, 0f, 0.99f);
        FrameLoop.Run(0.2f);
        Assert.Null(UIManager.GetUI<ShowTextWindow>());
    }

    [Fact]
    public void CollectedItemFliesWithItsTwinToTheGoalSlotThenBursts()
    {
        BoxManager board = Scene.Start();
        ShowTextWindow window = UIManager.OpenUIWindow<ShowTextWindow>();
        // Plays the goal animation for the item in board cell 0,0, with target X 2, Y 0 and a
        // duration of 1 s.
        window.PlayAchievedGoalsAnim("1", new Game.BoxData { X = 2, Y = 0, Data = board.all_box[0, 0].Data }, 1f);

        Transform texturePos = window.GetGameObject("TexturePos").transform;
        Assert.Equal(2, texturePos.childCount);
        SpriteRenderer icon = texturePos.GetChild(0).gameObject.GetComponentInChildren<SpriteRenderer>();
        SpriteRenderer twin = texturePos.GetChild(1).gameObject.GetComponentInChildren<SpriteRenderer>();
        // The item sprite and its _0 twin use sorting orders 12 and 13, so the twin is drawn above
        // the icon.
        Assert.Equal("10002@12", icon.sprite.name + "@" + icon.sortingOrder);
        Assert.Equal("10002_0@13", twin.sprite.name + "@" + twin.sortingOrder);

        // During the 1 s flight both children are removed and two bursts appear at the slot given
        // by GetCubsPos(701). Exactly one sound line is printed.
        string sounds = Scene.Output(() => FrameLoop.Run(1f));
        Assert.Equal(0, texturePos.childCount);
        Assert.Equal(2, Bursts().Count);
        Bursts().ForEach(p => Near(board.GetCubsPos(701), p));
        Assert.Equal("sound gettg pitch 1\n", sounds);
        // One more second removes both bursts.
        FrameLoop.Run(1f);
        Assert.Empty(Bursts());
    }

    [Fact]
    public void FlightsReachTheirTargetsAndTheCollectSoundIsLockedAndNeverForPower()
    {
        BoxManager board = Scene.Start();
        ShowTextWindow window = UIManager.OpenUIWindow<ShowTextWindow>();
        Game.BoxData cell = new Game.BoxData { X = 1, Y = 1 };

        // The power flight spawns an Effect_Loongshouji child, prints no sound and bursts once at
        // a fixed point.
        window.PlayDragonPowerAnim(cell, 1f);
        Assert.Equal("Effect_Loongshouji", window.GetGameObject("TexturePos").transform.GetChild(0).gameObject.name);
        Assert.Equal("", Scene.Output(() => FrameLoop.Run(1f)));
        Near(new Vector3(0.523f, 0.668f, 0.26f), Bursts().Single());
        // Running another second clears that burst, so the next count starts from zero.
        FrameLoop.Run(1f);

        window.PlayDragonSoulAnim(cell, 1f);
        window.PlayGatherTimeAnim(cell, 1f);
        window.PlayGatherDiamondAnim(cell, 1f);
        window.PlayGatherpumpkinAnim(cell, 1f);
        window.PlayGatherCandyAnim(cell, 1f);
        // Five flights that finish in the same second print the collect sound only once.
        Assert.Equal("sound gettg pitch 1\n", Scene.Output(() => FrameLoop.Run(1f)));
        List<Vector3> bursts = Bursts();
        Assert.Equal(5, bursts.Count);
        // Bursts 0 to 3 are checked against fixed targets; burst 3 lands on the same point as the
        // power flight.
        Near(new Vector3(0.486f, 0.7438f, 0.26f), bursts[0]);
        Near(new Vector3(-0.387f, 0.878f, 0.26f), bursts[1]);
        Near(new Vector3(0.3481f, 0.8746f, 0.459f), bursts[2]);
        Near(new Vector3(0.523f, 0.668f, 0.26f), bursts[3]);

        // A later single flight prints the sound again, so the lock does not outlast the earlier
        // batch.
        window.PlayGatherCandyAnim(cell, 1f);
        Assert.Equal("sound gettg pitch 1\n", Scene.Output(() => FrameLoop.Run(1f)));
    }
}
