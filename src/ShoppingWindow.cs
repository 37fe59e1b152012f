/*
 * Runs the main-menu shop window, which shows one tab of shop rows as purchasable items. OnOpen
 * registers handlers and picks the starting tab from the static btn_idx. SelectBtn then rebuilds
 * the item list from the shop table for that tab and may scroll to a row preset in the static
 * set_shop_id. Each item's buttons route to one of three buy handlers by currency. OnClose undoes
 * OnOpen's event subscriptions and resets both statics, and ExitAnim reopens the shop bar only if
 * HideShopBar closed it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主界面商店.
/// </summary>
public class ShoppingWindow : UIWindowBase
{
    /// <summary>
    /// Items whose "item" column is above this value show the img_pop badge.
    /// </summary>
    const int c_minPropsItemID = 300;

	const string c_OpenSFX = "SE_014";

	/// <summary>
	/// Member values 0 to 2 are passed as tab indices to SelectBtn. none means no preset tab, so
	/// the window opens on tab 0. Tab 3 (gift) has no member.
	/// </summary>
	public enum Shopping
	{
		gem,
		props ,
		langua,
		none
	}
	/// <summary>
	/// Set from outside before opening to choose the first tab. OnClose resets it, so each preset
	/// applies to one opening only.
	/// </summary>
	public static Shopping btn_idx = Shopping.none;

	/// <summary>
	/// Shop row id to scroll into view when a tab is built. -1 means none. SelectBtn clears it once
	/// it has scrolled.
	/// </summary>
	public static int set_shop_id = -1;

	public override void OnInit()
	{
		// Creates twenty shop items and destroys them again once at init, and fetches the open
		// sound clip, before any page is built.
		List<UIBase> l_items = new List<UIBase>();
		for(int i = 0; i < 20; i++) {
			UIBase item = CreateItem("Shop_item", "content_items");
			l_items.Add(item);
		}
		for(int i = 0; i < l_items.Count; i++) {
			DestroyItem(l_items[i]);
		}
		l_items.Clear();

		AudioManager.GetAudioClip(c_OpenSFX);
	}

	public override void OnClose()
	{
        PlayerModel.GetInstence().isopenshop = false;
        base.OnClose();
	    // Resetting these statics makes the next opening fall back to tab 0 with no scroll target
	    // unless a caller sets them again.
	    btn_idx = Shopping.none;
	    set_shop_id = -1;
		//超级粗暴的清理内存方式，关商店界面的时候把创建出来的对象全部销毁完事，打开的时候再进行replace item数据
		CleanItem();
        RemoveAllListener();
        // Removes the two handlers added in OnOpen, so a closed window no longer reacts to player
        // changes.
        GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.hero_property_change, Hero_Property_Change);
        GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.event_4_time_health, Health_Time);
	}

	/// <summary>
	/// Index of the tab currently shown. -1 forces the next SelectBtn call to rebuild.
	/// </summary>
	int idx = -1;
	public override void OnOpen()
	{
		AddOnClickListener("btn_close", Btn_close);
        PlayerModel.GetInstence().isopenshop=true;
        PlayerModel.GetInstence().SendDataEvent("OpenShop",GameStatus.curr_lv);
		PlayAudio.PlayFX(c_OpenSFX);

		// Must be reset before SelectBtn below, or reopening on the same tab would hit the early
		// return and leave the list empty after OnClose's CleanItem.
		idx = -1;
        GlobalEvent.AddEvent(PlayerModel.PlayerModelEvents.hero_property_change, Hero_Property_Change);
        GlobalEvent.AddEvent(PlayerModel.PlayerModelEvents.event_4_time_health, Health_Time);
        // Calls both handlers once so currencies and the timer show values straight away, not only
        // after the first event.
        Hero_Property_Change();
        Health_Time();

        AddOnClickListener("btn_gem", SelectBtn, "0");
        AddOnClickListener("btn_props", SelectBtn, "1");
        AddOnClickListener("btn_langua", SelectBtn, "2");
        AddOnClickListener("btn_gift", SelectBtn, "3");

        InputUIOnClickEvent _event = new InputUIOnClickEvent();
        _event.m_pram = "0";
	    if (btn_idx != Shopping.none)
	    {
            _event.m_pram = ((int)btn_idx).ToString();
	    }
        SelectBtn(_event);

        HideShopBar();
	}

	/// <summary>
	/// Records whether this window closed the shop bar, so ShowShopBar restores it only in that
	/// case.
	/// </summary>
	bool b_hideShopbar = false;
	private void HideShopBar()
	{
		if(UIManager.GetUI<ShopBarWindow>() != null) {
			b_hideShopbar = true;
			UIManager.CloseUIWindow<ShopBarWindow>();
		}
	}

private	void ShowShopBar()
	{
		if(b_hideShopbar) {
			UIManager.OpenUIWindow<ShopBarWindow>();
			b_hideShopbar = false;
		}
	}

	private void Health_Time(params object[] args)
	{
		// -1 means health is full. Otherwise the value is seconds, e.g. 125 gives mins 2 and secs
		// 5, shown as "02 : 05".
		int l_time = PlayerModel.hero.heal_rem_time;

		if(l_time == -1) {
			SetText("txt_time", "已满");
		}
		else {
			int mins = l_time / 60;
			int secs = l_time % 60;
			string l_m = string.Format("{0:00} : {1:00}", mins, secs);
			SetText("txt_time", l_m);
		}
	}

	void SelectBtn(InputUIOnClickEvent e)
	{
		// The click parameter is the tab index string. Clicking the current tab again does
		// nothing.
		int l_idx = int.Parse(e.m_pram);
        if (idx == l_idx)
        {
            return;
        }
        idx = l_idx;



        SetActive("img_gem_down", l_idx == 0);
        SetActive("img_props_down", l_idx == 1);
        SetActive("img_langua_down", l_idx == 2);
        SetActive("img_gift_down", l_idx == 3);


        CleanItem();

        // Tabs are 0-based and table pages 1-based: tab 0 shows page 1, and the gift tab 3 shows
        // page 4.
        int l_page = l_idx + 1;
        List<string> l_ids = PlayerModel.GetInstence().GetShopData().TableIDs;
        int l_count = l_ids.Count;
		List<SingleData> l_datas = new List<SingleData>();
        for (int i = 0; i < l_count; i++)
        {
            SingleData l_data = PlayerModel.GetInstence().GetShopData().GetLineFromKey(l_ids[i]);

            if (l_data.GetInt("page") != l_page)
            {
                continue;
            }

            l_datas.Add(l_data);
        }

        Dictionary<int, int> l_idToIdx = new Dictionary<int, int>();

        // Row 34 is hidden once dragon 10005 has a level above zero.
        bool isGettedFudou =  PlayerModel.GetInstence().GetDragonLV(10005) > 0;

        l_count = l_datas.Count;
        for (int i = 0; i < l_count; i++)
        {
            SingleData l_data = l_datas[i];
            int dataPage = l_data.GetInt("page");
            if (dataPage != l_page)
            {
                continue;
            }

            // Only rows with type 0 get an item. Other types are skipped and take no place in
            // l_idToIdx.
            if (l_data.GetInt("type") != 0)
            {
                continue;
            }
            if (l_data.GetInt("id") == 34 && isGettedFudou)
            {
                continue;
            }

            UIBase l_item = CreateItem("Shop_item", "content_items");
            l_item.RemoveAllListener();

            l_item.SetText("txt_shop_num", l_data.GetString("num"));
            l_item.GetImage("img_shop_icon").set_icon(l_data.GetString("icon"), true);

            // Exactly one price button is visible per item, chosen by page: 1 or 4 cash, 2
            // diamond, 3 langua. All three texts get the same cost.
            l_item.SetActive("btn_cny", dataPage == 1 || dataPage == 4); //如果是人民币(成长基金) page都是4
            l_item.SetActive("btn_diamond", dataPage == 2);
            l_item.SetActive("btn_langua", dataPage == 3);

            l_item.SetText("txt_cny", l_data.GetString("cost"));
            l_item.SetText("txt_diamond", l_data.GetString("cost"));
            l_item.SetText("txt_langua", l_data.GetString("cost"));

            l_item.SetActive("img_hot", l_data.GetInt("favourite") > 0);
            l_item.SetText("txt_hot", "热销");

            string l_param = l_data.GetString("id");
            // All three buttons receive the row id as their parameter, so the handler that runs
            // depends only on which button is visible.
            l_item.AddOnClickListener("btn_cny", Btn_cny, l_param);
            l_item.AddOnClickListener("btn_diamond", Btn_diamond, l_param);
            l_item.AddOnClickListener("btn_langua", Btn_langua, l_param);

            int l_id = l_data.GetInt("id");
            l_item.SetActive("img_pop", l_data.GetInt("item") > c_minPropsItemID);

            AnimSystem.UguiAlpha(l_item.gameObject, alphaTo: 1f, duration: 0.1f);
            // Maps row id to the item's place on screen (rows skipped above are not counted). A
            // repeated id would throw here.
            l_idToIdx.Add(l_id, l_idToIdx.Count);
        }


        ScrollRect l_sc = GetScrollRect("lay_items");

        if (l_sc != null)
        {
            // Vector2.up is the top of the scroll view, so each new tab starts scrolled to the
            // top.
            l_sc.normalizedPosition = Vector2.up;
        }

        //set show idx
        int index = -1;
        // Preset ids 8, 14, 16 and 20 are redirected to the following id (9, 15, 17, 21) before
        // the lookup.
        set_shop_id = set_shop_id == 8 ? 9 : set_shop_id;
        set_shop_id = set_shop_id == 14 ? 15 : set_shop_id;
        set_shop_id = set_shop_id == 16 ? 17 : set_shop_id;
        set_shop_id = set_shop_id == 20 ? 21 : set_shop_id;

	    // Scrolls only when the row is present and is not the first item. E.g. if id 15 is the
	    // third item shown, index is 2 and the content moves up 2 × 294 = 588. If the id is not
	    // found, set_shop_id is kept.
	    if (l_idToIdx.TryGetValue(set_shop_id, out index))
	    {
	        if (index > 0)
	        {
	            set_shop_id = -1;
	            l_sc.content.anchoredPosition = Vector2.up*index*(PROPS_HIGHTLIGHT_OFFSET_HEIGHT);
	        }
	    }
    }

    //比如道具有3个标签.竖着排. 一旦初始化的时候指定点击到确定的tab, 那么定位这个滚动视图能看见这个Item就会跳转到某个Y的位置.
    //因为大家的资源还没有下载完,因此格子明细需要等下载完再知道.
    //不过现在直接偷懒.暴力的+1列格子的高度.
    const float PROPS_HIGHTLIGHT_OFFSET_HEIGHT = 294f;

	void Btn_langua(InputUIOnClickEvent e)
	{
		string shopID = e.m_pram;

        // 如果是珑魂，看看有没有
        SingleData data = PlayerModel.GetInstence().GetItemData().GetLineFromKey(shopID);
	    if (data != null)
	    {
            int dragonId =  data.GetInt("func");
            if (PlayerModel.GetInstence().GetDragonLV(dragonId) > 0)
            {
                AlterManager.GetInstence().Alter("You have this dragon");
                return;
            }
	    }

		Debug.Log("Buy Diamond:"+shopID);

		// On success the bought goods string is shown in a popup. On failure the player is told
		// they lack candy.
		PlayerModel.GetInstence().BuyItem(shopID,(string str) => {Debug.Log("===buy==" + str);
			AlterManager.GetInstence().PopGoodsNobg(""+str,0,2);},(string str) => {AlterManager.GetInstence().Alter("Not enough Candy");});
	}

	void Btn_diamond(InputUIOnClickEvent e)
	{
        string shopid = e.m_pram;

		Debug.Log("Buy Diamond:"+shopid);

		// Diamond purchases ask for confirmation first. BuyItem runs only in the confirm callback,
		// and cancel does nothing.
		AlterManager.GetInstence().Alter("您确定购买吗?", null, 0, () => {
			PlayerModel.GetInstence().BuyItem(shopid, str => {
				Debug.Log("===buy==" + str);
				AlterManager.GetInstence().PopGoodsNobg("" + str, 0, 2);
			},str => AlterManager.GetInstence().Alter("钻石不足!"));
		}, () => { });
	}

	void Btn_cny(InputUIOnClickEvent e)
	{
	    // The parameter must be a numeric row id or int.Parse throws. Row 44 opens a gift package
	    // instead of the cash purchase flow.
	    int id = int.Parse(e.m_pram);
	    if (id == 44)
	    {
	        AlterManager.GetInstence().OpenPakageGift(id);
	    }
	    else
	    {
	        ApplicationStatusManager.GetStatus<MainMenuStatus>().Buy(e,"您确定支付吗?", "已有道具");
	    }
	}

	void Hero_Property_Change(params object[] args)
	{
        SetText("txt_diamond_num", PlayerModel.GetInstence().GetDiamond().ToString());
        SetText("txt_dragonspirit_num", PlayerModel.GetInstence().GetDragonSoul().ToString());

	    int l_power = PlayerModel.GetInstence().GetPower();
	    // Power equal to 99999 counts as unlimited: the timer and number are hidden and the
	    // limited image is shown instead.
	    bool limitPower = l_power == 99999;
	    SetActive("txt_time", !limitPower);
	    SetActive("txt_power_num", !limitPower);
        SetActive("img_limited", limitPower);
        SetText("txt_power_num", l_power.ToString());
	}

	void Btn_close(InputUIOnClickEvent inputEvent)
	{
        ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseShopingWindow();
	}

	public override IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
	{
		// Fades the window from alpha 0 to 1 over 0.2 s, then starts the base enter animation from
		// the completion callback.
		AnimSystem.UguiAlpha(gameObject, 0, 1, 0.2f, 0, InterpType.Default, true, false, RepeatType.Once, -1, obj => StartCoroutine(base.EnterAnim(l_animComplete, l_callBack, objs)));
		yield return new WaitForEndOfFrame();
	}

	public override IEnumerator ExitAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
	{
		// Restores the shop bar before the fade-out, so it comes back together with the closing
		// window.
		ShowShopBar();

		AnimSystem.UguiAlpha(gameObject, null, 0, 0.2f, 0, InterpType.Default, true, false, RepeatType.Once, -1, obj => StartCoroutine(base.ExitAnim(l_animComplete, l_callBack, objs)));
		yield return new WaitForEndOfFrame();
	}

	private void CloseLevelInformationWindow()
	{
		LevelInformationWindow l_ui = UIManager.GetUI<LevelInformationWindow>();
		// Closes the level information window only when it exists and is active and enabled.
		if(l_ui != null && l_ui.isActiveAndEnabled) {
			UIManager.CloseUIWindow<LevelInformationWindow>();
		}
	}
}
