/// <summary>
/// The main menu status: paying with money for shop rows, and closing the shop.
/// </summary>
public class MainMenuStatus : IApplicationStatus
{
    /// <summary>
    /// When the shop row's item unlocks a dragon the player already has (level above 0), only
    /// ownedText is shown. Otherwise OK on the confirm dialog runs Pay with the row key from
    /// e.m_pram, and cancel does nothing.
    /// </summary>
    public void Buy(InputUIOnClickEvent e, string confirmText, string ownedText)
    {
        SingleData row = PlayerModel.GetInstence().GetShopData().GetLineFromKey(e.m_pram);
        SingleData item = PlayerModel.GetInstence().GetItemData().GetLineFromKey(row.GetString("item"));
        if (item != null && PlayerModel.GetInstence().GetDragonLV(item.GetInt("func")) > 0)
        {
            AlterManager.GetInstence().Alter(ownedText);
            return;
        }
        AlterManager.GetInstence().Alter(confirmText, null, 0, () => Pay(e.m_pram), () => { });
    }

    //向支付平台付款，成功后发放道具
    public void Pay(string shopId)
    {
        SingleData row = PlayerModel.GetInstence().GetShopData().GetLineFromKey(shopId);
        // Items are granted only inside the callback when paid is true. A failed payment shows the
        // failure message and changes no record.
        Billing.Pay(shopId, paid =>
        {
            if (paid)
            {
                PlayerModel.GetInstence().AddItem(row.GetString("item"), row.GetInt("num"));
                AlterManager.GetInstence().PopGoodsNobg(row.GetString("item"), 0, 2);
            }
            else
            {
                AlterManager.GetInstence().Alter("支付失败");
            }
        });
    }

    public void CloseShopingWindow()
    {
        UIManager.CloseUIWindow<ShoppingWindow>();
    }
}
