/*
 * Draws one achievement's info panel: icon, name, description, progress percent, reward and a
 * claim button. The owner supplies the player, skin and entry through the setters or
 * SetAchievement, and OnGUI draws nothing until an entry is set. Progress and claimed state come
 * from MPlayerPrefab keys built from the entry id. A reward above 999 is paid as that many friend
 * points. Smaller rewards are multiplied by CommonData.gemsRewardRate and paid as diamonds, and
 * the same split picks the icon and the shown amount.
 */
using UnityEngine;
public class UIAchevementInfo : UIBase
{
	#region   public field
	/// <summary>
	/// Drawn for diamond rewards; rewards above 999 use the friend icon loaded in Start instead.
	/// </summary>
	public Texture	m_RewardTex;
	Texture m_tRewardFriendIcon;
	
	public Texture	m_MaskTex;
	
	#endregion
	
	#region   private variable
	CMainPlayer		m_PC;
	bool m_bComplete;
	
	AchievementTableEntry	m_CurAchievement;
	GUISkin m_Skin;
	#endregion
	
	#region   private field
	
	/// <summary>
	/// All these rects are relative to the group opened at m_Rect in OnGUI.
	/// </summary>
	public	Rect	m_rBoxRect	= new Rect(0,0,440, 370);
	public	Rect	m_rIconRect	= new Rect(0,0,100,100);
	public	Rect	m_rLabelRect	= new Rect(0,0,100,100);
	public	Rect	m_rContentRect	= new Rect(0,0,100,100);
	public	Rect	m_RateRect	= new Rect(0,0,100,100);
	public	Rect	m_rButtonRect	= new Rect(0,0,100,100);	
	public	Rect	m_rRewardLabelRect	= new Rect(0,0,100,100);
	public	Rect	m_rRewardRect	= new Rect(0,0,100,100);
	public	Rect	m_rRewardContentRect	= new Rect(0,0,100,100);
	public	Rect	m_rReceivedRect	= new Rect(0,0,100,100);	
	public	Rect	m_rMaskRect	= new Rect(35.33f,76.34f,100,100);
			
	#endregion
	
	public CMainPlayer MainPlayer
	{
		set { m_PC = value; }
	}
	
	public bool Complete
	{
		set { m_bComplete = value; }
	}
	
	public AchievementTableEntry Achievement
	{
		set { m_CurAchievement = value; }
	}
	
	public GUISkin Skin
	{
		set { m_Skin = value; }
	}
	
	/// <summary>
	/// Sets the entry and its completion flag in one call, so they cannot get out of step.
	/// </summary>
	public void SetAchievement(AchievementTableEntry Entry, bool bComplete)
	{
		m_CurAchievement = Entry;
		m_bComplete = bComplete;
	}
	
	// Use this for initialization
	void Start () {
		m_tRewardFriendIcon = (Texture)Resources.Load("A0015", typeof(Texture));
		// For the EU operator the button and reward layout is moved to fixed positions, overriding
		// any values set in the inspector.
		if( CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)	
		{
			m_rButtonRect = new Rect(110,372.7f, 208.7f, 40);	
			m_rRewardLabelRect = new Rect(163.4f, 293.7f, 100, 100);
			m_rRewardRect = new Rect(173.8f, 320.8f, 40, 40);
			m_rRewardContentRect = new Rect(149.0f, 329.5f, 100, 100);
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void _ReceiveReward()
	{
		// Without a player, nothing is marked or paid.
		if (m_PC == null)
			return;
		
		if (m_CurAchievement != null)
		{
			// The claimed flag is written before payment, under the same key that _IsReceive
			// reads.
			string Key = "AchievementReceived" + m_CurAchievement.m_iID;
		
			MPlayerPrefab.SetInt(Key, 1);
			string strPrompt = string.Empty;
			
			if (m_CurAchievement.m_iReward > 999)
			{
				strPrompt = "" + CUIPrompt.GetHTML(004010).Replace("%HONOR", m_CurAchievement.m_iReward.ToString());
				m_PC.AddFriendPoint(m_CurAchievement.m_iReward);
			}
			else
			{
				// For example, a reward of 5 with a rate of 10 pays 50 diamonds, while a reward of
				// 1200 pays 1200 friend points unscaled.
				int iNeedReward =  m_CurAchievement.m_iReward* CommonData.gemsRewardRate;
				strPrompt = "" + CUIPrompt.GetHTML(004009).Replace("%DIAMOND", iNeedReward.ToString());
				m_PC.AddDiamond(iNeedReward);
			}
			if (strPrompt != string.Empty )
			{
				CUIPrompt.Popup(strPrompt);
			}
			
			// Player money data and prefs are saved together so the claimed flag and the payment
			// persist as a pair.
			m_PC.SaveExpMoneyData();
			MPlayerPrefab.Save();
		}
	}
	
	bool _IsReceive()
	{
		if (m_CurAchievement != null)
		{
			string Key = "AchievementReceived" + m_CurAchievement.m_iID;
		
			int iIsReceive = MPlayerPrefab.GetInt(Key, 0);
			return (iIsReceive == 1);
		}
		
		return false;
	}
	
	int _GetRate()
	{
		if (m_CurAchievement != null)
		{
			string Key = "Achievement" + m_CurAchievement.m_iID;
		
			int iRate = MPlayerPrefab.GetInt(Key, 0);
			// A negative stored value is shown as 0.
			if (iRate >= 0)
			{
				return iRate;
			}
		}
		
		return 0;
	}
	
	void OnGUI() {
		
		GUISkin SaveSkin = GUI.skin;
		
		if(m_Skin)
		{
			GUI.skin = m_Skin;
		}
		
		GUI.matrix = CUICommon.GUIMatrix;
		
		if (m_CurAchievement != null)
		{
			// Opens a clipping group so the child rects are offsets from m_Rect; it is closed by
			// the EndGroup at the end.
			GUI.BeginGroup(m_Rect);
			
			GUI.Box(m_rBoxRect, string.Empty, "Info");
			
			Texture aImage = (Texture2D)Resources.Load("AchievementIcon/" + m_CurAchievement.m_strIconName, typeof(Texture2D));
			GUI.DrawTexture(m_rIconRect, aImage);
			
			GUI.DrawTexture(m_rMaskRect, m_MaskTex);
				
			// Incomplete achievements get a translucent overlay across the whole box.
			if (!m_bComplete)
			{
				 Texture aBlackHaze = (Texture)Resources.Load("Common/alpha_50", typeof(Texture));
				 GUI.DrawTexture( m_rBoxRect, aBlackHaze);
			}
			
			CUICommon.DrawLabel(m_rLabelRect, m_CurAchievement.m_strAchievementName, "InfoTitleText");
			
			CUICommon.DrawLabel(m_rContentRect, m_CurAchievement.m_strComment, "ContentText");

			
			// FindStyle returns the skin's own style, so changing its colour affects every later
			// use of InfoRateText in that skin. m_Skin must be set by this point.
			GUIStyle style = m_Skin.FindStyle("InfoRateText");
			if (style != null)
			{
				
				string Key = "Achievement" + m_CurAchievement.m_iID;
				
				int iRate = MPlayerPrefab.GetInt(Key, 0);
				
				// The colour uses the raw stored value and turns green only at exactly 100, while
				// the text shows the clamped value from _GetRate.
				if (iRate == 100)
					style.normal.textColor = Color.green;
				else
					style.normal.textColor = Color.red;
				
				string strRate = _GetRate().ToString() + '%';
				CUICommon.DrawLabel(m_RateRect, strRate,style);
			
			}
			
			if (m_bComplete)
			{
				// The claim button appears only for completed, unclaimed entries. After a click,
				// _IsReceive is already true in the same pass, so the received label appears at
				// once.
				if(!_IsReceive())
				{
					if(GUI.Button(m_rButtonRect, string.Empty, "Received"))
					{
						_ReceiveReward();
					}
				}
			}
			
			if (_IsReceive())
			{
				CUICommon.DrawLabel(m_rReceivedRect, CommonData.UIContent(15001), "ReceivedText");
			}
			
			CUICommon.DrawLabel(m_rRewardLabelRect, CommonData.UIContent(15004), "RewardText");
			if (m_CurAchievement.m_iReward > 999)
			{
				GUI.DrawTexture(m_rRewardRect, m_tRewardFriendIcon);	
			}
			else
			{
				GUI.DrawTexture(m_rRewardRect, m_RewardTex);
			}
			
			
			// The shown amount mirrors the payout: values below 1000 are multiplied by the gem
			// rate.
			int iReward = m_CurAchievement.m_iReward;
			if (iReward < 1000)
			{
				iReward *= CommonData.gemsRewardRate;
			}
			
			CUICommon.DrawLabel(m_rRewardContentRect,iReward.ToString(),"RewardText");
			
			GUI.EndGroup();
		}
	}		
}
