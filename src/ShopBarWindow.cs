/// <summary>
/// The shop bar beside the board: each button opens the shop at its tab.
/// </summary>
public class ShopBarWindow : UIWindowBase
{
    public override void OnOpen()
    {
        AddOnClickListener("btn_gem", OpenShop, "0");
        AddOnClickListener("btn_props", OpenShop, "1");
        AddOnClickListener("btn_langua", OpenShop, "2");
    }

    void OpenShop(InputUIOnClickEvent e)
    {
        ShoppingWindow.btn_idx = (ShoppingWindow.Shopping)int.Parse(e.m_pram);
        UIManager.OpenUIWindow<ShoppingWindow>();
    }
}
