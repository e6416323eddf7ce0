using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The battle of level 1 in Fighting_01 as the host plays it, the damage rules it rests on, its shop and the score page after it.
public class BattleTests
{
    static CMainPlayer Player { get { return GameObject.Find("MainPlayer").GetComponent<CMainPlayer>(); } }

    // Fighting_01 on a new save (level 1, onslaught 1, wave 1); a key closes the wave's tutorial prompt.
    internal static void StartBattle()
    {
        Game.Start(null);
        MPlayerPrefab.DeleteAll();
        Application.LoadLevel("Fighting_01");
        Program.Play(new StringReader("wait 90\nkey F5\nwait 30\n"));
    }

    [Fact]
    public void ThePlayersAttacksKillWaveOneAndTheClearIsSaved()
    {
        StartBattle();
        for (int i = 0; i < 400 && MPlayerPrefab.GetInt("Level_1_Wave") < 2; i++)
            Program.Play(new StringReader("key Return\nwait 5\n"));  // the PC mode attack key

        Assert.Equal(2, MPlayerPrefab.GetInt("Level_1_Wave"));
        Assert.Equal(2, MPlayerPrefab.GetInt("Continue_Wave"));
        FightingRecord record = GameObject.Find("FightingRecord").GetComponent<FightingRecord>();
        Assert.Equal(2, record.mapKillMonster[1]);     // wave 1: two of monster 1, one of 3 (and what it summons), all level 1
        Assert.Equal(1, record.mapKillMonster[3]);
        int exp = 0;
        foreach (var kill in record.mapKillMonster)
            exp += kill.Value * CommonData.m_pMonsterTable.m_mapEntry[kill.Key * 100 + 1].m_iExp;
        Assert.Equal(exp, record.iExp);                 // each kill paid its monster's exp
        Assert.Equal(record.iSilver, Player.Silver);    // and its silver
    }

    // A forced rebuild in the same mode (as a suit change makes it) keeps the avatar where it stood.
    [Fact]
    public void ARebuiltAvatarKeepsItsPlaceOnFootAndMounted()
    {
        CMainPlayer pc = AttributeSlotTests.FightingPlayer();
        pc.PCModel.transform.position = new Vector3(5f, 0f, 3f);
        pc.SwitchSingleMode(true);
        Assert.Equal(new Vector3(5f, 0f, 3f), pc.PCModel.transform.position);

        pc.SwitchKnightMode();                      // the horse takes the rider's place
        pc.SwitchKnightMode(true);
        Assert.Equal(new Vector3(5f, 0f, 3f), pc.KnightModel.transform.position);
    }

    [Fact]
    public void DamageIsAttackAgainstDefenceAndKnockbackIsPenetrationAgainstArmour()
    {
        Game.Start("empty");
        Assert.True(CommonData.ReadyToUse);
        CCharacterAttr attacker = new GameObject("a").AddComponent<CCharacterAttr>();
        CCharacterAttr target = new GameObject("t").AddComponent<CCharacterAttr>();
        attacker.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_ATK] = 100;
        target.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_DEF] = 2500;              // 25 %
        Assert.Equal(75, FightingFomula.ComputerDamage("pc_atk01", attacker, target));  // pose rate 0
        Assert.Equal(90, FightingFomula.ComputerDamage("pc_skill01", attacker, target)); // pose rate +20 %
        attacker.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_ATK_RATE] = 2500;
        Assert.Equal(108, FightingFomula.ComputerDamage("pc_skill01", attacker, target));
        Assert.Equal(145, FightingFomula.ComputerDamage("pc_skill01", attacker, null));

        attacker.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_PENETRATE] = 50;
        target.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_ARMOR] = 60;
        Assert.False(FightingFomula.ComputerHurtPose("pc_atk01", target, attacker, false).m_bHurt);
        CHurtInfo hurt = FightingFomula.ComputerHurtPose("pc_skill01", target, attacker, false);  // 50 x 1.2 reaches 60
        Assert.True(hurt.m_bHurt);
        Assert.Equal(0.3f, hurt.m_fDistance);
        Assert.Equal(0.3f, FightingFomula.ComputerHurtPose("no_pose", target, attacker, true).m_fDistance);
    }

    [Fact]
    public void TheHealthItemButtonUsesThePotionFromTheBag()
    {
        StartBattle();
        Player.SetHP(300);
        int potions = Player.GetItemCount(10001);
        Assert.True(Game.Click("sBtnBGTexture"));   // the HUD's potion button
        Assert.Equal(potions - 1, Player.GetItemCount(10001));
        Assert.Equal(600, Player.HP);               // Small Potion restores 300
    }

    [Fact]
    public void OnAPhoneTapsOnTheHudButtonsAttackAndUseThePotion()
    {
        EngineHost.Platform = RuntimePlatform.Android;
        CommonData.pcMode = false;
        try
        {
            StartBattle();
            Animation pc = Player.PCModel.GetComponent<Animation>();
            Program.Click("904 646");           // the attack button: the first swing (pose 301) starts
            Assert.Contains(pc.Cast<AnimationState>(), s => s.enabled && s.name.StartsWith("pc_atk01"));
            Player.SetHP(300);
            Program.Click("966 285");           // the potion button
            Assert.Equal(600, Player.HP);
        }
        finally
        {
            EngineHost.Platform = RuntimePlatform.WindowsPlayer;
            CommonData.pcMode = true;
        }
    }

    [Fact]
    public void TheBattleShopTakesThePriceAndAddsTheItemOrChangesNothingWhenShort()
    {
        StartBattle();
        Player.AddGameMoney(400 - Player.Silver);
        Program.Play(new StringReader("key Escape\nwait 5\n"));  // Escape opens the shop
        int potions = Player.GetItemCount(10001);
        Program.Click("370 205");           // Buy on the first row: Small Potion (store 6001) for 300 silver
        Assert.Equal(100, Player.Silver);
        Assert.Equal(potions + 1, Player.GetItemCount(10001));
        Program.Click("370 205");           // 100 silver is short
        Assert.Equal(100, Player.Silver);
        Assert.Equal(potions + 1, Player.GetItemCount(10001));
    }

    // The label drawn on the same line as the given one.
    static string Beside(string label)
    {
        float y = GUI.Host_FindDrawn(label).Value.y;
        return GUI.Host_Drawn.Last(d => d.Kind == "Label" && d.Text != label && d.Rect.y + d.Rect.height / 2 == y).Text;
    }

    [Fact]
    public void TheScorePageShowsTheFightsRecordAndKillsAndReturnsToTheShop()
    {
        Game.Start("Fighting_01");
        Game.Frames(2);
        GameObject main = GameObject.Find("MainController");
        main.SendMessage("MonsterDead", 101);   // two soldiers and a general, as their HealthControllers report
        main.SendMessage("MonsterDead", 101);
        main.SendMessage("MonsterDead", 301);
        FightingRecord record = GameObject.Find("FightingRecord").GetComponent<FightingRecord>();
        string silver = record.iSilver.ToString(), exp = record.iExp.ToString();

        CommonData.LoadScene("Score");
        Game.Frames(2);
        Assert.Equal(silver, Beside("Silver bonus"));
        Assert.Equal(exp, Beside("EXP bonus"));
        Assert.Equal("3", Beside("Kills"));
        Assert.Equal("Kills:2", Beside("Soldier"));
        Assert.Equal("Kills:1", Beside("General"));
        Game.Frames(100);
        Program.Click("512 600");           // the page's prompt
        Game.Frames(40);
        Assert.True(Game.Click("Return"));
        Assert.Equal("ShopPage", Application.loadedLevelName);
    }
}
