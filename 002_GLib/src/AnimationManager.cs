/*
 * Turns per-take frame data from CommonData.m_pBscData into Unity animation events, and looks that
 * data up again when the events fire. InitAnimationEvent walks every data block of a take, maps
 * its type and IP1 value to a handler function name, and adds each event to the clip only once. It
 * uses a static per-clip record to skip events already added. Each event carries the take name,
 * the data type as an int and the frame as its time, which GetAnimationEvent matches to return the
 * same frame data to handlers such as those in AnimationHandler. GetPoseAttackRange reads an
 * attack range from the same data.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Copy of an added event's four identifying values, kept so later registrations can be compared
/// against it.
/// </summary>
class AnimeEventData
{
    public float m_fTime;//事件的时间
    public int m_iIntParam;//Int类型参数
    public string m_sStringParam;//String类型参数
    public string m_sFunctionName;//事件类型

    //根据参数赋值
    public AnimeEventData(string strFunction, float time, int intParam, string strParam)
    {
        m_fTime = time;
        m_iIntParam = intParam;
        m_sStringParam = strParam;
        m_sFunctionName = strFunction;
    }

    //检测当前事件是否和当前事件相同
    public bool CheckEqual(AnimationEvent evt)
    {
        // Two events are equal only when time, int parameter, string parameter and function name
        // all match exactly; time is compared as a float with no tolerance.
        if (m_fTime != evt.time || m_iIntParam != evt.intParameter
            || m_sStringParam != evt.stringParameter || m_sFunctionName != evt.functionName)
        {
            return false;
        }
        return true;
    }

}

/// <summary>
/// Events already added to one clip; at most one record per clip is ever created in
/// vAnimeEventRecord.
/// </summary>
class AnimeEventRecord
{
    public AnimationClip m_pClip;
    public List<AnimeEventData> m_vEventData = new List<AnimeEventData>();
}

public class AnimationManager
{
    //初始化动作事件数据
    public static bool InitAnimationEvent(string sTakeName, Animation animation)
    {
        // Returns false without adding anything when the take has no frame data, or when the
        // Animation has no state with that name.
        if (!CommonData.m_pBscData.m_FullDataList.ContainsKey(sTakeName))
        {
            return false;
        }
        if (animation[sTakeName] == null)
        {
            Debug.Log("error TakeName !!! ... " + sTakeName);
            return false;
        }
        BscFullData fullData = CommonData.m_pBscData.m_FullDataList[sTakeName];
        int iDataCount = fullData.m_DataList.Count;
        for (int i = 0; i < iDataCount; ++i)
        {
            BscData data = fullData.m_DataList[i];
            int iFrameDataCount = data.m_FrameDataList.Count;
            for (int j = 0; j < iFrameDataCount; ++j)
            {
                BscFrameData frameData = data.m_FrameDataList[j];
                AnimationEvent evt = new AnimationEvent();
                // The frame value is used directly as the event time, in seconds, on the clip.
                evt.time = frameData.Frame;
                evt.intParameter = (int)data.m_DataType;
                evt.stringParameter = sTakeName;
                // Hit IP1 values 1, 2 and 3 each get their own handler; every other value, 10
                // included, maps to OnEventAttackPoint.
                if (data.m_DataType == BscDataType.Hit)
                {
                    if (frameData.IP1 == 1)//攻击
                        evt.functionName = "OnEventAttack";
                    else if (frameData.IP1 == 2)//结束攻击
                        evt.functionName = "OnEventAttackLast";
                    else if (frameData.IP1 == 3)//技能攻击
                        evt.functionName = "OnEventAttackSkill";
                    else if (frameData.IP1 == 10)
                        evt.functionName = "OnEventAttackPoint";
                    else
                        evt.functionName = "OnEventAttackPoint";
                }
                else if (data.m_DataType == BscDataType.SFX)//特效的事件
                {
                    evt.functionName = "OnEventSFX";
                }
                else if (data.m_DataType == BscDataType.Sound)//声音的事件
                {
                    evt.functionName = "OnEventSound";
                }
                else if (data.m_DataType == BscDataType.Hold)
                {
                    if (frameData.IP1 == 1)
                        evt.functionName = "OnEventAttackLockMove";
                    else if (frameData.IP1 == 2)
                        evt.functionName = "OnEventAttackUnLockMove";
                    else if (frameData.IP1 == 3)
                        evt.functionName = "OnEventAttackLockFace";
                    else if (frameData.IP1 == 4)
                        evt.functionName = "OnEventAttackUnLockFace";
                    else if (frameData.IP1 == 5)
                        evt.functionName = "OnEventAttackNext";
                    else if (frameData.IP1 == 6)
                    {
                        // The attack end event is moved to the clip's full length instead of its
                        // frame value.
                        evt.time = animation[sTakeName].length;
                        evt.functionName = "OnEventAttackEnd";
                    }
                }
                else if (data.m_DataType == BscDataType.CameraShake)
                {
                    evt.time = frameData.Frame;
                    evt.intParameter = (int)data.m_DataType;
                    evt.stringParameter = sTakeName;
                    evt.functionName = "OnEventCameraShake";
                }
                else
                {
                    // Data of any other type adds no event.
                    continue;
                }

                // add event
                if (!_CheckHaveEvent(animation[sTakeName].clip, evt))
                {
                    // Events are attached to the clip itself, so the record check keeps a repeated
                    // call for the same take from adding the same event twice.
                    animation[sTakeName].clip.AddEvent(evt);
                }
            }
        }
        return true;
    }

    // check animaiton clip have event
    private static List<AnimeEventRecord> vAnimeEventRecord = new List<AnimeEventRecord>();

    /// <summary>
    /// Returns true if an equal event is already recorded for this clip. Otherwise it records the
    /// event before returning false, so a false result means both that the event is new and that it
    /// now counts as added.
    /// </summary>
    private static bool _CheckHaveEvent(AnimationClip clip, AnimationEvent evt)
    {
        for (int i = 0; i < vAnimeEventRecord.Count; ++i)
        {
            if (vAnimeEventRecord[i].m_pClip == clip)
            {
                for (int j = 0; j < vAnimeEventRecord[i].m_vEventData.Count; ++j)
                {
                    if (vAnimeEventRecord[i].m_vEventData[j].CheckEqual(evt))
                    {
                        return true;
                    }
                }
                vAnimeEventRecord[i].m_vEventData.Add(new AnimeEventData(evt.functionName,
                    evt.time, evt.intParameter, evt.stringParameter));
                return false;
            }
        }

        // First event for this clip, so a new record starts with it.
        AnimeEventRecord pRec = new AnimeEventRecord();
        pRec.m_pClip = clip;
        pRec.m_vEventData.Add(new AnimeEventData(evt.functionName,
            evt.time, evt.intParameter, evt.stringParameter));
        vAnimeEventRecord.Add(pRec);

        return false;
    }

    //根据类型和时间点找到了动作的事件
    public static BscFrameData GetAnimationEvent(string sTakeName, float frame, int type)
    {
        // Returns null for an unknown take, or when no block of the given type has a frame exactly
        // equal to frame; the first match in list order wins.
        if (!CommonData.m_pBscData.m_FullDataList.ContainsKey(sTakeName))
        {
            return null;
        }
        BscFullData fullData = CommonData.m_pBscData.m_FullDataList[sTakeName];
        BscDataType dataType = (BscDataType)type;
        int iDataCount = fullData.m_DataList.Count;
        for (int i = 0; i < iDataCount; ++i)
        {
            BscData data = fullData.m_DataList[i];
            int iFrameDataCount = data.m_FrameDataList.Count;
            for (int j = 0; j < iFrameDataCount; ++j)
            {
                BscFrameData frameData = data.m_FrameDataList[j];
                if (data.m_DataType == dataType && frameData.Frame == frame)
                {
                    return frameData;
                }
            }
        }
        return null;
    }


    //获取影响范围
    public static float GetPoseAttackRange(string sTakeName)
    {
        // Example: an unknown take gives 0, a take whose Hit frames have FP5 values 0 then 3.5
        // gives 3.5, and Hit data with no positive FP5 gives 1.0.
        if (!CommonData.m_pBscData.m_FullDataList.ContainsKey(sTakeName))
        {
            return 0;
        }
        BscFullData fullData = CommonData.m_pBscData.m_FullDataList[sTakeName];
        BscDataType dataType = BscDataType.Hit;
        int iDataCount = fullData.m_DataList.Count;
        for (int i = 0; i < iDataCount; ++i)
        {
            BscData data = fullData.m_DataList[i];
            int iFrameDataCount = data.m_FrameDataList.Count;
            for (int j = 0; j < iFrameDataCount; ++j)
            {
                BscFrameData frameData = data.m_FrameDataList[j];
                if (data.m_DataType == dataType)
                {
                    if (frameData.FP5 > 0)
                        return frameData.FP5;
                }
            }
        }
        return 1.0f;
    }

    /// <summary>
    /// These handlers have empty bodies; the events added to clips are received by components on
    /// the animated object, such as AnimationHandler's OnEventSFX and OnEventSound.
    /// </summary>
    private void OnEventAttackSkill()
    {
    }

    private void OnEventAttack()
    {
    }

    private void OnEventAttackLast()
    {
    }

    private void OnEventSFX()
    {
    }

    private void OnEventSound()
    {
    }

    private void OnEventAttackLockMove()
    {
    }

    private void OnEventAttackUnLockMove()
    {
    }

    private void OnEventAttackNext()
    {
    }

    private void OnEventCameraShake(AnimationEvent evt)
    {
    }
}
