/*
 * Reads achievement rows from the cached "task" config table and combines them with saved records
 * to report each achievement's progress, its reward stage and whether any reward can be claimed.
 * Progress comes from another record, either as a single int or as a count of matching entries,
 * and depends on the row's func_type. The reward stage is stored in the "Achievement" record group
 * under the achievement id; -1 there means every stage has been claimed. The static
 * AchievementData, FuncLoadName and FuncItemNames fields are scratch state that every call
 * overwrites, so use only the return values.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementModel
{
    static private SingleData AchievementData;

    static private string FuncLoadName;
    static private string[] FuncItemNames;

    static private DataTable AchievementDataTable = null;

    public static DataTable GetCfgData()
    {
        // Loads the table on first use and keeps it in the static field, so later calls skip
        // DataManager.
        return AchievementDataTable = AchievementDataTable ?? DataManager.GetData("task");
    }
    #region
    //以成就读取
    public static int GetAchievement(int achi_id)
    {
        return GetAchievement(achi_id.ToString());
    }
    //以成就读取
    public static int GetAchievement(string achi_id)
    {
        AchievementData = GetCfgData().GetLineFromKey(achi_id);

        AchievementDataTable = GetCfgData();
        FuncLoadName = AchievementData.GetString("load_name");

        // func_type 1 reads load_name as "group.key" and returns that int record, defaulting to 0.
        // For example "Player.level" reads GetIntRecord("Player", "level", 0). load_name must
        // contain a '.' or the index [1] throws.
        if (AchievementData.GetInt("func_type") == 1)
        {
            FuncItemNames = FuncLoadName.Split('.');
            return RecordManager.GetIntRecord(FuncItemNames[0], FuncItemNames[1], 0);
        }
        else if (AchievementData.GetInt("func_type") == 2)
        {
            // func_type 2 counts the entries in the record table named by load_name whose string
            // value equals func_arg. Any other func_type gives progress 0.
            RecordTable RDtable = RecordManager.GetData(FuncLoadName);
            int matchCount = 0;
            foreach (var key in RDtable.Keys)
            {
                if(RDtable[key].GetString() == AchievementData.GetString("func_arg"))
                {
                    matchCount++;
                }
            }
            return matchCount;
        }
        else
        {
            return 0;
        }
    }
    //读取奖励阶段
    public static int GetAchievementAward(int achi_id)
    {
        return RecordManager.GetIntRecord("Achievement", achi_id.ToString(), 0);
    }
    //读取奖励阶段
    public static int GetAchievementAward(string achi_id)
    {
        return RecordManager.GetIntRecord("Achievement", achi_id, 0);
    }
    //读取最大的奖励阶段
    public static int GetAchievementMaxAward(int achi_id)
    {
        AchievementDataTable = GetCfgData();
        AchievementData = AchievementDataTable.GetLineFromKey(achi_id.ToString());
        return AchievementData.GetStringArray("taskpoints").Length;
    }
    //设置成就的阶段
    public static void SetAchievementAward(int achi_id)
    {
        // Moves to the next stage. With three taskpoints, a stored 1 becomes 2, but a stored 2
        // gives 3, which is not below 3, so -1 is saved to mark the achievement finished.
        int record = RecordManager.GetIntRecord("Achievement", achi_id.ToString(), 0) + 1;
        if (record < GetAchievementMaxAward(achi_id))
        {
            RecordManager.SaveRecord("Achievement", achi_id.ToString(), record);
        }
        else
        {
            RecordManager.SaveRecord("Achievement", achi_id.ToString(), - 1);
        }
    }
    //读取指定的成就类型
    public static int GetAchievementVal(string ach_string)
    {
        return RecordManager.GetIntRecord("Achievement", ach_string, 0);
    }
    //记录指定成就的计数
    public static void SetAchievementVal(int achi_id,string ach_string,int val)
    {
        AchievementDataTable = GetCfgData();
        AchievementData = AchievementDataTable.GetLineFromKey(achi_id.ToString());
        //判断成就类型
        int ReturnInt = 0;
        // ach_type 1 adds val to the stored count; ach_type 2 keeps the larger of val and the
        // stored value. Any other type logs a warning and saves 0, because ReturnInt stays at its
        // initial value.
        if (AchievementData.GetInt("ach_type") == 1)
        {
            ReturnInt = GetAchievementVal(ach_string) + val;
        }
        else if(AchievementData.GetInt("ach_type") == 2)
        {
            if(val > GetAchievementVal(ach_string))
            {
                ReturnInt = val;
            }
            else
            {
                ReturnInt = GetAchievementVal(ach_string);
            }
        }
        else 
        {
            Debug.Log("注意 成就表填错了");
        }
        RecordManager.SaveRecord("Achievement", ach_string, ReturnInt);
    }
    //是否达到了可以领取成就的条件
    public enum AchievementEvent
    {
        /// <summary>
        /// Has a single value and is not read anywhere in this class.
        /// </summary>
        HaveAchievement = 0
    }
    //是否达到了可以领取成就的条件
    public static bool HaveAchievement()
    {
        Debug.Log(" ===========  HaveAchievement ==================");
        AchievementDataTable = GetCfgData();
        // Copies the keys into a list so they can be walked by index.
        List<string> DictionaryKeys = new List<string>(AchievementDataTable.Keys);
        for (int i = 0; i < DictionaryKeys.Count; i++)
        {
            int award = GetAchievementAward(DictionaryKeys[i]);
            // Skips finished achievements, whose stage is -1.
            if (award > -1)
            {
                AchievementData = AchievementDataTable.GetLineFromKey(DictionaryKeys[i]);
                // The stored stage picks the threshold. For example, with taskpoints ["10","50"],
                // stage 1 and progress 60, 60 >= 50 returns true. The first claimable row ends the
                // search.
                if (GetAchievement(DictionaryKeys[i]) >= int.Parse(AchievementData.GetStringArray("taskpoints")[award]))
                {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
}
