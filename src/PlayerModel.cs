/// <summary>
/// The player's data and the tables the game reads through it.
/// </summary>
public class PlayerModel
{
    static PlayerModel instance;

    public static PlayerModel GetInstence()
    {
        return instance = instance ?? new PlayerModel();
    }

    public DataTable GetLegenData()
    {
        return DataManager.GetData("LegendData");
    }
}
