/*
 * Drives a battle through GameHost text commands and checks that the system menu's save and load
 * bring the game back. Each test changes the game, saves, and records a Snapshot. The Snapshot is
 * one text line per turn, tile, side, structure and unit, including what the status panels show
 * and each unit's missions. The test then changes the game further, loads, and compares a fresh
 * Snapshot with the recorded one, so any value the loader misses shows up as a differing line.
 * Menu and SaveLoadEnabled reach the menu buttons by their scene paths.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class SaveLoadTests
{
    /// <summary>
    /// Both saving tests write through the menu to this one file under Application.dataPath; the
    /// first test checks it exists after saving.
    /// </summary>
    private static string SavePath => Application.dataPath + "/Resources/Scinario/save/savedata.dat";

    [Fact]
    public void LoadBringsBackTheSavedBattle()
    {
        // The rider's move and both damages come before the save, so the saved state holds a moved
        // unit with spent points, a damaged unit and a damaged structure, each of which the later
        // steps change.
        GameHost host = Play.Battle();
        EndTurn(host);                      // 西軍 (side 2) acts
        host.Execute("click 2 3");          // 西軍騎馬隊 (no 12)
        host.Execute("press CameraCanvas/CommandPanel/MoveButton");
        host.Execute("click 4 3");
        // Waits out the move so the position and points asserted next are final.
        host.Execute("wait 3");
        Unit rider = UnitNo(12);
        Assert.Equal(4, rider.GetOnMap().GetFieldPosX());
        Assert.True(rider.GetNowActionPoint() < rider.GetActionPoint());
        UnitNo(11).ReceiveDamage(50);
        Play.Field().GetStructureByNo(1).ReceiveDamage(100);
        Menu(host, "SystemSaveButton");
        Assert.True(File.Exists(SavePath));
        string saved = Snapshot();

        // Next turn (side 2's points reset), unit 11 and structure 1 destroyed, the field removed.
        EndTurn(host);
        UnitNo(11).ReceiveDamage(1000);
        Play.Field().GetStructureByNo(1).ReceiveDamage(1000);
        // The 3.1 s wait outlasts the 2 s and 3 s removal of destroyed objects, so the loader has
        // to recreate them, not merely restore their values.
        host.Execute("wait 3.1");
        host.Execute("press CameraCanvas/Test2Button");
        // Guards against a load that does nothing: without a real difference here the final
        // equality would pass trivially.
        Assert.NotEqual(saved, Snapshot());

        Menu(host, "SystemLoadButton");
        Assert.Equal(saved, Snapshot());
    }

    [Fact]
    public void DestroyedUnitAndStructureStayDestroyedAfterLoad()
    {
        GameHost host = Play.Battle();
        UnitNo(4).ReceiveDamage(1000);                         // 東軍弓隊 on (10,5)
        Play.Field().GetStructureByNo(5).ReceiveDamage(1000);  // 西軍旗 on (0,1)
        host.Execute("wait 3.1");                              // objects go after 2 s and 3 s
        Menu(host, "SystemSaveButton");
        // Taken after the removal, so the saved state records both pieces as gone and a load must
        // not bring them back.
        string saved = Snapshot();
        host.Execute("press CameraCanvas/Test2Button");

        Menu(host, "SystemLoadButton");
        Assert.Equal(saved, Snapshot());
        // Beyond the snapshot, checks that the unit's old tile (10,5) is free and that no
        // structure is left on (0,1).
        Assert.False(UnitNo(4).IsAlive());
        Assert.False(Play.Controller().IsExistsUnit(10, 5));
        Assert.Empty(Play.Field().GetStructuresOnPos(0, 1));
    }

    [Fact]
    public void SaveAndLoadAreDisabledInTheOpeningAndOnTheComputersTurn()
    {
        // The 2.5 s and 0.6 s waits bracket the start of side 1's turn: before it both buttons are
        // off, just after it both are on.
        GameHost host = Play.Opening();
        host.Execute("select OpningCanvas/OpningPanel/ScinarioPanel/State2Dropdown 1");
        host.Execute("press OpningCanvas/OpningPanel/ScinarioPanel/GameStartButton");
        host.Execute("wait 2.5");
        Assert.Equal(new[] { false, false }, SaveLoadEnabled());
        host.Execute("wait 0.6");
        Assert.Equal(new[] { true, true }, SaveLoadEnabled());  // side 1, the player, acts
        EndTurn(host);
        Assert.Equal(new[] { false, false }, SaveLoadEnabled());
    }

    /// <summary>
    /// Opens the system menu if it is closed and presses one of its buttons.
    /// </summary>
    private static string Menu(GameHost host, string button)
    {
        // SystemMenuButton toggles the panel, as the screen tests show, so it is pressed only when
        // the panel is closed; pressing it on an open panel would close it before the button
        // press.
        if (!GameHost.FindPath("CameraCanvas/SystemMenuPanel").gameObject.activeSelf)
        {
            host.Execute("press CameraCanvas/SystemMenuButton");
        }
        // Returns host.Execute's result; every caller here ignores it.
        return host.Execute("press CameraCanvas/SystemMenuPanel/" + button);
    }

    /// <summary>
    /// The result lists save then load, matching the expected two-element arrays.
    /// </summary>
    private static bool[] SaveLoadEnabled()
    {
        return new[] { "SystemSaveButton", "SystemLoadButton" }
            .Select(b => GameHost.FindPath("CameraCanvas/SystemMenuPanel/" + b).GetComponent<Button>().interactable).ToArray();
    }

    /// <summary>
    /// Whose turn, the field, sides, structures and units with what their status panels show and
    /// their missions.
    /// </summary>
    private static string Snapshot()
    {
        GameController gc = Play.Controller();
        FieldManager fm = Play.Field();
        // Play.Get reads the controller's fields by name; the turn line is the number in
        // _nowInActionStateNo.
        StringBuilder sb = new StringBuilder("turn " + Play.Get<int>(gc, "_nowInActionStateNo") + "\n");
        // Tiles are written in GetMaps order, so the comparison also catches tiles coming back in
        // a different order.
        foreach (MapChip m in fm.GetMaps())
        {
            sb.Append($"tile {m.GetFieldPosX()},{m.GetFieldPosZ()} {m.GetAltitude()} {m.GetTerrainType()} {m.GetNaturalObject()} {m != null}\n");
        }
        foreach (State s in Play.Get<List<State>>(gc, "_states"))
        {
            sb.Append($"side {s.GetStateNo()} {s.GetStateName()} {s.GetColor()}\n");
        }
        foreach (Structure s in fm.GetStructures())
        {
            // Shown gives "-" when the status canvas is absent, so a structure that lost its panel
            // differs from one whose text changed.
            sb.Append($"structure {s.GetNo()} {s.GetNowEndurance()} {s.IsAlive()} {s != null} {Shown(s, "StructureStatusCanvas(Clone)/StructureStatusPanel/EnduranceText")}\n");
        }
        foreach (Unit u in Play.Get<List<Unit>>(gc, "_units"))
        {
            // Missions are written as no:type@x,z joined by spaces, so a lost, reordered or
            // retargeted mission changes the line.
            sb.Append($"unit {u.GetNo()} {u.GetOnMap().GetFieldPosX()},{u.GetOnMap().GetFieldPosZ()} {u.GetNowActionPoint()} {u.GetNowEndurance()} {u.IsAlive()} {u != null}"
                + $" {Shown(u, "UnitStatusCanvas(Clone)/UnitStatusPanel/ActionPointText")} {Shown(u, "UnitStatusCanvas(Clone)/UnitStatusPanel/EnduranceText")}"
                + $" {string.Join(" ", u.GetUnitMissions().Select(um => um.GetNo() + ":" + um.GetMissionType() + "@" + um.GetTargetPosX() + "," + um.GetTargetPosZ()))}\n");
        }
        return sb.ToString();
    }

    private static string Shown(Component c, string path)
    {
        // A null component, or a destroyed Unity object, which compares equal to null, yields "-"
        // instead of throwing.
        Transform t = c != null ? c.transform.Find(path) : null;
        return t == null ? "-" : t.GetComponent<Text>().text;
    }
}
