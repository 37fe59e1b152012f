/*
 * Opens dialogs through AlterWindow: a plain message, a message that a Timer closes after the
 * given seconds, and a gift offer read from the shop table whose OK pays through
 * MainMenuStatus.Pay. One instance is made lazily on first request.
 */
using System;

/// <summary>
/// Dialogs: a message with OK (and cancel when one is given), the goods got, gift packages.
/// </summary>
public class AlterManager
{
    static AlterManager instance;

    public static AlterManager GetInstence()
    {
        return instance = instance ?? new AlterManager();
    }

    public void Alter(string msg)
    {
        // With no cancel action, AlterWindow hides the cancel button, so OK only closes the
        // dialog.
        Alter(msg, null, 0, null, null);
    }

    public void Alter(string msg, string title, int type, Action ok, Action cancel)
    {
        UIManager.OpenUIWindow<AlterWindow>().Show(msg, title, ok, cancel);
    }

    //显示获得的物品，几秒后关闭
    public void PopGoodsNobg(string goods, int type, float seconds)
    {
        AlterWindow window = UIManager.OpenUIWindow<AlterWindow>();
        window.Show(goods, null, null, null);
        Timer.DelayCallBack(seconds, args => UIManager.CloseUIWindow(window));
    }

    //礼包：确定后按 MainMenuStatus 的方式支付
    public void OpenPakageGift(int id)
    {
        SingleData row = PlayerModel.GetInstence().GetShopData().GetLineFromKey(id.ToString());
        Alter(row.GetString("icon") + " x" + row.GetString("num") + " : " + row.GetString("cost"), "礼包", 0,
            () => ApplicationStatusManager.GetStatus<MainMenuStatus>().Pay(id.ToString()), () => { });
    }
}
