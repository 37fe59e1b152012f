/*
 * Tests the achievement model and the generated data tables against the record stub. Progress per
 * type either adds or keeps the highest value, award stages advance to a finished state, and
 * generated rows expose typed fields. Application.persistentDataPath is static and every record
 * read and write goes through it, so the tests run one at a time. Each test instance also gets its
 * own fresh directory.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AchievementTests
{
    public AchievementTests()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    }

    [Fact]
    public void ProgressAddsKeepsHighestCountsAndLogsBadType()
    {
        // Progress of type clear adds up: 4 then 3 gives 7.
        AchievementModel.SetAchievementVal(1, "clear", 4);
        AchievementModel.SetAchievementVal(1, "clear", 3);
        Assert.Equal(7, AchievementModel.GetAchievement(1));

        // Progress of type best_score keeps the higher of 900 and 300.
        AchievementModel.SetAchievementVal(2, "best_score", 900);
        AchievementModel.SetAchievementVal(2, "best_score", 300);
        Assert.Equal(900, AchievementModel.GetAchievement("2"));

        string log = Scene.Output(() =>
        {
            // Type other is rejected for achievements 2 and 4: a warning is logged and no value is
            // stored.
            AchievementModel.SetAchievementVal(2, "other", 5);
            AchievementModel.SetAchievementVal(4, "other", 5);
        });
        Assert.Contains("注意 成就表填错了", log);
        Assert.Equal(0, AchievementModel.GetAchievementVal("other"));
        Assert.Equal(0, AchievementModel.GetAchievement(4));

        // Achievement 3 is read from the Dragon table; with values 1, 2 and 1 under three keys, it
        // must come out as 2.
        RecordManager.SaveRecord("Dragon", "10005", 1);
        RecordManager.SaveRecord("Dragon", "10006", 2);
        RecordManager.SaveRecord("Dragon", "10007", 1);
        Assert.Equal(2, AchievementModel.GetAchievement(3));
        // Progress is saved in the Achievement table keyed by type, so clear's total appears as
        // the line clear<TAB>7.
        Assert.Contains("clear\t7", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Achievement.txt")));
    }

    [Fact]
    public void StagesAdvanceToDoneAndHaveAchievementSkipsFinished()
    {
        // Achievement 1 has three award stages; with no progress, none can be claimed.
        Assert.Equal(3, AchievementModel.GetAchievementMaxAward(1));
        Assert.False(AchievementModel.HaveAchievement());

        AchievementModel.SetAchievementVal(1, "clear", 10);
        Assert.True(AchievementModel.HaveAchievement());

        // Claiming moves the award to stage 1, and a progress of 10 does not reach the next stage,
        // so nothing is claimable again.
        AchievementModel.SetAchievementAward(1);
        Assert.Equal(1, AchievementModel.GetAchievementAward(1));
        Assert.False(AchievementModel.HaveAchievement());

        // Two more claims pass the last of the three stages; the award then reads -1 for finished,
        // which HaveAchievement skips.
        AchievementModel.SetAchievementAward(1);
        AchievementModel.SetAchievementAward(1);
        Assert.Equal(-1, AchievementModel.GetAchievementAward("1"));
        Assert.False(AchievementModel.HaveAchievement());
    }

    [Fact]
    public void GeneratedRowsFillFieldsAndUnknownKeyThrows()
    {
        // Rows are fetched by string key. Columns a row leaves empty, such as m_hitFx, stay null,
        // and list columns such as m_upground can be empty.
        LegendDataGenerate egg = DataGenerateManager<LegendDataGenerate>.GetData("401");
        Assert.Equal("egg_red", egg.m_icon);
        Assert.Equal(new[] { "701" }, egg.m_coll);
        Assert.True(egg.m_canFall);
        Assert.Equal(10, egg.m_score);
        Assert.Equal(0.4f, egg.m_flyBezier);
        Assert.Null(egg.m_hitFx);
        LegendDataGenerate cell = DataGenerateManager<LegendDataGenerate>.GetData("102");
        Assert.Equal(new[] { "401", "402" }, cell.m_randomlist);
        Assert.Equal(66, cell.m_type);
        Assert.Empty(cell.m_upground);

        Assert.True(DataGenerateManager<SetDataGenerate>.GetData("sound_on").m_valBool);
        Assert.Equal("音效开关", DataGenerateManager<SetDataGenerate>.GetData("sound_on").m_注释);
        Assert.False(DataGenerateManager<SetDataGenerate>.GetData("music_on").m_valBool);
        rewardGenerate reward = DataGenerateManager<rewardGenerate>.GetData("1");
        Assert.Equal(new[] { 301, 2, 302, 1 }, new[] { reward.m_item1, reward.m_num1, reward.m_item2, reward.m_num2 });
        Assert.Equal(3, DataGenerateManager<signGenerate>.GetData("2").m_item_num);

        // An unknown key throws instead of returning null.
        Assert.Throws<Exception>(() => DataGenerateManager<LegendDataGenerate>.GetData("999"));
    }
}
