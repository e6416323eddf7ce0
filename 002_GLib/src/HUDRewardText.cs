/*
 * Shows a silver icon with a label that switches every three seconds between the silver total and
 * a bonus percentage. Init must come before SetPosition, which sizes the icon from the parent's
 * texture and places the label at the icon's right edge, 7 lower.
 */
using UnityEngine;

class HUDRewardText
{
    HUDController Parent;

    Texture TSilver;

    string sSilver;
    string sRate;

    int iSilver;

    Rect rSilver;
    Rect rSilverNum;

    float fPassTime = 0f;
    bool bSilver = true;

public
    HUDRewardText()
    {
    }

    public void Release()
    {
        TSilver = null;
    }

    public void Init(HUDController parent)
    {
        this.Parent = parent;
        this.TSilver = parent.rewardSilverTexture;
    }

    public void Update()
    {
        fPassTime += Time.deltaTime;
        if (fPassTime > 3f)
        {
            // Subtracting 3 rather than resetting to zero keeps the leftover time, so the
            // switching stays on a steady three-second rhythm.
            fPassTime -= 3f;
            bSilver = !bSilver;
        }
    }

    public void OnGUI()
    {
        GUI.DrawTexture(rSilver, TSilver);

        if(bSilver)
        {
            CUICommon.DrawLabel(rSilverNum, sSilver, "rewardText");
        }
        else
        {
            CUICommon.DrawLabel(rSilverNum, sRate, "rewardText");
        }

    }

    public void SetPosition(float x, float y)
    {
        rSilver.x = x;
        rSilver.y = y;

        rSilver.width = TSilver.width;
        rSilver.height = TSilver.height;

        rSilver = CUICommon.NearScreen(rSilver);

        rSilverNum.x = rSilver.x + rSilver.width;
        rSilverNum.y = rSilver.y + 7f;
    }

    public void SetReward(int silver, int rate)
    {
        iSilver = silver;
        sSilver = iSilver.ToString("N0");
        sRate = "+ " + rate + "%";
    }

    public void AddSilver(int silver)
    {
        iSilver += silver;
        sSilver = iSilver.ToString("N0");
    }

    public void SetRewardRate(float rate)
    {
        // Takes a multiplier: 1.25 becomes 0.25 * 100 = 25 and is shown as "+ 25%".
        rate = (rate - 1f) * 100;
        sRate = "+ " + Mathf.RoundToInt(rate) + "%";
    }

    public Rect GetRewardIconRect()
    {
        return rSilver;
    }

    public Rect GetRewardTextRect()
    {
        return rSilverNum;
    }

};
