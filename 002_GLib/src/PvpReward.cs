/// <summary>
/// Reads a reward row. The name is picked from a JSON map by the current language, falling back to
/// ENG. Gems are scaled by the shared rate, and money holds gem, honor and silver in that order.
/// </summary>
public class PvpReward {
    public int[] money = new int[3];
    public PvpReward(DBResultSet rs) {
        var v = new CJsonValue(rs.GetFieldString(0));
        name = v.Get<string>(MutiLanguage.GetCurLanguage(), v.Get<string>("ENG"));
        money[0] = gem = rs.GetFieldInt(1) * CommonData.gemsRewardRate;
        money[1] = honor = rs.GetFieldInt(2);
        money[2] = silver = rs.GetFieldInt(3);
    }

    public string name { get; private set; }
    public int gem { get; private set; }
    public int honor { get; private set; }
    public int silver { get; private set; }
}
