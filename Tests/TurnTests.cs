/*
 * Covers the turn cycle: ending a side's turn, the computer side planning and acting unit by unit,
 * single plans, wait-mission obedience, and victory. Tests either send GameHost commands or step
 * frames through RunUntil. Plan sets _selectedUnit before calling DoNonPlayerUnitActionStart,
 * because the plan is made for the selected unit. Mission replaces a unit's missions with exactly
 * one. AssertRouteToward walks a planned path and checks each step. Action kinds 10, 20, 30 and 40
 * are checked as hold, move, attack a unit and attack a structure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MapEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameConst;
using static Play;

/// <summary>
/// End of turn, the computer side, victory.
/// </summary>
public class TurnTests
{
    private static bool EndButtonOn() => GameHost.FindPath("CameraCanvas/StateActionEndButton").GetComponent<Button>().interactable;

    private static MapChip Tile(int x, int z) => Play.Field().GetMapByPos(x, z);

    /// <summary>
    /// Moves the unit to the tile and keeps the direction it faces.
    /// </summary>
    private static void Place(Unit unit, int x, int z) => unit.MoveMap(Tile(x, z), unit.GetDirection());

    // Runs frames (at most `seconds`) until `done`; fails on a script exception.
    private static int RunUntil(Func<bool> done, float seconds, Action eachFrame = null)
    {
        // Console output is captured so that any "[Exception]" logged during a frame fails the
        // test at once; the finally block restores the console even when an assertion throws.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // Frames are 0.02 s, so 200 s allows up to 10000 frames. The count starts at 1, so a
            // return of 150 means done after exactly 3 s.
            for (int frame = 1; frame <= seconds / 0.02f; frame++)
            {
                Engine.Step();
                eachFrame?.Invoke();
                // The whole log is checked after every frame, including exceptions logged before
                // done() turns true.
                Assert.DoesNotContain("[Exception]", log.ToString());
                if (done())
                {
                    return frame;
                }
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        // Reached only when done() never held; unlike an assert, it names the time limit.
        throw new Xunit.Sdk.XunitException("not done within " + seconds + " s");
    }

    // ---------- End of turn ----------

    [Theory]
    [InlineData(1, "東軍", "西軍")]
    [InlineData(2, "西軍", "東軍")]
    public void EndOfTurnAsksThenHandsOverAndCountsTurnsFromTheFirstSide(int first, string firstName, string secondName)
    {
        // The spent unit belongs to the side that starts, unit 1 for side 1 or unit 11 for side 2.
        GameHost host = Play.Battle(startState: first);
        Unit spent = UnitNo(first == 1 ? 1 : 11);
        // Spending 5 points shows that cancelling keeps them spent, while handing over gives them
        // back.
        spent.SpendActionPoint(5);

        host.Execute("press CameraCanvas/StateActionEndButton");
        Assert.True(Active("CameraCanvas/DialogOkCancelPanel"));
        Assert.Contains(firstName + "</color>の行動を終了します。", Play.Text("CameraCanvas/DialogOkCancelPanel/MessageText"));
        host.Execute("press CameraCanvas/DialogOkCancelPanel/CancelButton");
        Assert.False(Active("CameraCanvas/DialogOkCancelPanel"));
        Assert.Equal("1 ターン：" + firstName, Play.Text("CameraCanvas/StateInfoPanel/NowActionStateText"));
        Assert.Equal(spent.GetActionPoint() - 5, spent.GetNowActionPoint());

        EndTurn(host);
        Assert.False(Active("CameraCanvas/DialogOkCancelPanel"));
        Assert.Equal("1 ターン：" + secondName, Play.Text("CameraCanvas/StateInfoPanel/NowActionStateText"));
        Assert.Equal(spent.GetActionPoint(), spent.GetNowActionPoint());
        Assert.True(EndButtonOn());
        // The unit list now holds the new side's six units only, each name starting with that
        // side's name.
        string[] list = GameHost.FindPath(Content).Cast<Transform>().Select(t => t.Find("UnitNameText").GetComponent<Text>().text).ToArray();
        Assert.Equal(6, list.Length);
        Assert.All(list, name => Assert.StartsWith(secondName, name));
        // The newest message is on the first line: the start of the new side above the end of the
        // old one.
        string[] lines = Play.Text("CameraCanvas/MessagePanel/MessageText").Split('\n');
        Assert.Contains(secondName + "</color>の行動開始。", lines[0]);
        Assert.Contains(firstName + "</color>の行動終了。", lines[1]);

        // back to the side that started: the turn is counted
        EndTurn(host);
        Assert.Equal("2 ターン：" + firstName, Play.Text("CameraCanvas/StateInfoPanel/NowActionStateText"));
    }

    // ---------- Computer side ----------

    [Fact]
    public void ComputerSidePlansEachUnitByItsMissionThenAsksToHandOver()
    {
        GameHost host = Play.Battle("00_Default.scsin", 1, 1);
        GameController gc = Play.Controller();
        Transform cam = Camera.main.transform;
        // Starting tiles of the computer's units 11 to 16, for comparing positions after they act.
        Dictionary<int, MapChip> from = Enumerable.Range(11, 6).ToDictionary(no => no, no => UnitNo(no).GetOnMap());
        Dictionary<int, int> kinds = new Dictionary<int, int>();

        EndTurn(host);
        Assert.False(EndButtonOn());
        // Each frame, records the action kind of a unit the first time it acts with a plan. At
        // that moment the camera must be 80 units back from the unit's starting tile.
        RunUntil(() => Active("CameraCanvas/DialogOkPanel"), 200f, () =>
        {
            Unit acting = Play.Get<Unit>(gc, "_selectedUnit");
            if (acting != null && acting.GetActionPurpose() != null && !kinds.ContainsKey(acting.GetNo()))
            {
                kinds[acting.GetNo()] = acting.GetActionPurpose().GetActionKind();
                // the view follows the acting unit: its tile point - forward * 80
                Assert.True(Vector3.Distance(from[acting.GetNo()].GetMyPoint() - cam.forward * 80f, cam.position) < 0.01f);
            }
        });

        // 11 defends 16 next to it, enemies far: holds; 12 attacks unit 6, far: moves; 13 defends
        // structure 1, two tiles off: moves; 14 moves to (4,2); 15 and 16 wait (obedience 2 and 5).
        Assert.Equal(new Dictionary<int, int> { [11] = 10, [12] = 20, [13] = 20, [14] = 20, [15] = 10, [16] = 10 }, kinds);
        // Units that planned to hold are still on their starting tiles.
        foreach (int no in new[] { 11, 15, 16 })
        {
            Assert.Same(from[no], UnitNo(no).GetOnMap());
        }
        // The movers ended nearer their goals than they started: unit 14 nearer (4,2) and unit 12
        // nearer unit 6.
        Assert.True(GameUtility.GetMapDistance(UnitNo(14).GetOnMap(), Tile(4, 2)) < GameUtility.GetMapDistance(from[14], Tile(4, 2)));
        Assert.True(GameUtility.GetMapDistance(UnitNo(12).GetOnMap(), UnitNo(6).GetOnMap()) < GameUtility.GetMapDistance(from[12], UnitNo(6).GetOnMap()));

        string message = Play.Text("CameraCanvas/DialogOkPanel/MessageText");
        Assert.Contains("西軍</color>の行動終了。", message);
        Assert.Contains("東軍</color> の行動開始。", message);
        // OK hands over to side 1's turn 2, enables the end button again and restores every
        // computer unit's points.
        host.Execute("press CameraCanvas/DialogOkPanel/OkButton");
        Assert.Equal("2 ターン：東軍", Play.Text("CameraCanvas/StateInfoPanel/NowActionStateText"));
        Assert.True(EndButtonOn());
        Assert.All(Enumerable.Range(11, 6).Select(UnitNo), u => Assert.Equal(u.GetActionPoint(), u.GetNowActionPoint()));
    }

    [Fact]
    public void WithoutConfirmationTheComputerHandsOverThreeSecondsAfterItsLastUnit()
    {
        GameHost host = Play.Battle("00_Default.scsin", 1, 1);
        GameController gc = Play.Controller();
        // Turns confirmation off, so no dialog is expected before the hand-over.
        host.Execute("press CameraCanvas/ConfirmTurnChangeButton");
        EndTurn(host);

        // all units done: queue empty, no acting unit, idling for the hand-over
        RunUntil(() => Play.Get<int>(gc, "_mode") == 2 && Play.Get<int>(gc, "_modeLevel1") == 0
            && Play.Get<List<Unit>>(gc, "_nonPlayerUnits").Count == 0 && Play.Get<Unit>(gc, "_selectedUnit") == null, 200f);
        int handOver = RunUntil(() => Play.Text("CameraCanvas/StateInfoPanel/NowActionStateText") == "2 ターン：東軍", 10f,
            () => Assert.False(Active("CameraCanvas/DialogOkPanel")));
        // The range 149 to 151 allows one frame either way.
        Assert.InRange(handOver, 149, 151); // DelayMethod(3f) = 150 frames of 0.02 s
        Assert.True(EndButtonOn());
    }

    // The plan of one computer unit, as NonPlayerAction starts it (the unit is the selected one).
    private static ActionPurpose Plan(Unit me)
    {
        GameController gc = Play.Controller();
        // The plan is made for the selected unit, so the unit is selected first.
        Play.Set(gc, "_selectedUnit", me);
        Play.Call(gc, "DoNonPlayerUnitActionStart", me, Play.Field());
        return me.GetActionPurpose();
    }

    private static void Mission(Unit unit, int type, int targetType, int targetNo, int x = -1, int z = -1, int obey = 3, bool attackNear = true)
    {
        // Numbered 1; the missions the unit had before are cleared first.
        UnitMission um = new UnitMission();
        um.SetMission(1, type, targetType, targetNo, x, z, obey, 1, attackNear);
        unit.ClearUnitMissions();
        unit.AddMission(um);
    }

    // A walkable route: each step a free, reachable neighbour of the last, ending nearer the goal.
    private static void AssertRouteToward(Unit me, ActionPurpose ap, MapChip goal)
    {
        // Starts from the unit's own tile, so the first step must be a neighbour of it.
        MapChip prev = me.GetOnMap();
        Assert.NotEmpty(ap.GetNowMoveRoutes());
        foreach (MapChip step in ap.GetNowMoveRoutes())
        {
            Assert.Equal(1, GameUtility.GetMapDistance(prev, step));
            Assert.True(step._workCanMove);
            Assert.False(Play.Controller().IsExistsUnit(step.GetFieldPosX(), step.GetFieldPosZ()));
            prev = step;
        }
        // Only the last step is compared with the goal; the steps in between may wander.
        Assert.True(GameUtility.GetMapDistance(prev, goal) < GameUtility.GetMapDistance(me.GetOnMap(), goal));
    }

    [Theory]
    [InlineData("attack unit in reach")]
    [InlineData("attack unit far")]
    [InlineData("attack structure in reach")]
    [InlineData("move")]
    [InlineData("move done: next mission")]
    [InlineData("defend: enemy at the post")]
    [InlineData("defend: away from the post")]
    [InlineData("none: nearest unit")]
    [InlineData("none: structure nearer")]
    public void ComputerUnitPlansByMissionOrNearestTarget(string setup)
    {
        Play.Battle(); // both sides players: nothing plans on its own
        Unit target = UnitNo(6);
        switch (setup)
        {
            case "attack unit in reach":
                Place(target, 3, 3); // a neighbour of 12 at (2,3)
                // In reach, unit 12 plans an attack (kind 30) on unit 6.
                Assert.Equal(30, Plan(UnitNo(12)).GetActionKind());
                Assert.Same(target, UnitNo(12).GetActionPurpose().GetAttackTargetUnit());
                break;
            case "attack unit far":
                ActionPurpose far = Plan(UnitNo(12)); // 12 at (2,3) against 6 at (11,3)
                Assert.Equal(20, far.GetActionKind());
                Assert.Same(target, far.GetAttackTargetUnit());
                AssertRouteToward(UnitNo(12), far, target.GetOnMap());
                break;
            case "attack structure in reach":
                // Gives unit 15 a mission aimed at structure 6, so the structure is the plan's
                // target.
                Mission(UnitNo(15), 2, 2, 6);
                Place(UnitNo(15), 10, 1); // next to structure 6 (flag at (11,1))
                ActionPurpose hit = Plan(UnitNo(15));
                Assert.Equal(40, hit.GetActionKind());
                Assert.Same(Play.Field().GetStructureByNo(6), hit.GetAttackTargetStructure());
                // The attack aims at the flag's tile, not at the tile the unit stands on.
                Assert.Same(Tile(11, 1), hit.GetAttackTargetMap());
                break;
            case "move":
                ActionPurpose move = Plan(UnitNo(14)); // 14 at (3,5) moves to (4,2)
                Assert.Equal(20, move.GetActionKind());
                AssertRouteToward(UnitNo(14), move, Tile(4, 2));
                break;
            case "move done: next mission":
                Place(UnitNo(14), 4, 2); // on its goal: the move mission ends, the wait one follows
                Assert.Equal(10, Plan(UnitNo(14)).GetActionKind());
                // Single also proves the move mission was removed, leaving only the wait mission
                // (type 1).
                Assert.Equal(1, Assert.Single(UnitNo(14).GetUnitMissions()).GetMissionType());
                break;
            case "defend: enemy at the post":
                Place(UnitNo(12), 6, 6);
                Place(UnitNo(3), 2, 3); // next to 11 at (2,4) and to its post, unit 16 at (1,3)
                ActionPurpose defend = Plan(UnitNo(11));
                Assert.Equal(30, defend.GetActionKind());
                Assert.Same(UnitNo(3), defend.GetAttackTargetUnit());
                break;
            case "defend: away from the post":
                Place(UnitNo(11), 6, 5);
                ActionPurpose back = Plan(UnitNo(11));
                Assert.Equal(20, back.GetActionKind());
                AssertRouteToward(UnitNo(11), back, UnitNo(16).GetOnMap());
                break;
            case "none: nearest unit":
                // With no mission, the nearest target decides what unit 12 attacks.
                UnitNo(12).ClearUnitMissions();
                Place(UnitNo(12), 7, 4); // next to unit 3 at (8,4); the nearest structure is 3 tiles off
                ActionPurpose near = Plan(UnitNo(12));
                Assert.Equal(30, near.GetActionKind());
                Assert.Same(UnitNo(3), near.GetAttackTargetUnit());
                break;
            case "none: structure nearer":
                UnitNo(13).ClearUnitMissions();
                Place(UnitNo(13), 11, 0); // the flag (11,1) is 1 tile off, the nearest unit 3
                ActionPurpose flag = Plan(UnitNo(13));
                Assert.Equal(40, flag.GetActionKind());
                Assert.Same(Play.Field().GetStructureByNo(6), flag.GetAttackTargetStructure());
                break;
        }
    }

    [Fact]
    public void WaitMissionObedienceDropsByAtMostTheDecreaseAndEndsBelowZero()
    {
        UnitMission um = new UnitMission();
        // Obedience 4 and decrease 2. If every drop is the full 2, the levels run 4, 2, 0, -2, and
        // the mission stops being effective at the third call. After that the level no longer
        // changes.
        um.SetMission(1, 1, 0, -1, -1, -1, 4, 2, false);
        for (int i = 0; i < 20; i++)
        {
            int before = um.GetObeyLevel();
            bool wasEffective = um.IsEffective();
            bool effective = um.IsEffectiveWithDecreaseObey();
            Assert.InRange(before - um.GetObeyLevel(), 0, wasEffective ? 2 : 0);
            Assert.Equal(um.GetObeyLevel() >= 0, effective);
        }

        // in play: a wait mission whose obedience falls below 0 is dropped, one at 0 that cannot
        // decrease is kept
        Play.Battle();
        Unit waiting = UnitNo(16);
        Mission(waiting, 1, 0, -1, obey: -1);
        // Called directly, the update removes a mission whose obedience is already -1.
        Play.Call(Play.Controller(), "UpdateEffectiveMissionCount", waiting, Play.Get<List<Unit>>(Play.Controller(), "_units"), Play.Field().GetStructuresForAttack());
        Assert.Empty(waiting.GetUnitMissions());
        Mission(waiting, 1, 0, -1, obey: 0);
        // With decrease 0 the level stays at 0, so the mission stays effective: the unit plans to
        // hold and keeps its mission.
        waiting.GetNowUnitMission().SetDecreaseObey(0);
        Assert.Equal(10, Plan(waiting).GetActionKind());
        Assert.Single(waiting.GetUnitMissions());
    }

    // On a field of its own, the computer's unit 11 at (1,1) plans by the nearest target: the
    // player's unit at (0,1) next to it (kind 30), or the player's base there with the unit far off (kind 40).
    // The seed makes the unit pick the attack type given.
    [Theory]
    [InlineData(false, ACTION_ATTACK_TYPE_NORMAL, 1)]
    [InlineData(false, ACTION_ATTACK_TYPE_ALLOUT, 3)]
    [InlineData(true, ACTION_ATTACK_TYPE_NORMAL, 1)]
    public void ComputerUnitAttacksTheUnitOrStructureNextToIt(bool structure, int attackType, int seed)
    {
        ScinarioModel m = Flat(5, 3);
        AddUnit(m, 1, 1, BRANCH_OF_ARMY_SPEAR, structure ? 4 : 0, structure ? 2 : 1);
        AddUnit(m, 11, 2, BRANCH_OF_ARMY_NOTHING, 1, 1);
        if (structure)
        {
            AddStructure(m, 1, 501, 1, 0, 1, 0, false, endurance: 1000);
        }
        // Built from the small model, with the same trailing Battle arguments that give side 2 to
        // the computer in the other tests here.
        GameHost host = Play.Battle(m, 1, 1);
        Structure camp = Play.Field().GetStructureByNo(1);
        Func<int> endurance = () => structure ? camp.GetNowEndurance() : UnitNo(1).GetNowEndurance();
        int before = endurance();

        // Seeding Unity's random generator before the turn makes the choice of attack type
        // repeatable.
        UnityEngine.Random.InitState(seed);
        EndTurn(host);
        host.Execute("wait 6");
        // Captures the damage number from the message, so the endurance drop can be checked
        // against it.
        Match hit = Regex.Match(Play.Text("CameraCanvas/MessagePanel/MessageText"), ">" + (structure ? "陣1" : "隊1") + "</color>に(\\d+)のダメージ！");
        Assert.True(hit.Success);
        Assert.True(Active("CameraCanvas/DialogOkPanel"));
        int damage = int.Parse(hit.Groups[1].Value);
        Assert.Equal(before - damage, endurance());
        // KeepingActionTime is spent once; an all-out attack spends the rest after its damage,
        // which the 11 points left raise by 11 / 5 = 2: (5 + 5 - 3) * 10 * (0.5-1.5 + 2).
        Unit attacker = UnitNo(11);
        Assert.Equal(attackType, attacker.GetAttackType());
        // A normal attack leaves 16 - 5 = 11 points; an all-out attack leaves none.
        Assert.Equal(attackType == ACTION_ATTACK_TYPE_ALLOUT ? 0 : 16 - 5, attacker.GetNowActionPoint());
        if (attackType == ACTION_ATTACK_TYPE_ALLOUT)
        {
            // The base is (5 + 5 - 3) * 10 = 70; multipliers 2.5 to 3.5 give 175 to 245.
            Assert.InRange(damage, 175, 245);
        }
    }

    // ---------- Victory ----------

    // The player's unit 1 at (1,1) attacks unit 11 (endurance 1) at (2,1): the last unit of its
    // side, or the target of a type-1 condition with unit 12 left.
    [Theory]
    [InlineData("side wiped out", "西軍全滅！\n東軍の勝利！\n")]
    [InlineData("target unit", "隊11を撃破した。\n東軍の勝利！")]
    public void VictoryShowsTheResultAndStopsPlay(string how, string result)
    {
        ScinarioModel m = Flat(4, 3);
        AddUnit(m, 1, 1, BRANCH_OF_ARMY_SPEAR, 1, 1);
        AddUnit(m, 11, 2, BRANCH_OF_ARMY_NOTHING, 2, 1, endurance: 1);
        if (how == "target unit")
        {
            AddUnit(m, 12, 2, BRANCH_OF_ARMY_NOTHING, 3, 2);
            // A type-1 condition for side 1 that targets unit 11, so destroying it wins even
            // though unit 12 remains.
            m.victoryConditions.Add(new VictoryConditionModel { no = 1, stateNo = 1, type = 1, target = 1, targetNo = 11, message = "隊11を撃破した。" });
        }
        GameHost host = Play.Battle(m);
        GameController gc = Play.Controller();
        // Unit 1 attacks the unit next to it, which has endurance 1 and is destroyed.
        host.Execute("click 1 1");
        host.Execute("press CameraCanvas/CommandPanel/AttackButton");
        host.Execute("click 2 1");
        host.Execute("wait 2.5");

        // After 2.5 s the message panel reports the end of the game and the destroyed unit.
        Assert.Contains("ゲーム終了。\n<color=#7D7DFF>隊11</color>壊滅！", Play.Text("CameraCanvas/MessagePanel/MessageText"));
        // After 4.1 s more the result dialog is open and the end dialog is not.
        host.Execute("wait 4.1");
        Assert.True(Active("MaskCanvas/ResultDialogPanel"));
        Assert.False(Active("MaskCanvas/SystemEndDialogPanel"));
        Assert.Equal(result, Plain(Play.Text("MaskCanvas/ResultDialogPanel/MessageText")));
        // _mode -1 marks play as stopped.
        Assert.Equal(-1, Play.Get<int>(gc, "_mode"));

        host.Execute("click 1 1"); // an own unit with points left: no longer selectable
        Assert.False(Active("CameraCanvas/CommandPanel"));
    }
}
