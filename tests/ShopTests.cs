/*
 * Drives the shop window through a fresh game in every test. The constructor points persistent
 * storage at a new temporary folder and restarts the scene, so records saved in one test do not
 * carry over to the next. Tests open the shop from a bar button and advance time with
 * FrameLoop.Run so transitions and timers can finish. Results are read from named Text objects,
 * from item rows under content_items and from the shared AlterWindow dialog. Player state is set
 * through RecordManager records and PlayerModel.hero, and static ShoppingWindow fields carry the
 * chosen tab and row across openings.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    ShoppingWindow shop;

    public ShopTests()
    {
        // A random folder name gives each test empty saves; it is set before Scene.Start so the
        // restarted game uses it.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Scene.Start();
    }

    void OpenFromBar(string button)
    {
        Scene.Click(UIManager.GetUI<ShopBarWindow>(), button);
        // Waiting 0.3 s lets the bar-to-shop swap finish before the shop is looked up.
        FrameLoop.Run(0.3f);
        shop = UIManager.GetUI<ShoppingWindow>();
    }

    UIBase[] Items()
    {
        Transform content = shop.GetGameObject("content_items").transform;
        // Each child of content_items is one shop row, read in display order.
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).gameObject.GetComponent<UIBase>()).ToArray();
    }

    static string Text(UIBase ui, string name)
    {
        return ui.GetGameObject(name).GetComponent<Text>().text;
    }

    static string Dialog()
    {
        return Text(UIManager.GetUI<AlterWindow>(), "txt_msg");
    }

    static void Answer(string button)
    {
        Scene.Click(UIManager.GetUI<AlterWindow>(), button);
        // Waiting 0.1 s lets the dialog respond before the next check.
        FrameLoop.Run(0.1f);
    }

    [Fact]
    public void OpenShowsTheTabCountersAndTimerAndSwapsWithTheShopBar()
    {
        // 125 seconds of heal time displays as 02 : 05. The values 100, 30 and 3 are the starting
        // diamond, dragon spirit and power counters.
        PlayerModel.hero.heal_rem_time = 125;
        OpenFromBar("btn_langua");
        Assert.True(shop.GetGameObject("img_langua_down").activeSelf);
        Assert.False(shop.GetGameObject("img_gem_down").activeSelf);
        Assert.Equal(new[] { "100", "30", "3", "02 : 05" }, new[] { "txt_diamond_num", "txt_dragonspirit_num", "txt_power_num", "txt_time" }.Select(n => Text(shop, n)));
        Assert.Null(UIManager.GetUI<ShopBarWindow>());

        // Saving power 5 switches the timer text to its full marker within a second.
        RecordManager.SaveRecord("Player", "power", 5);
        FrameLoop.Run(1f);
        Assert.Equal("已满", Text(shop, "txt_time"));

        Scene.Click(shop, "btn_close");
        FrameLoop.Run(0.5f);
        Assert.Null(UIManager.GetUI<ShoppingWindow>());
        Assert.NotNull(UIManager.GetUI<ShopBarWindow>());
        // Closing resets btn_idx to none, so the next opening shows the gem tab.
        Assert.Equal(ShoppingWindow.Shopping.none, ShoppingWindow.btn_idx);

        shop = UIManager.OpenUIWindow<ShoppingWindow>();
        Assert.True(shop.GetGameObject("img_gem_down").activeSelf);
    }

    [Fact]
    public void TabsListTheirPagesTypeZeroRowsAndScrollToTheChosenRow()
    {
        // Row id 34 makes the gem list scroll its content to y 294 on opening.
        ShoppingWindow.set_shop_id = 34;
        OpenFromBar("btn_gem");
        Assert.Equal(294f, shop.GetScrollRect("lay_items").content.anchoredPosition.y);
        UIBase[] items = Items();
        Assert.Equal(2, items.Length);
        Assert.Equal(new[] { "60", "6" }, new[] { Text(items[0], "txt_shop_num"), Text(items[0], "txt_cny") });
        Assert.Equal("shop_gem_60", items[0].GetImage("img_shop_icon").sprite.name);
        Assert.True(items[0].GetGameObject("btn_cny").activeSelf);
        Assert.False(items[0].GetGameObject("btn_diamond").activeSelf);
        // Only the first row carries the hot badge.
        Assert.True(items[0].GetGameObject("img_hot").activeSelf);
        Assert.False(items[1].GetGameObject("img_hot").activeSelf);
        Assert.True(items[0].GetGameObject("img_pop").activeSelf);

        // On the btn_langua tab the first row hides its pop badge and shows the btn_langua price
        // button.
        Scene.Click(shop, "btn_langua");
        Assert.False(Items()[0].GetGameObject("img_pop").activeSelf);
        Assert.True(Items()[0].GetGameObject("btn_langua").activeSelf);

        // Owning dragon 10005 removes one gem row, which leaves a single item.
        RecordManager.SaveRecord("Dragon", "10005", 1);
        Scene.Click(shop, "btn_gem");
        Assert.Single(Items());

        RectTransform content = shop.GetScrollRect("lay_items").content;
        ShoppingWindow.set_shop_id = 14;
        Scene.Click(shop, "btn_props");
        // A row id found on the tab scrolls the content to 882 and is then reset to -1, so it
        // applies only once. With id 5, the props tab leaves the scroll at 0 and the id unchanged.
        Assert.Equal(882f, content.anchoredPosition.y);
        Assert.Equal(-1, ShoppingWindow.set_shop_id);
        ShoppingWindow.set_shop_id = 5;
        content.anchoredPosition = Vector2.zero;
        Scene.Click(shop, "btn_gem");
        Scene.Click(shop, "btn_props");
        Assert.Equal(0f, content.anchoredPosition.y);
        Assert.Equal(5, ShoppingWindow.set_shop_id);
    }

    [Fact]
    public void DiamondBuyAsksFirstThenPaysAndGrantsOrSaysTooFew()
    {
        OpenFromBar("btn_props");
        // Row 1 asks for confirmation first, and cancelling charges nothing. Confirming takes
        // diamonds from 100 to 50, grants 5 of item 302 and shows a dialog with the item id that
        // closes itself after about 2 s.
        Scene.Click(Items()[1], "btn_diamond");
        Assert.Equal("您确定购买吗?", Dialog());
        Answer("btn_cancel");
        Assert.Equal(100, PlayerModel.GetInstence().GetDiamond());

        Scene.Click(Items()[1], "btn_diamond");
        Answer("btn_ok");
        Assert.Equal(50, PlayerModel.GetInstence().GetDiamond());
        Assert.Equal("50", Text(shop, "txt_diamond_num"));
        Assert.Equal(5, RecordManager.GetIntRecord("Item", "302", 0));
        Assert.Equal("302", Dialog());
        FrameLoop.Run(2.1f);
        Assert.Null(UIManager.GetUI<AlterWindow>());

        // Row 3 is refused with 50 diamonds left; the too-few message appears and the balance
        // stays 50.
        Scene.Click(Items()[3], "btn_diamond");
        Answer("btn_ok");
        Assert.Equal("钻石不足!", Dialog());
        Assert.Equal(50, PlayerModel.GetInstence().GetDiamond());
    }

    [Fact]
    public void DragonSoulBuyUnlocksTheDragonOnceAndSaysWhenTooLittle()
    {
        OpenFromBar("btn_langua");
        // Buying row 0 sets dragon 10005 to level 1 and spends 20 of the 30 spirit. A second buy
        // is refused as already owned, and row 1 asks for more than remains.
        Scene.Click(Items()[0], "btn_langua");
        Assert.Equal(1, PlayerModel.GetInstence().GetDragonLV(10005));
        Assert.Equal("10", Text(shop, "txt_dragonspirit_num"));
        Scene.Click(Items()[0], "btn_langua");
        Assert.Equal("You have this dragon", Dialog());
        Scene.Click(Items()[1], "btn_langua");
        Assert.Equal("Not enough Candy", Dialog());
    }

    [Fact]
    public void MoneyPaymentIsRefusedByBillingUnlessPaidAndOwnedOrGiftRowsGoElsewhere()
    {
        OpenFromBar("btn_gem");
        // Billing refuses by default, so payment fails and item 301 stays at 0. With answerPaid
        // true the row grants 60 of item 301. The flag is then reset so the later steps see a
        // refusal again.
        Scene.Click(Items()[0], "btn_cny");
        Assert.Equal("您确定支付吗?", Dialog());
        Answer("btn_ok");
        Assert.Equal("支付失败", Dialog());
        Assert.Equal(0, RecordManager.GetIntRecord("Item", "301", 0));

        Billing.answerPaid = true;
        Scene.Click(Items()[0], "btn_cny");
        Answer("btn_ok");
        Billing.answerPaid = false;
        Assert.Equal(60, RecordManager.GetIntRecord("Item", "301", 0));

        // On the gift tab, owning dragon 10006 makes row 0 refuse at once without a confirm
        // dialog. Row 1 still asks under its own title and then fails in billing.
        Scene.Click(shop, "btn_gift");
        RecordManager.SaveRecord("Dragon", "10006", 1);
        Scene.Click(Items()[0], "btn_cny");
        Assert.Equal("已有道具", Dialog());
        Scene.Click(Items()[1], "btn_cny");
        Assert.Equal("礼包", Text(UIManager.GetUI<AlterWindow>(), "txt_title"));
        Answer("btn_ok");
        Assert.Equal("支付失败", Dialog());
    }

    [Fact]
    public void CountersFollowPlayerEventsOnlyWhileOpen()
    {
        OpenFromBar("btn_gem");
        // Power 4 with 2 s left counts down to 00 : 01, then reaches 5 and shows the full marker.
        RecordManager.SaveRecord("Player", "power", 4);
        PlayerModel.hero.heal_rem_time = 2;
        FrameLoop.Run(1f);
        Assert.Equal("00 : 01", Text(shop, "txt_time"));
        FrameLoop.Run(1f);
        Assert.Equal("5", Text(shop, "txt_power_num"));
        Assert.Equal("已满", Text(shop, "txt_time"));

        // After closing, a diamond-change event leaves the old text at 100, which shows the window
        // stopped listening for player events.
        Scene.Click(shop, "btn_close");
        FrameLoop.Run(0.5f);
        RecordManager.SaveRecord("Player", "diamond", 7);
        GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.hero_property_change);
        Assert.Equal("100", Text(shop, "txt_diamond_num"));
    }
}
