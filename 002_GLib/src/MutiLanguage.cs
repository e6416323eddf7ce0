/*
 * Stores the player's language code in MPlayerPrefab under the Language key and limits it to the
 * codes in s_FontNameList. GetCurLanguage writes ENG the first time and returns ENG for any stored
 * code that is not listed, while SetCurLanguage ignores unlisted codes. SetNextLanguage cycles
 * through the allowed list for the current CommonData.Operator and wraps at both ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class MutiLanguage
{
    /// <summary>
    /// The keys are the accepted language codes checked by HasLanguage, SetCurLanguage and
    /// GetFontName.
    /// </summary>
    private static Dictionary<string, string> s_FontNameList = new Dictionary<string, string>()
    {
        {"ENG", "arial" },
        {"TW", "MSJH2"},
        {"CN", "DFGB5"},
        {"KR", "Gulim"},
        {"JP", "meiryo"},
        {"DE", "arial"},
        {"FR", "arial"},
        {"TH", "arial"},
    };

    /// <summary>
    /// Private constructor, because all members are static.
    /// </summary>
    private MutiLanguage()
    {
    }

    /// <summary>
    /// An unknown stored code is returned as ENG but stays in storage unchanged.
    /// </summary>
    public static string GetCurLanguage()
    {
        if(!MPlayerPrefab.HasKey("Language"))
        {
            MPlayerPrefab.SetString("Language", "ENG");
        }

        if(HasLanguage(MPlayerPrefab.GetString("Language")))
        {
            return MPlayerPrefab.GetString("Language");
        }
        return "ENG";
    }

    public static bool HasLanguage(string language)
    {
        return s_FontNameList.ContainsKey(language);
    }

    public static void SetCurLanguage(string language)
    {
        if(!HasLanguage(language))
        {
            return;
        }
        MPlayerPrefab.SetString("Language", language);
    }

    /// <summary>
    /// Wraps backward: index 0 of 4 gives 3.
    /// </summary>
    private static int GetPrevIdx(int currIdx, int Length)
    {
        if (currIdx == 0)
            return Length - 1;
        return currIdx - 1;
    }
    /// <summary>
    /// Wraps forward: index 3 of 4 gives 0.
    /// </summary>
    private static int GetNextIdx(int currIdx, int Length)
    {
        if (currIdx == Length - 1)
            return 0;
        return currIdx + 1;
    }

    /// <summary>
    /// Finds the current language in AllowLangs and stores its neighbour; if the current language
    /// is not in the array nothing changes. With ["ENG","TW","KR"] and TW current, forward picks KR
    /// and reverse picks ENG. SetCurLanguage still rejects a neighbour missing from s_FontNameList.
    /// </summary>
    private static void _SetNextLanguage(string[] AllowLangs, bool bReverse)
    {
        string curLang = MutiLanguage.GetCurLanguage();
        for (int i = 0; i < AllowLangs.Length; i++)
        {
            if (curLang == AllowLangs[i])
            {
                int nextIdx = 0;
                if (bReverse)
                {
                    nextIdx = GetPrevIdx(i, AllowLangs.Length);
                }
                else
                {
                    nextIdx = GetNextIdx(i, AllowLangs.Length);
                }
                    

                MutiLanguage.SetCurLanguage(AllowLangs[nextIdx]);
            }
        }
    }

    /// <summary>
    /// Each operator has its own allow list, and any operator not matched here uses the general
    /// list.
    /// </summary>
    public static void SetNextLanguage(bool bReverse)
    {
        if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
        {
            _SetNextLanguage(CommonData.EU_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_GENERAL)
        {
            _SetNextLanguage(CommonData.GENERAL_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_IS)
        {
            _SetNextLanguage(CommonData.IS_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_JP)
        {
            _SetNextLanguage(CommonData.JP_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_KR)
        {
            _SetNextLanguage(CommonData.KR_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW)
        {
            _SetNextLanguage(CommonData.TW_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW_CHT)
        {
            _SetNextLanguage(CommonData.TW_CHT_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_TW_TWM)
        {
            _SetNextLanguage(CommonData.TW_TWM_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_WO)
        {
            _SetNextLanguage(CommonData.WO_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_INC)
        {
            _SetNextLanguage(CommonData.INC_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_TH)
        {
            _SetNextLanguage(CommonData.TH_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_MM)
        {
            _SetNextLanguage(CommonData.MM_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_XiaoMI)
        {
            _SetNextLanguage(CommonData.XiaoMI_ALLOWLANG, bReverse);
        }
        else if (CommonData.Operator == CommonData.OPERATOR.OPERATOR_GLOBAL)
        {
            _SetNextLanguage(CommonData.GLOBAL_ALLOWLANG, bReverse);
        }
        else
        {
            _SetNextLanguage(CommonData.GENERAL_ALLOWLANG, bReverse);
        }
    }

    /// <summary>
    /// Returns the language code itself when it is listed, and the empty string otherwise.
    /// </summary>
    public static string GetFontName(string language)
    {
        if (!s_FontNameList.ContainsKey(language))
        {
            return string.Empty;
        }

        return language;
    }

    public static string GetCurFontName()
    {
        return GetFontName(GetCurLanguage());
    }
}
