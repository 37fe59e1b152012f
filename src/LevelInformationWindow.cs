/// <summary>
/// The level information window.
/// </summary>
public class LevelInformationWindow : UIWindowBase
{
}
