/*
 * Reads a brace-based text of named actions into BscFullData objects keyed by action name, where
 * each action holds typed blocks of frame records. Parse walks the text one action at a time, and
 * _ParseOneFullData splits the action's braces into type blocks. _ParseOneData reads each block's
 * type and cuts its braces into record strings, which _ParseFrameData turns into BscFrameData. The
 * fields m_TempFullData, m_TempData and m_TempFrameDataStringList carry the current action, block
 * and records between these calls, so the calls only work in this nested order. Example input:
 * attack = { hit = { {frame=3, IP1=10}, {frame=8} } }.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


/// <summary>
/// One record holds a frame number plus slots set from the keys IP1..IP5, FP1..FP5 and SP1..SP5.
/// Slots a record does not name keep 0 or null.
/// </summary>
public class BscFrameData
{
    public float   Frame;
    public int     IP1      = 0;
    public int     IP2      = 0;
    public int     IP3      = 0;
    public int     IP4      = 0;
    public int     IP5      = 0;
    public float   FP1      = 0;
    public float   FP2      = 0;
    public float   FP3      = 0;
    public float   FP4      = 0;
    public float   FP5      = 0;
    public string  SP1;
    public string  SP2;
    public string  SP3;
    public string  SP4;
    public string  SP5;
}

public class BscData
{
    public BscDataType                      m_DataType;
    public List<BscFrameData>               m_FrameDataList = new List<BscFrameData>();
}

public class BscFullData
{
    public string                       m_ActionName;
    public List<BscData>                m_DataList		= new List<BscData>();
}

public class BscDataParser
{
    BscFullData                         m_TempFullData;
    BscData                             m_TempData;
	public List<BscData>                m_DataList         = new List<BscData>();
	/// <summary>
	/// Parse adds to this map without clearing it. Parsing a text whose action name is already
	/// present makes Dictionary.Add throw ArgumentException.
	/// </summary>
	public Dictionary<string,BscFullData>	m_FullDataList = new Dictionary<string,BscFullData>();
    List<string>                        m_TempFrameDataStringList = new List<string>();

    /// <summary>
    /// Matching is exact and case-sensitive after trimming. "hit" gives Hit, but "Hit" or "sfx"
    /// give None, and _ParseOneData treats None as an error.
    /// </summary>
    BscDataType	_ParseType(string typeText)
    {
        string      strTrim = typeText.Trim();
        BscDataType type    = BscDataType.None;
        if (strTrim == "hit")
        {
            type = BscDataType.Hit;
        }
        else if (strTrim == "sound")
        {
            type = BscDataType.Sound;
        }
        else if (strTrim == "SFX")
        {
            type = BscDataType.SFX;
        }
        else if (strTrim == "camera_shake")
        {
            type = BscDataType.CameraShake;
        }
        else if (strTrim == "hold")
        {
            type = BscDataType.Hold;
        }
        else if (strTrim == "hold_end")
        {
            type = BscDataType.HoldEnd;
        }
        return type;
    }
    /// <summary>
    /// Finds the first '{' at or after stIndex and its matching '}' by counting depth, and returns
    /// both brace positions. Example: on {{a},{b}} the depth goes 1,2,1,2,1,0 and stops on the last
    /// brace.
    /// </summary>
    bool _ParseFrameDataStartAndEndIndex(string text,int stIndex,ref int dataStIndex,ref int dataEdIndex)
    {
        dataStIndex = text.IndexOf('{', stIndex);
        if (dataStIndex < 0)
        {
            Debug.Log("ERROR:Parser can't get frame data start");
            return false;
        }
        bool haveEnd = false;
        int  level = 0;
        dataEdIndex = dataStIndex;
        while (dataEdIndex < text.Length)
        {
            if (text[dataEdIndex] == '{')
            {
                level ++;
            }
            else if (text[dataEdIndex] == '}')
            {
                level--;
                if (level <= 0)
                {
                    haveEnd = true;
                    break;
                }
            }
            dataEdIndex ++;
        }
        if (!haveEnd)
        {
            Debug.Log("ERROR:Parser can't get frame data end");
            return false;
        }
        return true;
    }
    /// <summary>
    /// Scans stIndex..edIndex inclusive and stores each top-level {...} group, trimmed.
    /// frameDataGeted stops a second group from being stored before the next comma. Returns false
    /// only when edIndex &lt;= stIndex. For hit = {} or hit = { } the inner range is empty or one
    /// character long, and that failure ends the whole Parse.
    /// </summary>
    bool _ParseFrameDataStringToList(string text, int stIndex, int edIndex)
    {
        if (edIndex <= stIndex)
            return false;
        m_TempFrameDataStringList.Clear();
        bool scopeStart = false;
        bool frameDataGeted = false;
        int level = 0;
        int frameDataStIndex = stIndex;
        for (int i = stIndex; i <= edIndex; i++)
        {
            if (text[i] == '{')
            {
                scopeStart = true;
                level ++;
            }
            else if (text[i] == '}')
            {
                level--;
                if (level == 0 && scopeStart && frameDataGeted == false)
                {
                    // The piece runs from just after the last top-level comma to this closing
                    // brace. When only whitespace comes before the group, Trim leaves it starting
                    // with '{', which _ParseFrameData drops.
                    m_TempFrameDataStringList.Add(text.Substring(frameDataStIndex, i - frameDataStIndex + 1).Trim());
                    frameDataGeted = true;
                }
            }
            else if (text[i] == ',')
            {
                frameDataGeted = false;
                if (level == 0)
                {
                    frameDataStIndex = i + 1;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Drops the first and last character (the braces), splits on ',' and then each piece on '='.
    /// Example: {frame=12.5, IP1=3, SP2="fx01"} gives Frame 12.5, IP1 3 and SP2 fx01. A piece
    /// without exactly one '=', or a rejected key, drops only this record and is only logged. A
    /// string value holding ',' or '=' is split like any other text.
    /// </summary>
    void _ParseFrameData(string text)
    {
        string              text1 = text.Substring(1,text.Length-2);
        string[]            textSplit = text1.Split(',');
        BscFrameData        tempData = new BscFrameData();
        bool                haveError = false;
        foreach (string strSplit in textSplit)
        {
            string[]    tempSplit = strSplit.Split('=');
            if (tempSplit.Length != 2)
            {
                Debug.Log("Split error");
                haveError = true;
                break;
            }
            if (!_ParseFrameData(tempSplit[0].Trim(),tempSplit[1].Trim(),ref tempData))
            {
                Debug.Log("Parse frame data error");
                haveError = true;
                break;
            }
        }
        if (!haveError)
        {
            // Appends to the BscData that _ParseOneFullData created just before calling
            // _ParseOneData.
            m_TempData.m_FrameDataList.Add(tempData);
        }
    }

    /// <summary>
    /// The digit after the two-letter prefix picks the slot, so "IP3" gives 3. The value is parsed
    /// before the range check, so non-numeric text throws FormatException even for an out-of-range
    /// index. An index of 0 or above 5 returns false.
    /// </summary>
    bool _ParseFrameDataIntValue(string strVar,string strValue,ref BscFrameData data)
    {
        int     ipIndex   = int.Parse(strVar.Substring(2));
        int     ipValue   = int.Parse(strValue);
        if (ipIndex <= 0 || ipIndex > 5)
        {
            return false;
        }
        switch (ipIndex)
        {
            case 1:
                data.IP1 = ipValue;
                break;
            case 2:
                data.IP2 = ipValue;
                break;
            case 3:
                data.IP3 = ipValue;
                break;
            case 4:
                data.IP4 = ipValue;
                break;
            case 5:
                data.IP5 = ipValue;
                break;
        }
        return true;
    }

    bool _ParseFrameDataFloatValue(string strVar, string strValue, ref BscFrameData data)
    {
        int     ipIndex   = int.Parse(strVar.Substring(2));
        // float.Parse uses the invariant culture, so a decimal point is read the same on every
        // device.
        float   ipValue   = float.Parse(strValue, CultureInfo.InvariantCulture);
        if (ipIndex <= 0 || ipIndex > 5)
        {
            return false;
        }
        switch (ipIndex)
        {
            case 1:
                data.FP1 = ipValue;
                break;
            case 2:
                data.FP2 = ipValue;
                break;
            case 3:
                data.FP3 = ipValue;
                break;
            case 4:
                data.FP4 = ipValue;
                break;
            case 5:
                data.FP5 = ipValue;
                break;
        }
        return true;
    }
    /// <summary>
    /// Drops the first and last character of the value, so "fx01" in quotes gives fx01. A value
    /// shorter than two characters makes Substring throw.
    /// </summary>
    bool _ParseFrameDataStringValue(string strVar, string strValue, ref BscFrameData data)
    {
        int      ipIndex   = int.Parse(strVar.Substring(2));
        string   ipValue   = strValue.Substring(1, strValue.Length - 2);
        if (ipIndex <= 0 || ipIndex > 5)
        {
            Debug.Log("ERROR:" + ipIndex);
            return false;
        }
        switch (ipIndex)
        {
            case 1:
                data.SP1 = ipValue;
                break;
            case 2:
                data.SP2 = ipValue;
                break;
            case 3:
                data.SP3 = ipValue;
                break;
            case 4:
                data.SP4 = ipValue;
                break;
            case 5:
                data.SP5 = ipValue;
                break;
        }
        return true;
    }

    /// <summary>
    /// Any key other than frame or one of the three prefixes is skipped and still returns true. A
    /// key shorter than two characters makes Substring(0,2) throw.
    /// </summary>
    bool _ParseFrameData(string strVar,string strValue,ref BscFrameData data)
    {
        bool     bRet = true;
        if (strVar == "frame")
        {
            float   f = float.Parse(strValue, CultureInfo.InvariantCulture);
            data.Frame = f;
            bRet = true;
        }
        else if (strVar.Substring(0,2) == "IP")
        {
            bRet = _ParseFrameDataIntValue(strVar, strValue, ref data);
            if (!bRet)
            {
                Debug.Log("Parse int error");
            }
        }
        else if (strVar.Substring(0,2) == "FP")
        {
            bRet = _ParseFrameDataFloatValue(strVar, strValue, ref data);
            if (!bRet)
            {
                Debug.Log("Parse float error");
            }
        }
        else if (strVar.Substring(0,2) == "SP")
        {
            bRet = _ParseFrameDataStringValue(strVar, strValue, ref data);
            if (!bRet)
            {
                Debug.Log("Parse str error");
            }
        }
        return bRet;
    }
    /// <summary>
    /// The text up to the next '=' is the type, and the braces after it hold the records. edIndex
    /// is set to the block's closing brace so that _ParseOneFullData can continue after it.
    /// </summary>
    bool _ParseOneData(string text, int stIndex, ref int edIndex)
    {
        int eqIndex = text.IndexOf('=', stIndex);
        if (eqIndex < 0)
        {
            Debug.Log("ERROR:Parser can't get a equal In " + stIndex + "at _ParseOneData");            
            return false;
        }
        string      strType = text.Substring(stIndex, eqIndex - stIndex);
        BscDataType type    = _ParseType(strType);
        if (type == BscDataType.None)
        {
            Debug.Log("ERROR:Parser can't get data type In " + stIndex + "at _ParseOneData");
            return false;
        }
        m_TempData.m_DataType = type;
        int     dataStIndex = 0;
        int     dataEdIndex = 0;
        if (!_ParseFrameDataStartAndEndIndex(text, eqIndex + 1, ref dataStIndex, ref dataEdIndex))
        {
            return false;
        }
        edIndex = dataEdIndex;
        if (!_ParseFrameDataStringToList(text, dataStIndex + 1, dataEdIndex - 1))
        {
            return false;
        }
        foreach (string str in m_TempFrameDataStringList)
        {
            _ParseFrameData(str);
        }
        return true;
    }
    /// <summary>
    /// Returns false when the text ends before a '{' is found or before the depth returns to 0.
    /// </summary>
    bool _FindScopeEnd(string text, int stIndex, ref int tagStIndex, ref int tafEdIndex)
    {
        bool	scopeStart = false, bRet = false;
        int		index = stIndex;
        int     level = 0;
        for (; index < text.Length; index++)
        {
            if (text[index] == '{')
            {
                if (level == 0 && !scopeStart)
                {
                    tagStIndex = index;
                }
                scopeStart = true;
                level++;
            }
            else if (text[index] == '}')
            {
                level--;
                if (level == 0 && scopeStart)
                {
                    tafEdIndex = index;
                    bRet = true;
                    break;
                }
            }
        }
        return bRet;

    }
    /// <summary>
    /// Reads one action: its name comes before '=', followed by each type block inside its braces,
    /// until only whitespace or '}' remains. The first failing block fails the whole action, and
    /// Parse then drops it without storing it.
    /// </summary>
    bool _ParseOneFullData(string text,int stIndex,ref int edIndex)
    {
        int     eqIndex = text.IndexOf('=', stIndex);
        if (eqIndex < 0)
        {
             Debug.Log("ERROR:Parser can't get a equal In " + stIndex + "at _ParseFullData.");
             return false;           
        }
        bool    bRet  = true;
        m_TempFullData = new BscFullData();
        // Takes everything before '=' and trims it, so both "name =" and "name=" give "name".
        m_TempFullData.m_ActionName     = text.Substring(stIndex,eqIndex - stIndex).Trim();
        int     scopeTagStart = 0;
        int     scopeTagEnd   = 0;
        if (!_FindScopeEnd(text, eqIndex + 1, ref scopeTagStart, ref scopeTagEnd))
        {
             Debug.Log("ERROR:Parser can't get scopeEnd In " + stIndex + "at _ParseFullData.");
             return false;
        }
        edIndex = scopeTagEnd;

        m_TempData      = new BscData();
        int dataStIndex = scopeTagStart + 1;       
        int dataEdIndex = 0;
        do 
        {
            bool haveData = false;
            // Stops when only spaces, braces or line breaks are left, so trailing whitespace does
            // not count as another type block. Tabs are skipped as well.
            for (int i = dataStIndex; i < scopeTagEnd; i++)
            {
                if (text[i] != ' ' && text[i] != '}' && text[i] != '\r' && text[i] != '\n' && text[i] != '\t')
                {
                    haveData = true;
                    break;
                }
            }

            if (!haveData)
            {
                break;
            }

            m_TempData = new BscData();
            if (!_ParseOneData(text, dataStIndex, ref dataEdIndex))
            {
                bRet = false;
                break;
            }
            m_TempFullData.m_DataList.Add(m_TempData);
            // The next block's '=' search starts right after this block's closing brace.
            dataStIndex = dataEdIndex + 1; 
        } while (dataStIndex < scopeTagEnd);
        return bRet;
    }
    bool _HaveDataToParse(string text,int stIndex)
    {
        int     index = stIndex;
        bool    bHaveData = false; 
        for (; index < text.Length; index++ )
        {
            if (text[index] != ' ' && text[index] != '\n' && text[index] != 0 && text[index] != '\r' && text[index] != '\t')
            {
                bHaveData = true;
            }
        }
        return bHaveData;
    }
	/// <summary>
	/// Stops at the first action that fails and returns false, and actions stored before that one
	/// stay in the map. Each action starts right after the previous action's closing brace. The
	/// loop ends when only whitespace or NUL characters remain.
	/// </summary>
	public bool	Parse(string text)
    {
        bool    bRet     = true;
		int		stIndex  = 0 ;
        int     edIndex  = 0;
		m_DataList.Clear();
        while (stIndex < text.Length) 
        {
            if (!_HaveDataToParse(text, stIndex))
            {
                break;
            }
            m_TempFullData = new BscFullData();
			if (!_ParseOneFullData(text, stIndex, ref edIndex))
            {
                bRet = false;
                break;
            }
			stIndex = edIndex + 1;
			m_FullDataList.Add(m_TempFullData.m_ActionName,m_TempFullData);
        }
        return bRet;
    }
    /// <summary>
    /// Loads the text asset by Resources path. True means only that the asset was found, because
    /// the result of Parse is not passed on.
    /// </summary>
    public bool ParseFromFile(string sFilename)
    {
        TextAsset fileContent = (TextAsset)Resources.Load(sFilename);
        if (fileContent == null)
        {
            Debug.Log("File was not exist! ... " + sFilename);
            return false;
        }
        Parse(fileContent.text);
        return true;
    }
}
