/*
 * Holds the player's saved values and the tables read through one lazily made instance. Diamonds,
 * dragon soul and power come from the Player record, falling back to starting values in SetData;
 * dragon levels and item counts live in the Dragon and Item records. Building the instance starts
 * a one-second Timer loop that refills power one point per power_time seconds up to max_power,
 * dispatching events so views can update. Shop purchases debit diamonds or dragon soul and then
 * grant through AddItem, which paid purchases use too.
 */
using System;

/// <summary>
/// The player's data and the tables the game reads through it. The purse lives in records:
/// Player (diamond, dragonsoul, power), Dragon (level by dragon id) and Item (count by item id);
/// starting values and the power settings come from SetData.
/// </summary>
public class PlayerModel
{
    static PlayerModel instance;

    public static PlayerModel GetInstence()
    {
        return instance = instance ?? new PlayerModel();
    }

    public enum PlayerModelEvents
    {
        hero_property_change,
        event_4_time_health
    }

    public class Hero
    {
        /// <summary>
        /// Seconds to the next power point; -1 when power is full.
        /// </summary>
        public int heal_rem_time = -1;
    }

    public static Hero hero = new Hero();

    public bool isopenshop;

    PlayerModel()
    {
        // The countdown starts at power_time when power is below max; otherwise -1 marks that
        // nothing is refilling.
        hero.heal_rem_time = GetPower() < Setting("max_power") ? Setting("power_time") : -1;
        // HealthTick schedules itself again on every run, so after this first call it repeats
        // every second.
        Timer.DelayCallBack(1, HealthTick);
    }

    //体力恢复：每秒倒计时，不满时每个间隔恢复一点
    void HealthTick(params object[] args)
    {
        int power = GetPower();
        if (power >= Setting("max_power"))
        {
            hero.heal_rem_time = -1;
        }
        else if (hero.heal_rem_time < 0)
        {
            // A countdown still at -1 after power dropped below max is restarted here. The next
            // point therefore comes power_time ticks later, not at once.
            hero.heal_rem_time = Setting("power_time");
        }
        else if (--hero.heal_rem_time <= 0)
        {
            RecordManager.SaveRecord("Player", "power", power + 1);
            hero.heal_rem_time = power + 1 < Setting("max_power") ? Setting("power_time") : -1;
            GlobalEvent.DispatchEvent(PlayerModelEvents.hero_property_change);
        }
        // Sent every second whether or not anything changed, unlike hero_property_change, which is
        // sent only when power is saved.
        GlobalEvent.DispatchEvent(PlayerModelEvents.event_4_time_health);
        Timer.DelayCallBack(1, HealthTick);
    }

    static int Setting(string key)
    {
        // Reads the m_val of the SetData entry for key; entries are filled once and cached by
        // DataGenerateManager.
        return DataGenerateManager<SetDataGenerate>.GetData(key).m_val;
    }

    public DataTable GetLegenData()
    {
        return DataManager.GetData("LegendData");
    }

    public DataTable GetShopData()
    {
        return DataManager.GetData("shop");
    }

    public DataTable GetItemData()
    {
        return DataManager.GetData("item");
    }

    //统计事件交给数据分析，这里只记日志
    public void SendDataEvent(string name, int level)
    {
        UnityEngine.Debug.Log("event " + name + " level " + level);
    }

    public int GetDragonLV(int id)
    {
        return RecordManager.GetIntRecord("Dragon", id.ToString(), 0);
    }

    public int GetDiamond()
    {
        return RecordManager.GetIntRecord("Player", "diamond", Setting("init_diamond"));
    }

    public int GetDragonSoul()
    {
        return RecordManager.GetIntRecord("Player", "dragonsoul", Setting("init_dragonsoul"));
    }

    public int GetPower()
    {
        return RecordManager.GetIntRecord("Player", "power", Setting("init_power"));
    }

    //商店购买：第2页用钻石，第3页用龙魂（糖果）
    public void BuyItem(string shopId, Action<string> ok, Action<string> fail)
    {
        SingleData row = GetShopData().GetLineFromKey(shopId);
        // Any page other than 2 pays in dragon soul, not only page 3.
        string purse = row.GetInt("page") == 2 ? "diamond" : "dragonsoul";
        // Example: 50 diamonds and a cost of 30 leave 20, which is saved. A cost of 60 gives -10,
        // so fail is called and nothing is saved or granted.
        int left = (purse == "diamond" ? GetDiamond() : GetDragonSoul()) - row.GetInt("cost");
        if (left < 0)
        {
            fail(shopId);
            return;
        }
        RecordManager.SaveRecord("Player", purse, left);
        AddItem(row.GetString("item"), row.GetInt("num"));
        ok(row.GetString("item"));
    }

    //发放道具：func 大于 0 的道具解锁该龙（1级），其余增加数量
    public void AddItem(string itemId, int num)
    {
        SingleData item = GetItemData().GetLineFromKey(itemId);
        // An item whose row has func above 0 sets that dragon's level to 1 whatever num is. An id
        // missing from the item table, or func 0, adds num to the Item count instead.
        if (item != null && item.GetInt("func") > 0)
        {
            RecordManager.SaveRecord("Dragon", item.GetString("func"), 1);
        }
        else
        {
            RecordManager.SaveRecord("Item", itemId, RecordManager.GetIntRecord("Item", itemId, 0) + num);
        }
        // Sent after either branch, so views refresh for unlocks and for counts alike.
        GlobalEvent.DispatchEvent(PlayerModelEvents.hero_property_change);
    }
}
