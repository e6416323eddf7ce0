using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The AI tables (ai, ai_behavior, ai_state_change, ai_summon) as the monsters of level 1 use them in Fighting_01.
// AI 2 (monster 301 of wave 1): behaviours 3 (first use only: skill 401), 4 (HP 0-50 %: 302, 402), 2 (near: 301, 302),
// 1 (301); state change 1 (HP 0-50 %: attack speed x1.5); summon 1 (every 10 s one monster 201 beside it).
// AI 1 (monster 101): behaviour 2 (near: 301, 302; cool-down 1.5 s) after a wait of 1 s. The player stays invincible.
public class AITableTests
{
    static void StartBattle()
    {
        BattleTests.StartBattle();
        GameObject.Find("MainPlayer").GetComponent<CMainPlayer>().SetInvincible(1000f);
    }

    static GameObject Monster(int id)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("corpse"))
            if (go.GetComponent<CCharacterAttr>().MonsterID == id)
                return go;
        return null;
    }

    // Adds the attacks the monster has newly queued on its Animation (NPCAnimation.OnAttack), and when.
    static void Track(GameObject monster, List<AnimationState> attacks, List<float> times = null)
    {
        if (monster == null)
            return;
        foreach (AnimationState state in monster.GetComponent<Animation>())
            if (state.name.StartsWith("mon_atk") || state.name.StartsWith("mon_skill"))
                if (state.name.EndsWith(" - Queued Clone") && !attacks.Exists(a => ReferenceEquals(a, state)))
                {
                    attacks.Add(state);
                    if (times != null)
                        times.Add(Time.time);
                }
    }

    // The attacks the monster starts in the next n frames.
    static List<AnimationState> Attacks(GameObject monster, int frames)
    {
        List<AnimationState> attacks = new List<AnimationState>();
        Track(monster, attacks);
        int playing = attacks.Count;
        for (int i = 0; i < frames; i++, Game.Frames(1))
            Track(monster, attacks);
        return attacks.GetRange(playing, attacks.Count - playing);
    }

    [Fact]
    public void ABehaviourHoldsOnlyInsideItsHpAndDistanceRangeAndByItsFirstUseRule()
    {
        AIBehaviorTable table = new AIBehaviorTable();
        Assert.True(table.ParseText("1,0,50,0.5,2,0,1,0,1,301\n2,0,100,0,99,1,0,0,1,401\n3,0,100,0,99,2,0,0,1,301\n"));
        Assert.True(table.m_mapEntry[1].CheckCondition(50, 0.5f, false));
        Assert.False(table.m_mapEntry[1].CheckCondition(51, 1f, false));
        Assert.False(table.m_mapEntry[1].CheckCondition(40, 0.4f, false));
        Assert.False(table.m_mapEntry[1].CheckCondition(40, 2.1f, false));
        Assert.True(table.m_mapEntry[2].CheckCondition(100, 1f, true));    // first use only
        Assert.False(table.m_mapEntry[2].CheckCondition(100, 1f, false));
        Assert.False(table.m_mapEntry[3].CheckCondition(100, 1f, true));   // never first
        Assert.True(table.m_mapEntry[3].CheckCondition(100, 1f, false));
    }

    [Fact]
    public void AMonsterOfLevelOnePicksItsActionsFromTheTablesAndWaitsItsCoolDown()
    {
        StartBattle();
        GameObject first = null, third = null;
        List<AnimationState> firstAttacks = new List<AnimationState>(), thirdAttacks = new List<AnimationState>();
        List<float> starts = new List<float>();
        for (int i = 0; i < 600; i++, Game.Frames(1))
        {
            first = first ?? Monster(101);
            third = third ?? Monster(301);
            Track(first, firstAttacks, starts);
            Track(third, thirdAttacks);
        }
        Assert.True(starts.Count >= 4);
        for (int i = 1; i < starts.Count; i++)              // 301 then 302 (1 s clips); then wait 1 s + cool-down 1.5 s
            Assert.InRange(starts[i] - starts[i - 1], i % 2 == 1 ? 0.95f : 3.45f, i % 2 == 1 ? 1.05f : 4f);
        Assert.True(thirdAttacks.Count >= 3);
        Assert.StartsWith("mon_skill01", thirdAttacks[0].name);                          // behaviour 3 opens, once
        Assert.DoesNotContain(thirdAttacks.GetRange(1, thirdAttacks.Count - 1), a => a.name.StartsWith("mon_skill01"));
        Assert.DoesNotContain(thirdAttacks, a => a.name.StartsWith("mon_skill02"));      // behaviour 4 needs HP at most 50 %
    }

    [Fact]
    public void AStateChangeAndItsBehaviourApplyWhileTheHpConditionHolds()
    {
        StartBattle();
        Game.Frames(120);
        GameObject monster = Monster(301);
        List<AnimationState> before = Attacks(monster, 200);
        Assert.True(before.Count >= 1);
        Assert.Equal(1f, before[before.Count - 1].speed);
        CCharacterAttr attr = monster.GetComponent<CCharacterAttr>();
        attr.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_HP] = attr.MaxHP * 40 / 100;

        List<AnimationState> low = Attacks(monster, 300);
        Assert.True(low.Count >= 2);
        Assert.All(low, a => Assert.Equal(1.5f, a.speed));   // state change 1: attack speed 15000 / 10000
        Assert.Contains(low, a => a.name.StartsWith("mon_skill02"));  // behaviour 4 is picked below 50 %

        attr.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_HP] = attr.MaxHP;
        List<AnimationState> high = Attacks(monster, 300);
        Assert.True(high.Count >= 2);
        Assert.Equal(1f, high[high.Count - 1].speed);
    }

    [Fact]
    public void ASummonFiresAtItsTime()
    {
        StartBattle();
        float born = -1f, summoned = -1f;
        for (int i = 0; i < 500 && summoned < 0f; i++)
        {
            Game.Frames(1);
            if (born < 0f && Monster(301) != null)
                born = Time.time;
            if (Monster(201) != null)
                summoned = Time.time;
        }
        Assert.True(born > 0f);
        Assert.InRange(summoned - born, 10f, 10.2f);        // summon 1: every 10 s, one monster 201
        Assert.True((Monster(301).transform.position - Monster(201).transform.position).magnitude < 0.3f);  // inside: beside it
    }
}
