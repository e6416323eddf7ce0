using UnityEngine;
using System;

using System.Collections.Generic;

#region enumerators
/// <summary>
/// Values run from 0 in declaration order, so adding a member in the middle shifts every later
/// value.
/// </summary>
internal enum EQUIP{
	eBody=0,
	eHead,
	eLeg,
	eShoulder,
	eBack,
	eWeaponA,  // 무기
	eWeaponB,
	eHorse,

	// other names of the same slots
	eArmgard = eLeg,
	eArmet = eShoulder,
	eMainWeapon = eWeaponA,
	eSubWeapon = eWeaponB,
};

// CPlayer.m_iEquipID slots under other names (same values as EQUIP).
internal enum EQUIP_PART{
	eBody=0,
	eHead,
	eHands,
	eWaist,
	eBack,
	eWeapon,
	eSubWeapon,
	eRide,
	eEquipMax,
};

internal enum eEquipType{
	EQUIP_BODY=0,
	EQUIP_HEAD,
	EQUIP_LEG,
	EQUIP_SHOULDER,
	EQUIP_BACK,
	EQUIP_WEAPON_A,
	EQUIP_WEAPON_B,
	EQUIP_HORSE,
};

// item table column Type
internal enum EQUIP_TYPE{
	eWeapon=1,
	eProtector,		// PartID = EQUIP_PART slot, 5 = horse
	eChargeItem,	// PartID = CMainPlayer.m_iEquipItem slot
};

internal enum EQUIP_CHARGE{
	eChargeMax=3,	// health, anger, knight
};

internal enum ITEM_TYPE{
	// equip slots (same values as EQUIP)
	ARMOR=0,
	HELMET,
	LEG,
	SHOULDER,
	BACK,
	WEAPON_A,
	WEAPON_B,
	HORSE,
	MAX_ITEM_TYPE,

	// item table column Type
	eOneTimeItem=3,
	eMoney=4,
};

// item table PartID of eMoney items; the same numbers as the store table MoneyType
internal enum ITEM_MONEY{
	ePart_Silver=1,
	ePart_Gold,
	ePart_Diamond,
	ePart_FriendPoint,
};

internal enum PAYMENT_TYPE{
	ePaySilver=1,
	ePayGold,
	ePayMoney,
	ePayFriendPoint,
};

// "RoleMode" setting
internal enum ROLE_MODE{
	eNormalSuit=0,
	eFemaleSuit,
};

internal enum STORE_MODE{
	NOMAL=0,		// ROLE_MODE.eNormalSuit
};

internal enum TYPE_CHARACTER{
	ATK=1,
	STM,
};

internal enum CHAR_TYPE{
	ePC=0,
	eFriend,
	eMonster,
	eSceneObj,
}


/// <summary>
/// Values are implicit from None = 0. Reordering or inserting members changes every later number.
/// </summary>
public enum AchievementType
{
    None = 0,		//	Thubnail	그외사용(토벌성공 등)	누적 획득량(단순 합계)
    SwordAmount,				//	Item	"대검 획득(누적)"	대검 획득(누적)
    SpearAmount,				//	Item	"창 획득(누적)"	창 획득(누적)
    LanceAmount,				//	Item	"장창 획득(누적)"	(장창)	장창 획득(누적)================
    SwordKillAmount,			//	Item	"대검 토벌 성공"	대검 토벌 성공
    SpearKillAmount,			//	Item	"창 토벌 성공"	창 토벌 성공
    LanceKillAmount,			//	Item	"장창 토벌 성공"	(장창)	장창 토벌 성공===================
    Suit,						//	Item	"갑옷 착용(최상위)"	갑옷 착용(최상위등급)
    SuitAmount,					//	Item	"갑옷 획득(누적)"	갑옷 획득(누적)
    BackSuit,					//	Item	"갑옷 도색(최상위)"	갑옷 도색(최상위등급)
    RideAmount,					//	Item	"말 획득(누적)"	말 획득(누적)	갑옷 보유(누적)
    PlayerLevel,				//	Item * 장수 티어 ? 	"장수 레벨"	장수 레벨
    PerfectClearLevelAmount,	//	Item	"스테이지 퍼펙트 클리어 횟수(누적) 50"	스테이지 퍼펙트 클리어 횟수(누적)
    LevelClear,					//	Item 	"연속 퍼펙트 클리어 스테이지 수(현재) 50"	연속 퍼펙트 클리어 스테이지 수(현재)
    ClearWaveAmountOnecePlay,	//	Item		한 게임에서 달성한 이벤트 성공 횟수
    SilverAmount,				//	Item	"엽전 소모(누적)"	엽전 소모(누적)
    GoldAmount,					//	Item	"금화 소모(누적)"	금화 소모(누적)
    ComboAmount,				//	Item	"스테이지 연속 콤보(현재)"	스테이지 연속 콤보(현재)
    SuperComboKillAmount,		//	Item	"스테이지 슈퍼 콤보(현재)"	스테이지 슈퍼 콤보(현재)
    RiderKillAmount,			//	Item		기마부대원에게 피해를 받지 않고 토벌 성공
    RideSkillKillAmount,		//	Item		기마부대원 보유한 상태로 토벌 성공
    LowHPComboAmount,			//	Item		최저 생명력 상태 유지하여 연속 콤보
    PlayerHP,					//	Item	"게임 오버존 100% 생명력 유지하여 획득한 최대치"	게임 오버존(250%) 이상 생명력 유지하여 획득한 양
    CompletedQuestAmount,		//	Item	"모든 명촌시 받은 병정 마굿간의 명령 모두 수행"	모든 명촌시 받은 병정 마굿간의 명령 모두 수행
    KillNPCAmount,				//	Item	"구대륙 인척 흉노 처단"	구대륙 인척 흉노, 전미볍, 구대륙 유방인 처단
    KillTypeNPCAmount,			//	Item		흉노, 전미볍, 구대륙 유방인 등
    FriendAmount,				//	Item	"기마부대원 모집수(누적)"	기마부대원 모집수(누적)
    SendFriendship,				//	Item	"같은진영(우정) 보낸 횟수 : "	같은진영(우정) 보낸 횟수 : 
    KillOrzAmount,				//	Item	"오르즈 체험하기 성공"	오르즈 체험하기 성공
    KillDinosaurAmont,			//	Item	"구대륙 적장 처단"	구대륙 적장 처단
};

public enum BscDataType{
	None=0,
	Hit,
	Sound,
	SFX,
	CameraShake,
	Hold,
	HoldEnd,
};

public enum PathFindState{
	NoInit=0,
	NotInBound,
	HaveObstacle,
	/// <summary>
	/// OK is last (5), not 0, so the default value is NoInit.
	/// </summary>
	PathNotExist, // no path is found
	ExpandTooMuch,
	OK,
};

internal enum GUIDepth{
	/// <summary>
	/// Starting at int.MinValue gives the members the smallest ints: MProfile is int.MinValue + 1
	/// and _Lowest is int.MinValue + 12.
	/// </summary>
	_Toppest = int.MinValue,
	MProfile,
	CommandLine,
	Inspector,
	LetterBox,
	CUISystemMsg,
	CUICheckDialog,
	CUIPrompt,
	FightingPlayerHUD,
	FightingShop,
	FightingWaveClear,
	FightingHUD,
	_Lowest,
};

internal enum MONEY{
	eSilver=0,
	eGold,
	eMoney,
	eFriend,
	/// <summary>
	/// eMoneyEnd equals the number of currencies before it, 4.
	/// </summary>
	eMoneyEnd,
};
#endregion

#region my structs

/// <summary>
/// This is a struct, so assignment copies both fields.
/// </summary>
public struct SFriendBonus
{
    public int m_iNum;
    public int m_iRate;
};

internal struct SPart {
    public int m_iItemID;
    /// <summary>
    /// In a default struct these lists are null until assigned.
    /// </summary>
    public List<CombineInstance> m_vCombineInstances;
    public List<Material> m_vMaterials;
    public List<string> m_vBones;
};

internal enum STORE_CATEGORY
{
    /// <summary>
    /// These values differ from STORE_SEARCH_TYPE with the same names (eWeapon is 0 here and 4
    /// there), so do not cast between them.
    /// </summary>
    eWeapon =0,
    eArmor,
	eHorse,
    eItem,      // 아이템
    eBank,
};

internal enum STORE_ITEM_STATE
{
    eNone = 0,//아이템 상태없음
    eEquipped,//장착중
    eOwned,   //보유중
    eSale,    //할인중(감량중)
    eLimitedTime,//기간한정
    eNew,       //'ve added an icon for the new state (Green image: us, red image: in china)
    eEvent,       // 이벤트기간

    eOwner = eOwned,
};

// money type of a store item made 0-based, as MONEY
internal enum STORE_COMMODITY_TYPE
{
    eEquipMoney = 2,
};

// STORE_CATEGORY under other names
internal enum eSHOPTYPE
{
    TYPE_WEAPON = 0,
    TYPE_BANK = 4,
};

// what StoreShowcase.ChangedCategory(back) does with the scroll menus
internal class MouseItem
{
    internal enum SHOPMODE
    {
        ITEMPART_NONE = 1,      // back to the first row
        ITEMPART_TOUCHED,       // to the row of the equipped item
    };
}

internal enum STORE_SEARCH_TYPE
{
    eAll = 0,   //전체아이템
    eUnlocked,  //해금됨
    eOwned,		//보유중
    eEquipped,  //장착중
    eWeapon,    // 무기
    eArmor,     // 갑옷
    eHorse,     // h호스
    eItem,      // 아이템	(도우미)
    eBank,      // 은행
    eSale,      // 할인중, 감량중
};

internal enum CHAR_ATTR
{
	eLv=0,
	eSkinType,		// common?
	eCharType,      // object?

	eExp,
	eHP,
	eMaxHP,
	eAngryGauge,	// 분노게이지
	eKnightGauge,	// 기마대죽창기병게이지

	eSilver,
	eGold,
	eMoney,
	eFriend,

	eAtkLv,			// 공격력
	ePenetrateLv,	// 관통
	eArmorLv,		// 방어 - 전작에서는 방어력최고치 강화칠만 하면 관통강화칠꺼 보통 전투가 3~5분이내에 끝나기때문에
	eMaxHPLv,		// 최대생명력

	eAtk,
	eAtkRate,
	eAttackSpeed,
	eAttackRange,
	eMoveSpeed,		// 이동 속도

	eDef,			
	ePenetrate,
	ePenetrateRate, // 관통 확률
	eArmor,			// 방어력
	eArmorRate,
	eMaxHPRate,

	eAngryCharge,
	eKnightCharge,

    eNPCID,
    eNPCSizeScale,
    eNPCMoveScale,
    eNPCAttackRangeScale,

	/// <summary>
	/// eAttrEnd equals the attribute count, 33.
	/// </summary>
	eAttrEnd,

	// other names of the same slots
	eMax = eAttrEnd,
	eLev = eLv,
	eRoleID = eCharType,		// 0 = the player
	eCharacterType = eCharType,
	eCurrHp = eHP,
	eAngleGauge = eAngryGauge,
	eAngreGauge = eAngryGauge,
	eAtkAttrLevId = eAtkLv,
	eHurtBonusAttrLevId = ePenetrateLv,
	eCrBonusAttrLevId = eArmorLv,
	eHpAttrLevId = eMaxHPLv,
	ePower = eAtk,
	eAtkSpeedBonus = eAttackSpeed,
	eMoveSpeedBonus = eMoveSpeed,
	eAtkBonus = ePenetrate,
	eHpBonus = eMaxHPRate,
	eAngerChargeBonus = eAngryCharge,
	eKnightChargeBonus = eKnightCharge,
};

public interface ILocalNotification
{
    /// <summary>
    /// The id given here is the one DoCancel takes to cancel this notification.
    /// </summary>
    void DoSend(int id, string msg, DateTime dateTime);
    void DoCancel(int id);
    void DoCancelAll();
    string DoDump();
};
#endregion
