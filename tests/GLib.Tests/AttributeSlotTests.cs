using UnityEngine;
using Xunit;

// One attribute slot under several names: what CMainPlayer writes, CPlayer and the avatar's
// CCharacterAttr/HealthController read (and the other way round).
public class AttributeSlotTests
{
    // A saved player entering a fight on foot, as a fighting scene builds it.
    internal static CMainPlayer FightingPlayer()
    {
        Game.Start("empty");
        Assert.True(CommonData.ReadyToUse);
        CMainPlayer pc = new GameObject("MainPlayer").AddComponent<CMainPlayer>();
        pc.LoadData();
        pc.SetEnterFightState();
        pc.SwitchSingleMode(true);
        return pc;
    }

    [Fact]
    public void HpAngerAndLevelAreOneSlotForPlayerAvatarAndHealth()
    {
        CMainPlayer pc = FightingPlayer();
        Game.Frames(1);
        CCharacterAttr avatar = pc.PCModel.GetComponent<CCharacterAttr>();

        CommandLine.Execute("level 7");             // CMainPlayer's cheat writes CHAR_ATTR.eLv
        Assert.Equal(7, pc.LV);                     // CPlayer reads eLev
        Assert.Equal(7, avatar.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_LEVEL]);

        CommandLine.Execute("invincible");          // refills eHP and eAngreGauge every frame
        Game.Frames(1);
        CommandLine.Execute("invincible");
        Assert.Equal(pc.AngerGaugeMax, pc.AngerGauge);  // read through eAngleGauge
        Assert.Equal(pc.AngerGaugeMax, avatar.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_ANGRY_GAUGE]);
        Assert.Equal(pc.MaxHP, avatar.HP);

        pc.AddHP(-pc.MaxHP / 2);                    // CMainPlayer's AddHP writes eHP
        Assert.Equal(pc.HP, avatar.HP);
        pc.PCModel.SendMessage("OnApplyDamage", 10); // HealthController takes it from the same slot
        Assert.Equal(pc.MaxHP - pc.MaxHP / 2 - 10, pc.HP);
    }
}
