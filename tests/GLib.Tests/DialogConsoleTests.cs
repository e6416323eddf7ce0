/*
 * Drives dialogs, prompts and the console through Game's helpers. Each test starts a fresh engine
 * and scene, advances frames, and clicks either by drawn text or by screen point. It then checks
 * the effect in MPlayerPrefab, the loaded level, the drawn GUI list or the engine log. Answer
 * waits out a dialog's fade-in and lock-out before it clicks, so tests use it instead of
 * Game.Click on an open dialog. The combo-box test adds its own MonoBehaviour host, whose OnGUI
 * feeds the selected index back in each frame.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

// Dialogs, prompts and the developer console.
public class DialogConsoleTests
{
    // A dialog or prompt takes clicks only after its fade-in and 2 s lock-out; its fade-out then runs.
    static void Answer(string button)
    {
        Game.Frames(70);
        Assert.True(Game.Click(button));
        Game.Frames(60);
    }

    [Fact]
    public void ClearDataDialogAnswersByTheButtonClicked()
    {
        Game.Start("OptionPage");
        MPlayerPrefab.SetInt("PC_Lv", 7);
        Game.Frames(2);
        // This click only opens the dialog; Answer clicks its button once the dialog takes input.
        Assert.True(Game.Click("Clear data"));
        Answer("Cancel");
        // Cancel leaves the key untouched, so the value written before the dialog still reads 7.
        Assert.Equal(7, MPlayerPrefab.GetInt("PC_Lv"));

        Assert.True(Game.Click("Clear data"));
        // OK clears the saved data and sends the game back to LogoPage.
        Answer("OK");
        Assert.False(MPlayerPrefab.HasKey("PC_Lv"));
        Assert.Equal("LogoPage", Application.loadedLevelName);
    }

    // A click callback that opens the next dialog, as the store's serial-number dialog does.
    [Fact]
    public void ADialogOpenedByAClickCallbackWaitsForItsOwnAnswer()
    {
        Game.Start("OptionPage");
        bool? second = null;
        // The first dialog's callback opens the second dialog, so second stays null until the
        // second dialog's own OK runs.
        CUICheckDialog.Popup("First", string.Empty, "OK", null, b => CUICheckDialog.Popup("Second", string.Empty, "OK", null, null, r => second = r));
        Answer("OK");
        // One answer closes only the first dialog; the callback given to the inner Popup has not
        // run yet.
        Assert.Null(second);
        Answer("OK");
        Assert.True(second);
    }

    [Fact]
    public void ArenaPromptPopsOncePerId()
    {
        string text = "Choose a difficulty to enter the arena.";
        Game.Start("ArenaPage_01");
        Game.Frames(5);
        // The arena page shows this prompt by itself on load, and Answer dismisses it by clicking
        // its text.
        Assert.NotNull(GUI.Host_FindDrawn(text));
        Answer(text);
        Assert.Null(GUI.Host_FindDrawn(text));
        // Dismissing the prompt records id 11. A restart with keep set preserves PlayerPrefs, so
        // the prompt must not show again.
        Assert.True(CUIPrompt.HasKey(11));

        Game.Start("ArenaPage_01", true);
        Game.Frames(40);
        Assert.Null(GUI.Host_FindDrawn(text));
    }

    [Fact]
    public void ScorePromptCountsUpToTheFinalValues()
    {
        Game.Start("Test");
        // Per the asserts, the first of the six values is counted up as Silver and the last as Max
        // combo.
        CUIPrompt.Popup(CUIPrompt.GetHTML(2004), null, new ArrayList { 1200, 30, 450, 1, 17, 9 });
        Game.Frames(200);
        // After 200 frames the first counter has finished but the last has not, so the values
        // count up in turn.
        Assert.NotNull(GUI.Host_Drawn.FirstOrDefault(d => d.Text != null && d.Text.Contains("Silver: 1200")));
        Assert.Null(GUI.Host_Drawn.FirstOrDefault(d => d.Text != null && d.Text.Contains("Max combo: 9")));
        Game.Frames(300);
        Assert.NotNull(GUI.Host_Drawn.FirstOrDefault(d => d.Text != null && d.Text.Contains("Max combo: 9")));
    }

    [Fact]
    public void AScorePromptOpenedByAClosingPromptsCallbackStillCountsUp()
    {
        Game.Start("Test");
        // Prompt 11's close callback opens the score prompt, so its count-up must start from
        // inside the closing prompt's callback.
        CUIPrompt.Popup(CUIPrompt.GetHTML(11), () => CUIPrompt.Popup(CUIPrompt.GetHTML(2004), null, new ArrayList { 1200, 30, 450, 1, 17, 9 }));
        Game.Frames(90);
        Program.Click("512 384");
        Game.Frames(300);
        Assert.NotNull(GUI.Host_Drawn.FirstOrDefault(d => d.Text != null && d.Text.Contains("Silver: 1200")));
    }

    [Fact]
    public void CallSetsAMemberAndDumpPrintsIt()
    {
        Game.Start(null);
        try
        {
            // call assigns the parsed number to the static property, and the finally block puts
            // timeScale back for later tests.
            Assert.True(CommandLine.Execute("call Time.timeScale 0.2"));
            Assert.Equal(0.2f, Time.timeScale);
            // Clearing the log first makes sure the matched line comes from dump.
            EngineHost.Log.Clear();
            Assert.True(CommandLine.Execute("dump Network.player.ipAddress"));
            Assert.Contains(EngineHost.Log, l => l.Contains("Network.player.ipAddress = ") && l.Contains("\"127.0.0.1\""));
        }
        finally
        {
            Time.timeScale = 1f;
        }
    }

    [Fact]
    public void ConsoleWindowRunsATypedCommand()
    {
        Game.Start("Test");
        // cls empties the console output, so the help text found later can only come from this
        // command.
        CommandLine.Execute("cls");
        CommandLineUI.Instance.Toggle();
        Game.Frames(10);
        Input.Host_Type("help");
        Game.Frames(1);
        Assert.NotNull(GUI.Host_FindDrawn("help"));
        // Return is held for one frame and then released, a full key press for the window to run
        // the command.
        Input.Host_SetKey(KeyCode.Return, true);
        Game.Frames(1);
        Input.Host_SetKey(KeyCode.Return, false);
        Game.Frames(1);
        Assert.Contains(GUI.Host_Drawn, d => d.Kind == "Label" && d.Text != null && d.Text.Contains("Show or hide FPS."));
    }

    [Fact]
    public void GemCheatChangesThePlayersMoney()
    {
        Game.Start("ArenaPage_01");
        Game.Frames(2);
        // gem sets money to 777 rather than adding to it, both on the page's player and in the
        // saved key.
        Assert.True(CommandLine.Execute("gem 777"));
        Assert.Equal(777, Object.FindObjectOfType<ArenaPage>().m_PC.Money);
        Assert.Equal(777, MPlayerPrefab.GetInt("PC_Money"));
        Game.Frames(2);
        Assert.NotNull(GUI.Host_FindDrawn("777"));
    }

    class ComboBoxHost : MonoBehaviour
    {
        public int selected;
        void OnGUI()
        {
            GUILayout.BeginArea(new Rect(0, 0, 300, 300));
            selected = GUILayoutExt.ComboBox(selected, new[] { "Sword", "Spear", "Lance" });
            GUILayout.EndArea();
        }
    }

    // The console's layout helpers: the combo box's list is drawn a frame later at the GUIExt layer.
    [Fact]
    public void AComboBoxReturnsTheItemClickedInItsList()
    {
        Game.Start("empty");
        ComboBoxHost host = new GameObject("ComboBox").AddComponent<ComboBoxHost>();
        Game.Frames(2);
        // This click opens the list. The next frames let the list draw before an item is clicked
        // by its padded label.
        Program.Click("10 10");
        Game.Frames(3);
        Assert.True(Game.Click(" Lance "));
        Game.Frames(3);
        // Lance is index 2 of the items.
        Assert.Equal(2, host.selected);
    }
}
