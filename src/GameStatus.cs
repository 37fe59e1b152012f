/// <summary>
/// The playing status: entering it builds level curr_lv and opens the shop bar. This is the program's start.
/// </summary>
public class GameStatus : IApplicationStatus
{
    public static int curr_lv = 1;

    public override void OnEnterStatus()
    {
        BoxManager.GetInstance().CreateLevel(curr_lv);
        UIManager.OpenUIWindow<ShopBarWindow>();
    }
}
