using UnityEngine;
using Xunit;

// Daily quests advanced by a battle's kills, and an achievement's reward claimed on the achievement page.
public class QuestAchievementTests
{
    static CMainPlayer Player { get { return GameObject.Find("MainPlayer").GetComponent<CMainPlayer>(); } }

    // A battle with the given daily quest assigned at level 1; MonsterDead with this monster is what a monster's
    // HealthController calls at 0 HP.
    static readonly int monster = 101;
    static GameObject Battle(int quest)
    {
        Game.Start("Fighting_01");
        Game.Frames(2);
        MPlayerPrefab.SetInt("QuestID_1", quest);
        MPlayerPrefab.SetInt("Quest_PlayerLV", 1);
        return GameObject.FindWithTag("main_control");
    }

    [Fact]
    public void KillCountReachingTheQuestsLimitCompletesItAndPaysOnce()
    {
        GameObject mc = Battle(1001);  // slay 10 foes; at level 1 it pays 100 silver

        int[] gain = new int[11];
        for (int i = 0; i < 11; i++)
        {
            int silver = Player.Silver;
            mc.SendMessage("MonsterDead", monster);
            gain[i] = Player.Silver - silver;
            Assert.Equal(i >= 9, MPlayerPrefab.GetInt("Quest_1001") >= 100);
        }
        Assert.Equal(gain[0], gain[8]);
        Assert.Equal(gain[0] + 100, gain[9]);
        Assert.Equal(gain[0], gain[10]);
        Assert.Equal(1, Player.m_AchievementCheck.CompletedQuestSize);

        AchievementCheck.ReassignQuest(1);                  // the next day's quests start from zero progress
        Assert.Equal(0, MPlayerPrefab.GetInt("Quest_1001"));
    }

    [Fact]
    public void SilverFromKillsReachingTheGoldQuestsAmountCompletesItAndPaysOnce()
    {
        GameObject mc = Battle(1005);  // collect 500 silver; at level 1 it pays 100 silver

        int silver = Player.Silver, kills = 1;
        mc.SendMessage("MonsterDead", monster);
        int gain = Player.Silver - silver;
        Assert.Equal(gain * 100 / 500, MPlayerPrefab.GetInt("Quest_1005"));   // the first kill's silver counts
        for (; MPlayerPrefab.GetInt("Quest_1005") < 100; kills++)
            mc.SendMessage("MonsterDead", monster);
        Assert.Equal((500 + gain - 1) / gain, kills);                           // done on the kill that reaches 500
        mc.SendMessage("MonsterDead", monster);
        Assert.Equal(silver + (kills + 1) * gain + 100, Player.Silver);
        Assert.Equal(1, Player.m_AchievementCheck.CompletedQuestSize);
    }

    [Fact]
    public void AnAchievementCompletedByItsEventsIsClaimableOnce()
    {
        Game.Start(null);
        MPlayerPrefab.DeleteAll();
        CMainPlayer pc = new GameObject("MainPlayer").AddComponent<CMainPlayer>();
        pc.LoadData();
        while (pc.LV < 10)
            pc.AddExp(1000);  // level-ups count for "Veteran" (25011: reach level 10, reward 10 gems a unit)
        pc.AddFriendPoint(1000);  // honor counts for "Popular" (25026: 1000 honor, reward 1000 honor)
        Assert.Equal(100, MPlayerPrefab.GetInt("Achievement25011"));
        Assert.Equal(100, MPlayerPrefab.GetInt("Achievement25026"));

        Application.LoadLevel("AchievementViewPage");
        Game.Frames(3);
        int diamonds = Player.Money, honor = Player.FriendPoint;
        Program.Click("260 150");  // the "Completed" tab: Veteran first, its claim button in the panel
        Program.Click("910 565");
        Assert.Equal(diamonds + 10 * CommonData.gemsRewardRate, Player.Money);
        Assert.Equal(1, MPlayerPrefab.GetInt("AchievementReceived25011"));
        Game.Frames(80);
        Program.Click("512 600");  // closes the reward prompt
        Game.Frames(30);
        Program.Click("910 565");  // no claim button any more
        Assert.Equal(diamonds + 10 * CommonData.gemsRewardRate, Player.Money);

        Program.Click("250 580");  // the second row, Popular
        Program.Click("910 565");
        Assert.Equal(honor + 1000, Player.FriendPoint);
        Assert.Equal(diamonds + 10 * CommonData.gemsRewardRate, Player.Money);
    }
}
