/*
 * Defines the slot numbers of a character's attribute array and reads typed values from it.
 * emCharacterAttr names each slot, and the smaller enums and constants give other names to some of
 * the same numbers. CCharacterAttr stores every value as an int in m_Attr. Its rate and scale
 * getters turn those ints into floats, where 10000 stands for 1.0.
 */
using UnityEngine;

public enum emCharacterAttr
{
	CHARACTER_ATTR_LEVEL = 0,		//等级
	CHARACTER_ATTR_SKINTYPE,	
	CHARACTER_ATTR_TYPE,	
	CHARACTER_ATTR_EXP,		
	CHARACTER_ATTR_HP,			//血量
	CHARACTER_ATTR_MAX_HP,		//满血量
	CHARACTER_ATTR_ANGRY_GAUGE,	//怒气
	CHARACTER_ATTR_KNIGHT_GAUGE,	//骑士能量
	CHARACTER_ATTR_SILVER,    //银币
	CHARACTER_ATTR_GOLD,    //金币
	CHARACTER_ATTR_MONEY,		//充值
	CHARACTER_ATTR_FRIEND_GE,	 //朋友
	CHARACTER_ATTR_ATK_LV,		//技能等级
	CHARACTER_ATTR_PENETRATE_LV,		//技能等级
	CHARACTER_ATTR_ARMOR_LV,		//技能等级
	CHARACTER_ATTR_MAX_HP_LV,		//技能等级

	/// <summary>
	/// Shares 16 with CHARACTER_ATTR_ATK, so the values after it keep counting from 16.
	/// </summary>
	CHARACTER_ATTR_HURT_BEGIN = 16,	
	CHARACTER_ATTR_ATK = CHARACTER_ATTR_HURT_BEGIN,   //攻击
	CHARACTER_ATTR_ATK_RATE,	//攻击速率
	CHARACTER_ATTR_ATTACK_SPEED,			//攻击速度
	CHARACTER_ATTR_ATTACK_RANGE,			//攻击范围
	CHARACTER_ATTR_MOVE_SPEED,	//速度
	CHARACTER_ATTR_DEF,	
	CHARACTER_ATTR_PENETRATE,			//穿刺 固定数值
	CHARACTER_ATTR_PENETRATE_RATE,			//穿刺 百分比
	CHARACTER_ATTR_ARMOR,				//护甲
	CHARACTER_ATTR_ARMOR_RATE,			//护甲百分比
	CHARACTER_ATTR_MAXHP_RATE,
	CHARACTER_ATTR_ANGRY_CGARGE,		//怒气充能
	CHARACTER_ATTR_KINGT_CGARGE,		//骑士充能
	
	/// <summary>
	/// Set to 28, the same number as CHARACTER_ATTR_KINGT_CGARGE. As a result the monster ID slot
	/// is 29 and CHARACTER_ATTR_MAX is 33.
	/// </summary>
	CHARACTER_MONSTER_BASE = 28,
	CHARACTER_MONSTER_BASE_ID,				//怪物 ID
	CHARACTER_MONSTER_BASE_SIZE,			//体型
	CHARACTER_MONSTER_BASE_MOVE_SPEED,		//移速
	CHARACTER_MONSTER_BASE_ATK_RANGE,		//攻击范围

	CHARACTER_ATTR_MAX,
}

/// <summary>
/// Values of the CHARACTER_ATTR_TYPE slot; CHAR_TYPE (Common.cs) names the first four.
/// </summary>
public enum emCharacterType
{
	CHARACTER_TYPE_PC = 0,
	CHARACTER_TYPE_FRIEND,
	CHARACTER_TYPE_MONSTER,
	CHARACTER_TYPE_OBJECT,
	CHARACTER_TYPE_BOSS,		// offline pvp enemy
	CHARACTER_TYPE_REMOTE_PC,
}

// Other names of emCharacterAttr slots.
public enum eAttr
{
	ATTR_LV = 0,
	ATTR_TYPE = 2,
	ATTR_EXP = 3,
	ATTR_HP = 4,
	ATTR_HP_MAX = 5,
	ATTR_SILVER = 8,
	ATTR_GOLD = 9,
	ATTR_ATK = 16,
	ATTR_SPEED = 20,
	ATTR_DEF = 21,
	ATTR_PENETRATE = 22,
	ATTR_ARMOR = 24,
	ATTR_MODEL_ID = 29,
	ATTR_SIZE_SCALE = 30,
	ATTR_MOVE_SCALE = 31,
	ATTR_ATTACK_RANGE_SCALE = 32,
}

public enum PARAM_INDEX
{
	/// <summary>
	/// Slot 4 is the one emCharacterAttr names CHARACTER_ATTR_HP.
	/// </summary>
	PARAM_HP = 4,
}

public enum BASIC_ATTR
{
	LEVEL = 0,
	SILVER = 8,
	/// <summary>
	/// DIAMOND and HONOR use slots 10 and 11, which emCharacterAttr names CHARACTER_ATTR_MONEY and
	/// CHARACTER_ATTR_FRIEND_GE.
	/// </summary>
	DIAMOND = 10,
	HONOR = 11,
}

public enum CRoleAttr
{
	/// <summary>
	/// Slots 30 and 31 are the ones emCharacterAttr names CHARACTER_MONSTER_BASE_SIZE and
	/// CHARACTER_MONSTER_BASE_MOVE_SPEED.
	/// </summary>
	WALK_SPEED = 30,
	RUN_SPEED = 31,
}

// Indexes m_Attr without a cast, so these are ints.
public static class eAttrType
{
	public const int ATTR_LV = 0;
	public const int ATTR_JOB = 2;			// emCharacterType
	public const int ATTR_HP_MAX = 30;		// size, move and attack range scales (1/10000)
	public const int ATTR_RAGE_MAX = 31;
	public const int ATTR_LOB_MAX = 32;
}

public class CCharacterAttr : MonoBehaviour
{
	/// <summary>
	/// Uses the same slot numbers as BASIC_ATTR.
	/// </summary>
	public enum ATTR
	{
		ATTR_LEVEL = 0,
		ATTR_RES = 8,		// silver
		ATTR_DIA = 10,
		ATTR_MEDAL = 11,	// honor
	}

	/// <summary>
	/// Holds 33 slots, indexed by emCharacterAttr values cast to int.
	/// </summary>
	public int[] m_Attr = new int[(int)emCharacterAttr.CHARACTER_ATTR_MAX];

	public bool IsPC
	{
		get{ return (emCharacterType)m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_TYPE] == emCharacterType.CHARACTER_TYPE_PC; }
	}
	
	public bool IsFriend
	{
		get{ return (emCharacterType)m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_TYPE] == emCharacterType.CHARACTER_TYPE_FRIEND; }
	}
	
	public bool IsMonster
	{
		get{ return (emCharacterType)m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_TYPE] == emCharacterType.CHARACTER_TYPE_MONSTER; }
	}
	
	public bool IsSceneObj 
	{
		get{ return (emCharacterType)m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_TYPE] == emCharacterType.CHARACTER_TYPE_OBJECT; }
	}

	public bool IsPvpEnemy
	{ 
		// Both CHARACTER_TYPE_BOSS and CHARACTER_TYPE_REMOTE_PC count, so a remote PC is also a
		// PvP enemy.
		get { return (emCharacterType)m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_TYPE] == emCharacterType.CHARACTER_TYPE_BOSS || (emCharacterType)m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_TYPE] == emCharacterType.CHARACTER_TYPE_REMOTE_PC; }
	}
	public bool IsRemotePC
	{
		get { return (emCharacterType)m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_TYPE] == emCharacterType.CHARACTER_TYPE_REMOTE_PC; }
	}
	
	public int HP
	{ 
		get{ return m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_HP]; }
	}
	
	public int MaxHP
	{ 
		get{ return m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_MAX_HP]; }
	}
	
	public int Atk
	{ 
		get{ return m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_ATK]; }
	}
	
	public float AtkRate
	{ 
		// Stored in ten-thousandths, so 2500 reads as 0.25.
		get{ return m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_ATK_RATE] * 0.0001f; }
	}

	public float Def
	{
		get{ return m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_DEF] * 0.0001f;  }
	}
	
	public int Penetrate
	{
		get{ return m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_PENETRATE]; }
	}
	
	public float PenetrateRate
	{
		get{ return m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_PENETRATE_RATE] * 0.0001f; }
	}
	
	public int Armor
	{
		get{ return m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_ARMOR]; }
	}

	public float MoveSpeed
	{ 
		// Adds 1 to the scaled value, so a stored 0 gives 1.0 and 2500 gives 1.25. AttackSpeed
		// works the same way.
		get{ return m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_MOVE_SPEED] * 0.0001f + 1; }
	}
	
	public float AttackSpeed
	{ 
		get{ return m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_ATTACK_SPEED] * 0.0001f + 1; }
	}

    public int MonsterID
    {
        get { return m_Attr[(int)emCharacterAttr.CHARACTER_MONSTER_BASE_ID]; }
    }

    public float MonsterSizeScale
    {
        // No 1 is added here, unlike in MoveSpeed, so a stored 0 gives a scale of 0 and 10000
        // gives 1.0.
        get { return m_Attr[(int)emCharacterAttr.CHARACTER_MONSTER_BASE_SIZE] * 0.0001f; }
    }

    public float MonsterMoveScale
    {
        get { return m_Attr[(int)emCharacterAttr.CHARACTER_MONSTER_BASE_MOVE_SPEED] * 0.0001f; }
    }
    public float MonsterAttackRangeScale
    {
        get { return m_Attr[(int)emCharacterAttr.CHARACTER_MONSTER_BASE_ATK_RANGE] * 0.0001f; }
    }

	/// <summary>
	/// Display names in slot order, 33 in all, so m_AttrString[i] names m_Attr[i]. Slot 28 reads
	/// KnightCharge and slot 29 reads NPCID.
	/// </summary>
	static public string[] m_AttrString = 
	{
		"Lv",
		"SkinType",
		"CharType",
		"Exp",
		"HP",
		"MaxHP",
		"AngryGauge",
		"KnightGauge",
		"Silver",
		"Gold",
		"Money",
		"Friend",
		"AtkLv",
		"PenetrateLv",
		"ArmorLv",
		"MaxHPLv",
		"Atk",
		"AtkRate",
		"AttackSpeed",
		"AttackRange",
		"MoveSpeed",
		"Def",
		"Penetrate",
		"PenetrateRate",
		"Armor",
		"ArmorRate",
		"MaxHPRate",
		"AngryCharge",
		"KnightCharge",
		"NPCID",
        "NPCSizeScale",
        "NPCMoveScale",
        "NPCAttackRangeScale"
	};
}
