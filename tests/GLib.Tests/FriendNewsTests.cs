using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// Friends (FriendPage), the news (CBulltinSystem) and the server's bonus events (ServerActionChecker) as the battle pays them.
public class FriendNewsTests
{
    [Fact]
    public void HiringAFriendWritesTheKeysTheBattleReads()
    {
        Game.Start(null);           // signed out: friend ids come from the server
        Game.Server.Players.Clear();
        Game.Server.Players["f1"] = new GameServer.Player { Id = "f1", Name = "Arthur", Level = 12,
            Equip = new[] { 30002, 30001, 30003, 30004, 30005, 20001, 20002, 40001 } };
        Application.LoadLevel("FriendPage");
        Game.Frames(10);
        Program.Click("240 420");   // the first row: selected, then hired
        Program.Click("240 420");
        Assert.Equal("f1", MPlayerPrefab.GetString("Friend_ID"));
        Assert.Equal(1, MPlayerPrefab.GetInt("Friend_Count"));
        Assert.True(K1DBRequest.IsHiredCountDirty);

        Application.LoadLevel("Fighting_01");
        Game.Frames(2);
        CNPCPlayer friend = GameObject.Find("NPCPlayer").GetComponent<CNPCPlayer>();
        Assert.Equal("Arthur", friend.m_sName);
        Assert.Equal(12, friend.LV);
        Assert.Equal(20002, friend.m_iEquipID[6]);     // eEquipType.EQUIP_WEAPON_B
    }

    [Fact]
    public void NewsShowTheLocalBulletinThenEachOfTheServersOneAtATime()
    {
        Game.Start(null);
        Game.Server.Bulletins.Add(new[] { "", "", "{\"data\":[{\"PicLocal\":\"Common/k14_p5\"},{\"PicLocal\":\"Common/k14_p6\"}]}" });
        try
        {
            Application.LoadLevel("MainPage");
            Game.Frames(30);
            Program.Click("705 350");               // the ring turns to 2.4_OtherPage
            Game.Frames(40);
            Program.Click("512 461");               // OtherMenu
            Game.Frames(40);
            Program.Click("260 380");               // its news column
            Game.Frames(60);
            string[] pictures = { "H000", "k14_p5", "k14_p6" };
            List<string> shown = new List<string>();
            for (int i = 0; i <= pictures.Length; i++)
            {
                string[] drawn = pictures.Where(p => GUI.Host_FindDrawn(p) != null).ToArray();
                Assert.Equal(i < pictures.Length ? 1 : 0, drawn.Length);   // one at a time, then none
                if (drawn.Length == 0)
                    break;
                shown.Add(drawn[0]);
                Game.Click(drawn[0]);               // a tap on the picture closes it
                Game.Frames(100);
            }
            Assert.Equal("H000", shown[0]);
            Assert.Equal(pictures, shown.OrderBy(p => p));
        }
        finally
        {
            Game.Server.Bulletins.Clear();
            CommonData.DownloadBulletin = true;     // as a new start has it
        }
    }

    [Fact]
    public void BonusEventMultipliesTheRewardOnlyInsideItsWindow()
    {
        Game.Start("Fighting_01");
        Game.Frames(2);
        GameObject main = GameObject.Find("MainController");
        FightingRecord record = GameObject.Find("FightingRecord").GetComponent<FightingRecord>();
        try
        {
            int ended = Kill(main, record, "2000-01-02");
            Assert.False(ServerActionChecker.Instance.Use_Camelot_Silver_Bonus);
            Assert.Equal(CommonData.m_pMonsterTable.m_mapEntry[101].m_iSilver, ended);
            Assert.Equal(2 * ended, Kill(main, record, "2999-12-31"));
        }
        finally
        {
            Game.Server.ServerActions.Clear();
        }
    }

    // Kills monster 101 while the server runs a campaign event (silver and exp x2) that ends on endDate.
    static int Kill(GameObject main, FightingRecord record, string endDate)
    {
        Game.Server.ServerActions.Clear();
        Game.Server.ServerActions.Add(new object[] { 1, "2000-01-01", endDate, "00:00:00", "00:00:00", 2.0, 2.0, 1, 1, 1, 1, 1, 1, 1,
            "", "", 1, 1, 1, 1, 1, 1 });
        ServerActionChecker.Instance.QueryServerAction();
        Game.Frames(3);
        int before = record.iSilver;
        main.SendMessage("MonsterDead", 101);    // as a monster's HealthController reports its death
        return record.iSilver - before;
    }
}
