/*
 * Drives the opening scene through a GameHost, selecting dropdown options and pressing buttons by
 * their hierarchy path, and checks the texts the scenario panel shows against a table of expected
 * side names and victory lines. Each test starts with Play.Opening. The game-start tests go on
 * into the battle screen and read its message text, or read GameController's private fields by
 * reflection. MessageViewTests builds a small ScrollRect hierarchy by hand and checks that each
 * PutMessage call replaces the text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OpeningTests
{
    /// <summary>
    /// The trailing slash lets a control name be appended directly, as in Panel + "State1Text".
    /// </summary>
    private const string Panel = "OpningCanvas/OpningPanel/ScinarioPanel/";
    private const string Victory = Panel + "VictoryConditionScrollView/Viewport/Content/VictoryConditionItemPanel/VictoryConditionItemText ";

    // Per shipped scenario: side 1 and side 2 names, then the victory lines of each side as
    // OpningController builds them from the file ("\n・" + text per condition; type 1 "<unit name>部隊の壊滅",
    // type 2 "<structure name>の破壊", type 3 "目標地点（x,z）への到達"). Both files colour side 1
    // #ff0000 and side 2 #0000ff, written upper case by ColorUtility.ToHtmlStringRGB.
    private static readonly Dictionary<string, string[]> _shown = new Dictionary<string, string[]>
    {
        ["平原の会戦"] = new[] { "東軍", "西軍", "\n・西軍本隊部隊の壊滅\n・西軍本陣の破壊", "\n・東軍本隊部隊の壊滅\n・目標地点（11,7）への到達" },
        ["川の渡し"] = new[] { "南軍", "北軍", "\n・北軍本陣の破壊\n・目標地点（7,0）への到達", "\n・南軍本隊部隊の壊滅" },
    };

    /// <summary>
    /// AssertShows throws KeyNotFoundException for a scenario missing from _shown, so the first
    /// dropdown option must be one of the table's scenarios.
    /// </summary>
    [Fact]
    public void OpeningListsEveryScenarioAndShowsTheSelectedOne()
    {
        Play.Opening();
        // GetProperty throws when a file has no scinarioName, so every .scsin in the folder must
        // carry one.
        IEnumerable<string> names = Directory.GetFiles(Application.dataPath + "/Resources/Scinario", "*.scsin")
            .Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement.GetProperty("scinarioName").GetString());
        List<string> options = Options("ScinarioDropdown");
        // Both sides are sorted so file enumeration order and dropdown order don't matter, while
        // duplicates and missing names still fail.
        Assert.Equal(names.OrderBy(n => n), options.OrderBy(n => n));
        AssertShows(options[0]);
    }

    [Fact]
    public void ChoosingAnotherScenarioUpdatesSidesConditionsAndOrder()
    {
        GameHost host = Play.Opening();
        List<string> options = Options("ScinarioDropdown");
        // Going to option 1 and then back to 0 checks that the panel is redrawn on every change,
        // not only on the first one.
        host.Execute("select " + Panel + "ScinarioDropdown 1");
        AssertShows(options[1]);
        host.Execute("select " + Panel + "ScinarioDropdown 0");
        AssertShows(options[0]);
    }

    [Fact]
    public void GameStartOpensTheBattleWithTheChosenSidesAndOrder()
    {
        GameHost host = Play.Opening();
        // Selecting by name keeps the test independent of option order; a missing name gives
        // IndexOf -1.
        host.Execute("select " + Panel + "ScinarioDropdown " + Options("ScinarioDropdown").IndexOf("平原の会戦"));
        host.Execute("select " + Panel + "State1Dropdown 1");       // 東軍: computer
        host.Execute("select " + Panel + "BattleOrderDropdown 1");  // 西軍 first
        host.Execute("press " + Panel + "GameStartButton");
        // Waits the same 3.1 seconds that Play.Battle runs before the battle screen is read.
        host.Execute("wait 3.1");

        Assert.Equal(12, Play.Field().GetFieldSizeX());  // 00_Default.scsin's fieldWidth
        Assert.Contains("西軍の行動。", Play.Plain(Play.Text("CameraCanvas/MessagePanel/MessageText")));
        // The button is held so that its interactable state can be compared before and after the
        // turn changes hands.
        Button end = GameHost.FindPath("CameraCanvas/StateActionEndButton").GetComponent<Button>();
        Assert.True(end.interactable);  // 西軍 is the player
        Play.EndTurn(host);
        Assert.Contains("東軍の行動開始。", Play.Plain(Play.Text("CameraCanvas/MessagePanel/MessageText")));
        Assert.False(end.interactable);  // 東軍 is played by the computer
    }

    // Side dropdown option 0 adds the side to the players; order option 2 (ランダム) draws side 1 or 2.
    [Theory]
    [InlineData(0, 1, 0, new[] { 1 }, 1)]
    [InlineData(0, 0, 2, new[] { 1, 2 }, 0)]
    public void GameStartHandsPlayersAndFirstSideOver(int state1, int state2, int order, int[] players, int first)
    {
        GameHost host = Play.Opening();
        // Setting 0 first means the random-order row only passes if GameStart writes a side of 1
        // or 2 itself.
        GameController.SetStartPlayerState(0);
        host.Execute("select " + Panel + "State1Dropdown " + state1);
        host.Execute("select " + Panel + "State2Dropdown " + state2);
        host.Execute("select " + Panel + "BattleOrderDropdown " + order);
        host.Execute("press " + Panel + "GameStartButton");

        GameController gc = Play.Controller();
        Assert.Equal(players, Play.Get<List<int>>(gc, "_playerStateNo"));
        int start = Play.Get<int>(gc, "_startActionStateNo");
        // A first of 0 marks the random order, where only the range 1 to 2 can be checked.
        if (first == 0)
        {
            Assert.InRange(start, 1, 2);
        }
        else
        {
            Assert.Equal(first, start);
        }
    }

    // Conditions the shipped files lack: none at all, and type 1 with targetNo 0 (every enemy unit).
    [Theory]
    [InlineData("", "敵部隊の全滅")]
    [InlineData("{\"no\":1,\"stateNo\":1,\"type\":1,\"targetNo\":0}", "<color=#FF0000>甲</color>\n・敵部隊全滅")]
    public void VictoryTextDefaults(string condition, string expected)
    {
        GameHost host = Play.Opening();
        // A two-side scenario named 規則 whose victoryConditions array is either empty or holds the
        // one condition passed in.
        File.WriteAllText(Application.dataPath + "/Resources/Scinario/zz_rule.scsin",
            "{\"scinarioName\":\"規則\",\"states\":[{\"stateNo\":1,\"stateName\":\"甲\",\"stateColor\":\"#ff0000\"},"
            + "{\"stateNo\":2,\"stateName\":\"乙\",\"stateColor\":\"#0000ff\"}],\"victoryConditions\":[" + condition + "]}");
        // The scene is reloaded after the file is written so that the dropdown is rebuilt with 規則
        // among its options.
        SceneManager.LoadScene("OpningScene");
        Engine.Step();
        Engine.Step();
        host.Execute("select " + Panel + "ScinarioDropdown " + Options("ScinarioDropdown").IndexOf("規則"));
        // Traced from the rows: with no conditions the text is the bare 敵部隊の全滅 without a side
        // name. With type 1 and target 0 it is side 1's tagged name and "\n・敵部隊全滅", with nothing
        // at all for side 2.
        Assert.Equal(expected, Play.Text(Victory));
    }

    /// <summary>
    /// For 川の渡し the expected victory text is
    /// "&lt;color=#FF0000&gt;南軍&lt;/color&gt;\n・北軍本陣の破壊\n・目標地点（7,0）への到達\n&lt;color=#0000FF&gt;北軍&lt;/color&gt;\n・南軍本隊部隊の壊滅".
    /// </summary>
    private static void AssertShows(string scinario)
    {
        string[] s = _shown[scinario];
        string side1 = "<color=#FF0000>" + s[0] + "</color>";
        string side2 = "<color=#0000FF>" + s[1] + "</color>";
        Assert.Equal(side1, Play.Text(Panel + "State1Text"));
        Assert.Equal(side2, Play.Text(Panel + "State2Text"));
        Assert.Equal(side1 + s[2] + "\n" + side2 + s[3], Play.Text(Victory));
        Assert.Equal(new[] { side1, side2, "ランダム" }, Options("BattleOrderDropdown"));
    }

    private static Dropdown Drop(string name)
    {
        return GameHost.FindPath(Panel + name).GetComponent<Dropdown>();
    }

    private static List<string> Options(string name)
    {
        // Returns the option captions in dropdown order, which matches the index used by "select".
        return Drop(name).options.Select(o => o.text).ToList();
    }
}

public class MessageViewTests
{
    [Fact]
    public void PutMessageWritesIntoTheMessageView()
    {
        Engine.Reset();
        // A ScrollRect named MessageView whose content holds a single Text, the hierarchy
        // PutMessage is expected to write into.
        GameObject view = new GameObject("MessageView", typeof(ScrollRect));
        GameObject content = new GameObject("Content", typeof(RectTransform));
        content.transform.SetParent(view.transform, false);
        Text text = new GameObject("Text", typeof(Text)).GetComponent<Text>();
        text.transform.SetParent(content.transform, false);
        view.GetComponent<ScrollRect>().content = (RectTransform)content.transform;

        // A list is joined with "\n", a single string replaces the whole text, and an empty list
        // leaves "", so no call appends to earlier output.
        Dummy_GameCommon.PutMessage(new List<string> { "一", "二", "三" });
        Assert.Equal("一\n二\n三", text.text);
        Dummy_GameCommon.PutMessage("四");
        Assert.Equal("四", text.text);
        Dummy_GameCommon.PutMessage(new List<string>());
        Assert.Equal("", text.text);
    }
}
