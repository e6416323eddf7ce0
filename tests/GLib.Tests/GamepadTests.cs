using System.IO;
using UnityEngine;
using Xunit;

// The pad: a button of its layout in battle and the settings panel that maps a pressed button.
public class GamepadTests
{
    [Fact]
    public void APadButtonAttacksAndTheSettingsPanelStoresAPressedButton()
    {
        BattleTests.StartBattle();
        FightingRecord record = GameObject.Find("FightingRecord").GetComponent<FightingRecord>();
        for (int i = 0; i < 100 && record.iKillMonsterCount == 0; i++)
            Program.Play(new StringReader("key JoystickButton3\nwait 5\n"));  // the PC layout's attack button
        Assert.True(record.iKillMonsterCount > 0);

        Program.Play(new StringReader("scene JoystickSetting\nclick 410 86\nkey JoystickButton5\n"));  // the attack row, then button 5
        Assert.Equal(CGamePadController.Button.JOY5, CDaemon<CGamePadController>.Instance.GetKey(CGamePadController.EKeyMap.EBUTTON_ATK));

        Program.Play(new StringReader("click 410 86\nclick 410 182\nkey JoystickButton6\n"));  // the attack row, then the skill row
        Assert.Equal(CGamePadController.Button.JOY6, CDaemon<CGamePadController>.Instance.GetKey(CGamePadController.EKeyMap.EBUTTON_SKILL));
        Assert.Equal(CGamePadController.Button.JOY5, CDaemon<CGamePadController>.Instance.GetKey(CGamePadController.EKeyMap.EBUTTON_ATK));
    }
}
