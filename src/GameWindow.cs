/// <summary>
/// The board's window; its view holds the layers lay_back, lay_square and lay_front.
/// </summary>
public class GameWindow : UIWindowBase
{
}
