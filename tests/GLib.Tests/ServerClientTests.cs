using System;
using UnityEngine;
using Xunit;

// The game-server client (K1DBRequest through DBCommon, replies read by DBResultSet) against the stand-in.
public class ServerClientTests
{
    // Sends a request as the game does and runs frames until DBCommon hands the reply to the callback.
    static DBResultSet Reply(Action<Action<DBResultSet>> send)
    {
        DBResultSet got = null;
        send(rs => got = rs);
        for (int i = 0; i < 20 && got == null; i++)
            Game.Frames(1);
        Assert.NotNull(got);
        return got;
    }

    [Fact]
    public void PvpPlayerUpdatedIsReadBackInThePvpList()
    {
        Game.Start(null);
        Assert.True(CommonData.ReadyToUse);
        CMainPlayer pc = new GameObject("MainPlayer").AddComponent<CMainPlayer>();
        pc.LoadData();
        MPlayerPrefab.SetString("PvP_Name", "Lancelot");
        MPlayerPrefab.SetInt("Level_1_Onslaught", 2);
        MPlayerPrefab.SetInt("Level_1_Wave", 15);
        MPlayerPrefab.SetInt("Record_PvP_Kill", 7);
        K1DBRequest.IsPvpDataDirty = true;
        K1DBRequest.UpdatePvpPlayer(pc);
        Game.Frames(2);
        Assert.False(K1DBRequest.IsPvpDataDirty);

        DBResultSet rs = Reply(K1DBRequest.GetPvpList);
        Assert.True(rs.HasMoreResult()); // the all-time list follows the daily one
        CPvpEntry found = null;
        while (rs.FetchRow())
        {
            CPvpEntry entry = new CPvpEntry(rs);
            if (entry.m_sName == "Lancelot")
                found = entry;
        }
        Assert.NotNull(found);
        Assert.Equal(2, found.onslaught);
        Assert.Equal(15, found.wave);
        Assert.Equal(7, found.killCount);
        Assert.Equal(pc.m_iEquipID, found.m_iEquipID);
    }

    [Fact]
    public void ErrorReplyReachesTheCallerAsRefused()
    {
        Game.Start(null);
        Game.Server.PvpPlayers.Clear(); // the server answers an unknown pvp player with an error
        bool? granted = null;
        K1DBRequest.ReceivePvpReward(ok => granted = ok);
        Game.Frames(2);
        Assert.False(granted);
    }
}
