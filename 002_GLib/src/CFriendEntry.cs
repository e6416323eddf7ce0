/// <summary>
/// Holds one friend's profile, their equipment IDs and the values shown for them, and persists the
/// hired friend under fixed PlayerPrefs keys. Only one hired friend can be stored, because every
/// save overwrites the same keys. GetHiredFriendID and ResetHiredFriendID read and clear the stored
/// ID without needing an instance. The head icon is looked up in the item table on first use and
/// then cached.
/// </summary>
public class CFriendEntry
{
    public int m_iFriendIdx;                        
    public int m_iXpGotten;                         
    public int m_iXpGiven;                          
    public float m_fXpBonus;                        
    public float m_fRidingBonus;                    
    public int m_iHonorGotten;                      
    public int m_iHonorGiven;                       

    private string m_sHeadTexture;                  

    /// <summary>
    /// The ID is the key used by the friend list and by the persisted hire.
    /// </summary>
    public string m_sFriendID = string.Empty;       
    public string m_sName = string.Empty;           
    public int m_iLevel = 1;                        
    /// <summary>
    /// One equipment ID per ITEM_TYPE slot, indexed by the enum value.
    /// </summary>
    public int[] m_iEquipID = new int[ (int)ITEM_TYPE.MAX_ITEM_TYPE ];

    public CFriendEntry( string sFriendID )         
    {
        m_sFriendID = sFriendID;
    }

    static public string GetHiredFriendID()         
    {
        // An empty string means no friend is hired.
        return MPlayerPrefab.GetString( "Friend_ID", string.Empty );
    }

    static public void ResetHiredFriendID()         
    {
        MPlayerPrefab.DeleteKey( "Friend_ID" );
        MPlayerPrefab.Save();
    }

    /// <summary>
    /// Writes the ID, name, level, the two bonuses and eight equipment slots, then saves at once.
    /// </summary>
    public void SaveToPlayerPrefs()                 
    {
        MPlayerPrefab.SetString( "Friend_ID", m_sFriendID );
        MPlayerPrefab.SetString( "Friend_Name", m_sName );
        MPlayerPrefab.SetInt( "Friend_Level", m_iLevel );
        MPlayerPrefab.SetFloat( "Friend_XP_Bonus", m_fXpBonus );
        MPlayerPrefab.SetFloat( "Friend_Riding_Bonus", m_fRidingBonus );

        MPlayerPrefab.SetInt( "Friend_Body", m_iEquipID[(int)ITEM_TYPE.ARMOR] );
        MPlayerPrefab.SetInt( "Friend_Head", m_iEquipID[(int)ITEM_TYPE.HELMET] );
        MPlayerPrefab.SetInt( "Friend_Leg", m_iEquipID[(int)ITEM_TYPE.LEG] );
        MPlayerPrefab.SetInt( "Friend_Shoulder", m_iEquipID[(int)ITEM_TYPE.SHOULDER] );
        MPlayerPrefab.SetInt( "Friend_Back", m_iEquipID[(int)ITEM_TYPE.BACK] );
        MPlayerPrefab.SetInt( "Friend_WeaponA", m_iEquipID[(int)ITEM_TYPE.WEAPON_A] );
        MPlayerPrefab.SetInt( "Friend_WeaponB", m_iEquipID[(int)ITEM_TYPE.WEAPON_B] );
        MPlayerPrefab.SetInt( "Friend_Horse", m_iEquipID[(int)ITEM_TYPE.HORSE] );

        MPlayerPrefab.Save();
    }

    public string sHeadTexture                      
    {
        get
        {
            // The lookup runs only once CommonData is ready and the helmet ID is in the item
            // table. Until then the field stays null, so each get retries the lookup. Meanwhile
            // the fallback name is returned but never cached.
            if( m_sHeadTexture == null && CommonData.ReadyToUse )
            {
                if( CommonData.m_pItemTable.m_mapEntry.ContainsKey( m_iEquipID[(int)ITEM_TYPE.HELMET] ) )
                {
                    m_sHeadTexture = CommonData.m_pItemTable.m_mapEntry[m_iEquipID[(int)ITEM_TYPE.HELMET]].m_sIcon;
                }
            }
            return m_sHeadTexture == null? "human_001_h": m_sHeadTexture;
        }
    }
}
