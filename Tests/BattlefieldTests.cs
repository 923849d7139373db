/*
 * Exercises the battle screen through GameHost commands and the Play helpers. Each test either
 * starts the default scenario with Play.Battle or builds a small ScinarioModel with Flat, AddUnit
 * and AddStructure and starts it with Battle. It then clicks, presses and waits, and checks texts
 * found by GameHost.FindPath, the tiles' work flags, unit and structure state, and the message
 * text. Private fields and methods are reached through Play.Get and Play.Call. Damage checks
 * accept any value Rolls lists, because the random factor cannot be predicted. Console swaps
 * Console.Out to capture what the game logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MapEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameConst;
using static Play;

/// <summary>
/// The battle screen through the host, and the FieldManager/MapChip rules it rests on.
/// Expected values come from GameConst and GameController's private constants
/// (KeepingActionTime 5, ChargeApCost 8, CertainDamageValue 5, ChargeProbability 20, ChargeSuccessRateAttackAmp 2).
/// </summary>
public class BattlefieldTests
{
    /// <summary>
    /// Path prefixes for the command buttons, the selected-unit panel and the hovered-tile panel
    /// under CameraCanvas.
    /// </summary>
    private const string Cmd = "CameraCanvas/CommandPanel/";
    private const string Info = "CameraCanvas/UnitInfoPanel/";
    private const string FieldInfo = "CameraCanvas/FieldInfoPanel/";

    [Fact]
    public void SetupBuildsTheBattlefieldAndTheFirstSideActsAfterThreeSeconds()
    {
        // Starting the battle with 2.9 s elapsed lets the checks below see the state just before
        // the first side may act.
        Begin(Play.Opening(), "00_Default.scsin", 1, new int[0], 2.9f);
        // Reads the same scenario file again, under the data path Scenes.Register set, to get the
        // expected counts and names.
        ScinarioModel model = new ScinarioManager().GetScinarioDataFromFile(Application.dataPath + "/Resources/Scinario/00_Default.scsin");
        Assert.False(Button("CameraCanvas/StateActionEndButton").interactable);

        FieldManager field = Play.Field();
        // Every tile slot holds a chip, and the scene holds exactly width × height MapChip
        // objects, so no extra chips were created.
        Assert.Equal(model.fieldWidth * model.fieldHeight, field.GetMaps().Cast<MapChip>().Count(m => m != null));
        Assert.Equal(model.fieldWidth * model.fieldHeight, Engine.SceneObjects().Count(o => o.GetComponent<MapChip>() != null));
        Color red = GameUtility.GetColorByRGB("#ff0000"), blue = GameUtility.GetColorByRGB("#0000ff");
        Assert.Equal(model.structures.Count, field.GetStructures().Count);
        foreach (Structure s in field.GetStructures())
        {
            // Side 1 is expected in red and any other side in blue, both for structure name frames
            // and for 8xx flags.
            Color color = s.GetState().GetStateNo() == 1 ? red : blue;
            Transform canvas = s.transform.Find("StructureStatusCanvas(Clone)/StructureStatusPanel");
            // 7xx fences are no attack target and get no status panel
            Assert.Equal(s.GetModelNo() / 100 != 7, canvas != null);
            if (canvas != null)
            {
                Assert.Equal(s.GetStructureName(), canvas.Find("StructureNameFrame/StructureNameText").GetComponent<Text>().text);
                Assert.Equal(color, canvas.Find("StructureNameFrame").GetComponent<Image>().color);
            }
            if (s.GetModelNo() / 100 == 8)
            {
                Assert.Equal(color, s.transform.Find("Flag").GetComponent<Renderer>().material.color);
            }
        }
        List<Unit> units = Units();
        // Units must come out in scenario order, compared name by name.
        Assert.Equal(model.units.Select(u => u.name), units.Select(u => u.GetUnitName()));
        foreach (Unit u in units)
        {
            Transform frame = u.transform.Find("UnitStatusCanvas(Clone)/UnitStatusPanel/UnitNameFrame");
            Assert.Equal(u.GetUnitName(), frame.Find("UnitNameText").GetComponent<Text>().text);
            Assert.Equal(u.GetStateNo() == 1 ? red : blue, frame.GetComponent<Image>().color);
            // Each unit stands exactly on its tile's place point.
            Assert.Equal(u.GetOnMap().GetPlacePoint(), u.transform.position);
        }

        Assert.Equal("1 ターン：東軍", Play.Text("CameraCanvas/StateInfoPanel/NowActionStateText"));
        Assert.Equal(red, GameHost.FindPath("CameraCanvas/StateInfoPanel").GetComponent<Image>().color);
        Transform list = GameHost.FindPath("CameraCanvas/StateInfoPanel/ActionUnitInfoPanel/Scroll View/Viewport/Content");
        // The side list holds only side-1 units, each as "name(branch)", in unit order.
        Assert.Equal(units.Where(u => u.GetStateNo() == 1).Select(u => u.GetUnitName() + "(" + u.GetBranchOfArmyName() + ")"),
            list.Cast<Transform>().Select(t => t.Find("UnitNameText").GetComponent<Text>().text));
        Assert.Equal("東軍の行動。", Plain(Play.Text("CameraCanvas/MessagePanel/MessageText")).Trim());

        // MainCameraController.SetDefaultPositionByMapSize with the largest tile indices
        float maxX = (model.fieldWidth - 1) * 4.35f, maxZ = (model.fieldHeight - 1) * 4.35f;
        Vector3 camera = Camera.main.transform.position;
        // Checked to three decimals. For a field 11 wide, maxX = 10 × 4.35 = 43.5, giving x 21.75
        // and z −43.5 × 0.65 − 100 = −128.275.
        Assert.Equal(maxX / 2, camera.x, 3);
        Assert.Equal(maxZ * 0.18f + 110, camera.y, 3);
        Assert.Equal(-maxX * 0.65f - 100, camera.z, 3);

        // 2.9 + 0.2 = 3.1 s passes the three-second mark, after which ending the action and saving
        // are allowed.
        Engine.Run(0.2f);
        Assert.True(Button("CameraCanvas/StateActionEndButton").interactable);
        Assert.True(Button("CameraCanvas/SystemMenuPanel/SystemSaveButton").interactable);
    }

    [Fact]
    public void HoverShowsTileStructuresAndUnit()
    {
        GameHost host = Play.Battle();
        host.Execute("hover 0 4");
        Assert.Equal("平地", Play.Text(FieldInfo + "FieldText"));
        Assert.Equal("位置：(0,4)", Play.Text(FieldInfo + "MapPositionText"));
        Assert.Equal("高度：レベル 2", Play.Text(FieldInfo + "MapAltitudeText"));
        // A tile with one structure fills the six lines with its name, defence, the endurance
        // label and the value, then two blanks.
        Assert.Equal(new[] { "西軍本陣", "防御力：3", "耐久力：", "300/300", "", "" }, StructureTexts());

        // (10,4): two 東軍柵 fences facing 5 and 4, listed per hex side
        host.Execute("hover 10 4");
        Assert.Equal("位置：(10,4)", Play.Text(FieldInfo + "MapPositionText"));
        Assert.Equal(new[] { "　　北:なし", "東北東:なし", "東南東:なし", "　　南:なし", "西南西:東軍柵", "西北西：東軍柵" }, StructureTexts());
        Assert.Equal("", Play.Text(FieldInfo + "UnitNameText"));

        host.Execute("hover 8 4");
        Assert.Equal("草地", Play.Text(FieldInfo + "FieldText"));
        // A tile with no structures clears all six lines.
        Assert.Equal(new[] { "", "", "", "", "", "" }, StructureTexts());
        Assert.Equal("東軍槍隊", Plain(Play.Text(FieldInfo + "UnitNameText")));
        Assert.Equal("所属：東軍", Plain(Play.Text(FieldInfo + "BelongStateText")));
        Assert.Equal("兵種：槍兵", Play.Text(FieldInfo + "BranchOfArmyNameText"));
        Assert.Equal("攻撃/防御：5/5", Play.Text(FieldInfo + "AttackDifenceText"));
        Assert.Equal("耐久力：260/260", Play.Text(FieldInfo + "EnduranceText"));
    }

    [Fact]
    public void ClickingAnOwnUnitSelectsItAndClickingTheFieldCancels()
    {
        GameHost host = Play.Battle();
        // Selecting an own spear unit at 16 points fills the unit panel and enables all four
        // commands.
        host.Execute("click 8 4");
        Assert.Equal("東軍槍隊", Plain(Play.Text(Info + "UnitNameText")));
        Assert.Equal("所属：東軍", Plain(Play.Text(Info + "BelongStateText")));
        Assert.Equal("兵種：槍兵", Play.Text(Info + "BranchOfArmyNameText"));
        Assert.Equal("攻撃/防御：5/5", Play.Text(Info + "AttackDifenceText"));
        Assert.Equal("行動力：16/16", Play.Text(Info + "ActionPointText"));
        Assert.Equal("耐久力：260/260", Play.Text(Info + "EnduranceText"));
        Assert.True(GameHost.FindPath("CameraCanvas/CommandPanel").gameObject.activeSelf);
        Assert.All(new[] { "MoveButton", "AttackButton", "AllOutAttackButton", "ChargeButton" }, b => Assert.True(Button(Cmd + b).interactable));

        // (5,0) holds no unit, so this click clears the panel and hides the commands.
        host.Execute("click 5 0");
        Assert.Equal("", Play.Text(Info + "UnitNameText"));
        Assert.False(GameHost.FindPath("CameraCanvas/CommandPanel").gameObject.activeSelf);

        // another side's unit: its details only
        host.Execute("click 2 4");
        Assert.Equal("西軍足軽隊", Plain(Play.Text(Info + "UnitNameText")));
        Assert.False(GameHost.FindPath("CameraCanvas/CommandPanel").gameObject.activeSelf);
    }

    [Fact]
    public void CommandButtonsFollowActionPointsAndBranch()
    {
        ScinarioModel m = Flat(8, 3);
        // branch, points, attack allowed (>= 5), charge allowed (branch 0-2 and >= 8)
        var cases = new[] { (0, 8, true, true), (1, 7, true, false), (2, 5, true, false), (2, 4, false, false), (3, 16, true, false), (4, 16, true, false) };
        for (int i = 0; i < cases.Length; i++)
        {
            // Unit i + 1 of side 1 stands at (i,0) with the case's branch and points. For case (1,
            // 7): 7 ≥ 5 allows attack, and 7 < 8 forbids charge. For (3, 16), branch 3 forbids
            // charge despite 16 points.
            AddUnit(m, i + 1, 1, cases[i].Item1, i, 0, ap: cases[i].Item2);
        }
        // The enemy unit gives the battle a second side.
        AddUnit(m, 11, 2, 0, 7, 2);
        GameHost host = Battle(m);
        for (int i = 0; i < cases.Length; i++)
        {
            host.Execute("click " + i + " 0");
            Assert.True(Button(Cmd + "MoveButton").interactable);
            Assert.Equal(cases[i].Item3, Button(Cmd + "AttackButton").interactable);
            Assert.Equal(cases[i].Item3, Button(Cmd + "AllOutAttackButton").interactable);
            Assert.Equal(cases[i].Item4, Button(Cmd + "ChargeButton").interactable);
            // (7,1) is empty, so this click cancels the selection before the next unit is clicked.
            host.Execute("click 7 1");
        }
    }

    [Fact]
    public void MoveWalksTheCheapestRouteAndKeepsTheRestOfThePoints()
    {
        GameHost host = Play.Battle();
        Unit spear = UnitAt(8, 4);
        host.Execute("click 8 4");
        host.Execute("press " + Cmd + "MoveButton");
        // via the road (7,3) then plain (6,4): 16 - ROAD 3 - PLAIN 4; via plain (7,4) would leave 8
        int rest = 16 - MOVE_COST_ROAD_SPEAR - MOVE_COST_PLAIN_SPEAR;
        // After Move, reachable tiles carry _workCanMove and the points that would be left on
        // arriving there.
        Assert.True(Map(6, 4)._workCanMove);
        Assert.Equal(rest, Map(6, 4)._workActionPoint);
        host.Execute("click 6 4");
        // The route lists the tiles stepped onto, without the start tile.
        Assert.Equal(new[] { Map(7, 3), Map(6, 4) }, spear.GetActionPurpose().GetNowMoveRoutes());
        // Two seconds give the walk time to finish before position and points are checked.
        host.Execute("wait 2");
        Assert.Same(Map(6, 4), spear.GetOnMap());
        Assert.Equal(Map(6, 4).GetPlacePoint(), spear.transform.position);
        Assert.Equal(rest, spear.GetNowActionPoint());
        // The state panel's points line follows the unit's remaining points.
        Assert.Contains("行動ポイント：" + rest + "/16", host.Execute("show CameraCanvas/StateInfoPanel"));
        // Arriving clears the reachable marks.
        Assert.False(Map(6, 4)._workCanMove);

        // a click out of reach cancels: no move, no points spent
        host.Execute("click 0 0");
        host.Execute("click 6 4");
        host.Execute("press " + Cmd + "MoveButton");
        // (0,7) is out of reach, so clicking it must cancel instead of moving.
        Assert.False(Map(0, 7)._workCanMove);
        host.Execute("click 0 7");
        host.Execute("wait 1");
        Assert.Same(Map(6, 4), spear.GetOnMap());
        Assert.Equal(rest, spear.GetNowActionPoint());
        // The controller's first mode level returns to 0, and no tile keeps a reachable mark.
        Assert.Equal(0, Play.Get<int>(Play.Controller(), "_modeLevel1"));
        Assert.DoesNotContain(Play.Field().GetMaps().Cast<MapChip>(), t => t._workCanMove);
    }

    // GetMoveCost on a column at altitude 1: road, grass, wasteland, bush, forest, river, pond
    // (priced as river), then a forest at altitude 0 (always 4). Each tile keeps the points left.
    [Theory]
    [InlineData(BRANCH_OF_ARMY_NOTHING, MOVE_COST_ROAD_NOTHING, MOVE_COST_GRASS_NOTHING, MOVE_COST_WASTELAND_NOTHING, MOVE_COST_BUSH_NOTHING, MOVE_COST_FOREST_NOTHING, MOVE_COST_RIVER_NOTHING)]
    [InlineData(BRANCH_OF_ARMY_CAVALRY, MOVE_COST_ROAD_CAVALRY, MOVE_COST_GRASS_CAVALRY, MOVE_COST_WASTELAND_CAVALRY, MOVE_COST_BUSH_CAVALRY, MOVE_COST_FOREST_CAVALRY, MOVE_COST_RIVER_CAVALRY)]
    [InlineData(BRANCH_OF_ARMY_SPEAR, MOVE_COST_ROAD_SPEAR, MOVE_COST_GRASS_SPEAR, MOVE_COST_WASTELAND_SPEAR, MOVE_COST_BUSH_SPEAR, MOVE_COST_FOREST_SPEAR, MOVE_COST_RIVER_SPEAR)]
    [InlineData(BRANCH_OF_ARMY_BOW, MOVE_COST_ROAD_BOW, MOVE_COST_GRASS_BOW, MOVE_COST_WASTELAND_BOW, MOVE_COST_BUSH_BOW, MOVE_COST_FOREST_BOW, MOVE_COST_RIVER_BOW)]
    [InlineData(BRANCH_OF_ARMY_ARQUEBUS, MOVE_COST_ROAD_ARQUEBUS, MOVE_COST_GRASS_ARQUEBUS, MOVE_COST_WASTELAND_ARQUEBUS, MOVE_COST_BUSH_ARQUEBUS, MOVE_COST_FOREST_ARQUEBUS, MOVE_COST_RIVER_ARQUEBUS)]
    public void MovePointsLeftAreExactAlongTheRoute(int branch, int road, int grass, int wasteland, int bush, int forest, int river)
    {
        ScinarioModel m = Flat(1, 9);
        // One column, 9 tiles long; entry z sets tile (0,z). The unit starts on (0,0), so costs
        // begin at z = 1.
        string[] terrain = { "0", "7", "0", "0", "0", "0", "5", "9", "0" };
        int[] natural = { 0, 0, 101, 201, 401, 501, 0, 0, 501 };
        for (int z = 0; z < 9; z++)
        {
            Tile(m, 0, z).terrainType = terrain[z];
            Tile(m, 0, z).naturalObject = natural[z];
        }
        Tile(m, 0, 8).altitude = 0;
        // 60 points are enough to walk the whole column for every branch.
        AddUnit(m, 1, 1, branch, 0, 0, ap: 60);
        GameHost host = Battle(m);
        Unit unit = UnitAt(0, 0);
        host.Execute("click 0 0");
        host.Execute("press " + Cmd + "MoveButton");
        int rest = 60;
        // costs[z − 1] is the price of entering tile z, with the river cost used twice for river
        // and pond. The expected remainder at (0,2) is 60 − road − grass.
        int[] costs = { road, grass, wasteland, bush, forest, river, river, 4 };
        for (int z = 1; z < 9; z++)
        {
            rest -= costs[z - 1];
            Assert.Equal(rest, Map(0, z)._workActionPoint);
        }
        host.Execute("click 0 8");
        host.Execute("wait 4");
        Assert.Same(Map(0, 8), unit.GetOnMap());
        Assert.Equal(rest, unit.GetNowActionPoint());
    }

    [Fact]
    public void UnitsNoMoveStructuresAndImpassableHexSidesBlockMovement()
    {
        ScinarioModel m = Flat(5, 5);
        AddUnit(m, 1, 1, BRANCH_OF_ARMY_NOTHING, 2, 2, ap: MOVE_COST_PLAIN_NOTHING); // one step on plain
        AddUnit(m, 2, 1, 0, 2, 1);                          // side 0: own unit
        AddStructure(m, 1, 703, 1, 2, 2, 1);                // side 1: fence on the start tile facing 1
        AddStructure(m, 2, 703, 1, 3, 2, 2);                // side 2: fence on (3,2) facing away (its side 5 is open)
        AddStructure(m, 3, 602, 2, 2, 3, 0);                // side 3: wall on (2,3) facing the start tile
        AddStructure(m, 4, 501, 2, 1, 2, 0, false);         // side 4: base that forbids moving
        AddUnit(m, 11, 2, 0, 1, 1);                         // side 5: enemy unit
        GameHost host = Battle(m);
        host.Execute("click 2 2");
        host.Execute("press " + Cmd + "MoveButton");
        // The six neighbours come back in side order 0 to 5, matching the setup comments.
        List<MapChip> around = Play.Field().GetAroundMaps(2, 2);
        Assert.Equal(new[] { false, false, true, false, false, false }, around.Select(t => t._workCanMove));
        // Only side 2 is open, and the unit had exactly one plain step's worth of points, so
        // nothing is left there.
        Assert.Equal(0, around[2]._workActionPoint);
    }

    [Theory]
    [InlineData(BRANCH_OF_ARMY_NOTHING, ATTACK_RANGE_NOTHING)]
    [InlineData(BRANCH_OF_ARMY_CAVALRY, ATTACK_RANGE_CAVALRY)]
    [InlineData(BRANCH_OF_ARMY_SPEAR, ATTACK_RANGE_SPEAR)]
    [InlineData(BRANCH_OF_ARMY_BOW, ATTACK_RANGE_BOW)]
    [InlineData(BRANCH_OF_ARMY_ARQUEBUS, ATTACK_RANGE_ARQUEBUS)]
    public void AttackRangeFollowsBranch(int branch, int range)
    {
        ScinarioModel m = Flat(1, 7);
        // The unit stands at (0,0), so tile (0,d) is at distance d. Tiles up to the branch's range
        // must be marked, and the 7-tile column caps the check at 6.
        AddUnit(m, 1, 1, branch, 0, 0);
        GameHost host = Battle(m);
        host.Execute("click 0 0");
        host.Execute("press " + Cmd + "AttackButton");
        for (int d = 1; d < 7; d++)
        {
            Assert.Equal(d <= range, Map(0, d)._workCanAttack);
        }
    }

    // Ridges of altitude 6 at (2,0), (2,2) and (2,4) (a base on the last, another on flat (2,5)); every other tile at
    // altitude 1 stays below the sight lines (eye = top + SIGHT_SHIFT). Lines 0.6 either side of the
    // centre line; a tile is crossed when its centre is nearer than MAP_DISTANCE_Z / 2.
    [Fact]
    public void RidgesBlockSightCompletelyOrPartly()
    {
        ScinarioModel m = Flat(5, 6);
        foreach (int z in new[] { 0, 2, 4 })
        {
            Tile(m, 2, z).altitude = 6;
        }
        // One base stands on the ridge at (2,4), the other on flat ground at (2,5); sight across
        // rows 4 and 5 compares the two cases.
        AddStructure(m, 1, 501, 2, 2, 4, 0, false);
        AddStructure(m, 2, 501, 2, 2, 5, 0, false);
        AddUnit(m, 1, 1, BRANCH_OF_ARMY_ARQUEBUS, 0, 0);
        AddUnit(m, 2, 1, BRANCH_OF_ARMY_BOW, 0, 5);
        AddUnit(m, 11, 2, 0, 4, 5);
        GameHost host = Battle(m);
        Unit gun = UnitAt(0, 0), bow = UnitAt(0, 5);
        FieldManager f = Play.Field();

        // (0,0)-(4,0): the ridge (2,0) lies on all three lines
        host.Execute("click 0 0");
        host.Execute("press " + Cmd + "AttackButton");
        Assert.False(Map(4, 0)._workCanAttack);
        Assert.Equal(3, Map(4, 0).GetDefilade());
        Assert.True(Map(4, 1)._workCanAttack);
        Assert.Equal(CAN_ATTACK_SIGHT_COMPLETE_SHIELDED, f.GetMapSightToAttack(0, 0, 4, 0, gun));
        // (0,2)-(4,3): (2,2) is 2.43 from the centre line, 1.83 and 3.03 from the side lines
        Assert.Equal(CAN_ATTACK_SIGHT_PARTIAL_SHIELDED, f.GetMapSightToAttack(0, 2, 4, 3, gun));
        // Searching from (0,2) directly marks tiles as seen from a place the gun is not standing
        // on.
        f.SearchCanAttackMap(0, 2, gun.GetAttackRange(), gun);
        Assert.True(Map(4, 3)._workCanAttack);
        Assert.Equal(2, Map(4, 3).GetDefilade());
        // a structure on a ridge leaves the ground's block; on flat ground it blocks the lines itself
        Assert.Equal(CAN_ATTACK_SIGHT_COMPLETE_SHIELDED, f.GetMapSightToAttack(0, 4, 4, 4, gun));
        Assert.Equal(CAN_ATTACK_SIGHT_STRUCTURE_SHIELDED, f.GetMapSightToAttack(0, 5, 4, 5, gun));
        Assert.Equal(CAN_ATTACK_SIGHT_PASSES, f.GetMapSightToAttack(0, 1, 4, 1, gun));
        Assert.Equal(CAN_ATTACK_NOT, f.GetMapSightToAttack(0, 1, 4, 1, bow)); // distance 4 > bow range
        Assert.Equal(CAN_ATTACK_SIGHT_PASSES, f.GetMapSightToAttack(2, 1, 2, 2, gun)); // a neighbour is always in sight
    }

    [Fact]
    public void AttackingAUnitDealsDamageDrawsACounterAndSpendsPoints()
    {
        ScinarioModel m = Flat(5, 5);
        // Spear 5/5 at (2,3) against a 4/3 unit at (2,2), adjacent, so the target can answer.
        AddUnit(m, 1, 1, BRANCH_OF_ARMY_SPEAR, 2, 3, attack: 5, defense: 5);
        AddUnit(m, 11, 2, BRANCH_OF_ARMY_NOTHING, 2, 2, attack: 4, defense: 3);
        GameHost host = Battle(m);
        Unit a = UnitAt(2, 3), d = UnitAt(2, 2);
        host.Execute("click 2 3");
        host.Execute("press " + Cmd + "AttackButton");
        host.Execute("click 2 2");
        host.Execute("wait 2.5");
        // Units start at 1000 endurance, so the loss is measured from 1000.
        int dealt = 1000 - d.GetNowEndurance(), taken = 1000 - a.GetNowEndurance();
        // (CertainDamageValue + attack - defence - plain 0) * 10, times 0.5-1.5
        Assert.Contains(dealt, Rolls((5 + 5 - 3) * 10, 0));
        Assert.Contains(taken, Rolls((5 + 4 - 5) * 10, 0));
        // The attack costs 5 of the 16 points.
        Assert.Equal(16 - 5, a.GetNowActionPoint());
        // The message text puts the counter's damage first, then the attack's damage, then the
        // announcement.
        Assert.StartsWith("隊1に" + taken + "のダメージ！\n隊11に" + dealt + "のダメージ！\n隊1が隊11に攻撃！\n", Message());
        Assert.Equal("耐久：" + (1000 - dealt) + " / 1000", d.transform.Find("UnitStatusCanvas(Clone)/UnitStatusPanel/EnduranceText").GetComponent<Text>().text);
        // Damage that leaves exactly 0 endurance destroys the unit.
        Assert.Equal(0, d.ReceiveDamage(d.GetNowEndurance()));
        Assert.False(d.IsAlive());
    }

    // Cavalry with attack 41 always charges through: GetRandomInt(1, 100) < 20 + 41 * 2.
    [Fact]
    public void AllOutChargeAndRangedAttacksFollowTheirRules()
    {
        ScinarioModel m = Flat(8, 6);
        AddUnit(m, 1, 1, BRANCH_OF_ARMY_SPEAR, 1, 3, attack: 5, defense: 5);
        AddUnit(m, 11, 2, 0, 1, 2, attack: 4, defense: 3);
        AddUnit(m, 2, 1, BRANCH_OF_ARMY_CAVALRY, 4, 3, attack: 41, defense: 5);
        AddUnit(m, 12, 2, 0, 4, 2, defense: 3, endurance: 100000);
        AddUnit(m, 3, 1, BRANCH_OF_ARMY_CAVALRY, 6, 3, attack: 41, defense: 5);
        AddUnit(m, 13, 2, 0, 6, 2, defense: 3, endurance: 1);
        AddUnit(m, 4, 1, BRANCH_OF_ARMY_BOW, 7, 5, attack: 4);
        AddUnit(m, 14, 2, 0, 7, 3, defense: 3);
        GameHost host = Battle(m);
        Unit spear = UnitAt(1, 3), d = UnitAt(1, 2), pusher = UnitAt(4, 3), e = UnitAt(4, 2), taker = UnitAt(6, 3), f = UnitAt(6, 2);

        // An all-out attack spends every point. With 16 / 5 = 3 added, base 70 gives 70 × 3.5 =
        // 245 up to 70 × 4.5 = 315.
        Attack(host, "1 3", "AllOutAttackButton", "1 2", 2.5f);
        Assert.Equal(0, spear.GetNowActionPoint());
        Assert.Contains(1000 - d.GetNowEndurance(), Rolls((5 + 5 - 3) * 10, 16 / 5)); // + points / KeepingActionTime

        // 100000 endurance keeps the target alive to be pushed. Base 430 with 2 added gives 430 ×
        // 2.5 = 1075 up to 430 × 3.5 = 1505.
        Attack(host, "4 3", "ChargeButton", "4 2", 4.5f);
        Assert.Contains(100000 - e.GetNowEndurance(), Rolls((5 + 41 - 3) * 10, 2)); // charge adds 2
        // The charger takes the target's tile, and the target ends one tile straight back.
        Assert.Same(Map(4, 2), pusher.GetOnMap());
        Assert.Same(Map(4, 1), e.GetOnMap()); // straight back, away from the charger
        Assert.Equal(16 - 5, pusher.GetNowActionPoint());

        // Endurance 1 makes the charge destroy the target, so the charger takes its tile with no
        // push.
        Attack(host, "6 3", "ChargeButton", "6 2", 4.5f);
        Assert.False(f.IsAlive());
        Assert.Same(Map(6, 2), taker.GetOnMap());
        Assert.Contains("隊13壊滅！", Message());
        host.Execute("wait 2");
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(f == null); // the destroyed unit's object is gone

        // a ranged attack draws no counter-attack
        Attack(host, "7 5", "AttackButton", "7 3", 2.5f);
        Assert.Contains(1000 - UnitAt(7, 3).GetNowEndurance(), Rolls((5 + 4 - 3) * 10, 0));
        // The bow's endurance stays at 1000, proving no counter reached it.
        Assert.Equal(1000, UnitAt(7, 5).GetNowEndurance());
    }

    // Straight back from (2,2) facing 3 is (2,1); then the rear diagonals (1,1) and (3,1), the front
    // diagonals (1,2) and (3,2); with none free the unit stays on the forward tile.
    [Fact]
    public void ChargePushPicksAFreeTileBehind()
    {
        ScinarioModel m = Flat(5, 5);
        AddUnit(m, 11, 2, 0, 2, 2);
        AddUnit(m, 12, 2, 0, 4, 4);
        AddUnit(m, 13, 2, 0, 0, 4);
        AddUnit(m, 14, 2, 0, 4, 0);
        AddUnit(m, 1, 1, 0, 4, 2);
        AddStructure(m, 1, 501, 1, 1, 1, 0, false); // (1,1) forbids moving
        AddStructure(m, 2, 703, 1, 1, 2, 1);        // (1,2)'s side 1 faces (2,2)
        Battle(m);
        GameController gc = Play.Controller();
        // Calls the private retreat choice for a unit on (2,2) facing 3.
        Func<MapChip> retreat = () => (MapChip)Play.Call(gc, "GetRetreatMapByCharge", Map(2, 2), 3);
        Assert.Same(Map(2, 1), retreat());
        // Each move fills the current choice, forcing the next candidate. (1,1) is ruled out by
        // its base, and (1,2) by its fence side, so the results are (2,1), (3,1), (3,2) and
        // finally (2,3).
        UnitAt(4, 4).MoveMap(Map(2, 1), 0);
        Assert.Same(Map(3, 1), retreat());
        UnitAt(0, 4).MoveMap(Map(3, 1), 0);
        Assert.Same(Map(3, 2), retreat());
        UnitAt(4, 0).MoveMap(Map(3, 2), 0);
        Assert.Same(Map(2, 3), retreat());
        // off the field: (0,0)'s sides 0, 1, 4 and 5
        Assert.Equal(new[] { false, false, true, true, false, false }, Play.Field().IsCanMoveAround(Map(0, 0)));
    }

    [Fact]
    public void AttackingAStructureWearsItDownAndDestroysIt()
    {
        ScinarioModel m = Flat(5, 5);
        AddUnit(m, 1, 1, BRANCH_OF_ARMY_SPEAR, 2, 3, attack: 5);
        AddUnit(m, 11, 2, 0, 4, 0);
        // A base with defence 3 and endurance 140 takes 70 a hit, so two hits leave exactly 0.
        AddStructure(m, 1, 501, 2, 2, 2, 0, false, defense: 3, endurance: 140);
        GameHost host = Battle(m);
        Unit a = UnitAt(2, 3);
        Structure s = Play.Field().GetStructureByNo(1);
        // (CertainDamageValue + attack - defence) * 10, no random factor
        const int damage = (5 + 5 - 3) * 10;
        // Choosing a target: the pointer on the structure with no tile beneath it (moved off the
        // field) lights nothing and throws nothing.
        host.Execute("click 2 3");
        host.Execute("press " + Cmd + "AttackButton");
        // The structure is moved 100 units in −x, one frame runs with the pointer on it, and it is
        // put back before the real click.
        Vector3 place = s.transform.position;
        s.transform.position = place + new Vector3(-100f, 0f, 0f);
        Engine.pointer = Camera.main.WorldToScreenPoint(s.transform.position);
        Assert.DoesNotContain("[Exception]", Console(Engine.Step));
        s.transform.position = place;
        host.Execute("click 2 2");
        host.Execute("wait 2.5");
        // Clicking (0,0) afterwards clears any selection before the endurance and text checks.
        host.Execute("click 0 0");
        Assert.Equal(140 - damage, s.GetNowEndurance());
        Assert.Equal("耐久：" + (140 - damage) + " / 140", Play.Text("501(Clone)/StructureStatusCanvas(Clone)/StructureStatusPanel/EnduranceText"));
        Assert.StartsWith("陣1に" + damage + "のダメージ！\n隊1が陣1に攻撃！\n", Message());
        Assert.Equal(16 - 5, a.GetNowActionPoint());

        Attack(host, "2 3", "AttackButton", "2 2", 2.5f); // leaves exactly 0
        Assert.False(s.IsAlive());
        Assert.Equal("耐久：0 / 140", Play.Text("501(Clone)/StructureStatusCanvas(Clone)/StructureStatusPanel/EnduranceText"));
        Assert.StartsWith("陣1壊滅！\n陣1に" + damage + "のダメージ！\n", Message());
        // Right after reaching 0 the object still exists; it goes only after the delay checked
        // below.
        Assert.False(s == null);
        host.Execute("wait 3");
        Assert.True(s == null); // destroyed 3 s after its endurance ran out
    }

    // Victory through the player's path: a victory-target structure destroyed ends the game.
    [Fact]
    public void DestroyingTheTargetStructureEndsTheGame()
    {
        ScinarioModel m = Flat(5, 5);
        AddUnit(m, 1, 1, BRANCH_OF_ARMY_SPEAR, 2, 3, attack: 5);
        AddUnit(m, 11, 2, 0, 4, 0);
        AddStructure(m, 1, 501, 2, 2, 2, 0, false, defense: 3, endurance: 60); // 70 damage destroys it
        // Victory condition for side 1 naming structure 1 as its target, with the message the
        // result dialog must start with.
        m.victoryConditions.Add(new VictoryConditionModel { no = 1, stateNo = 1, type = 2, target = 2, targetNo = 1, message = "陥落" });
        GameHost host = Battle(m);
        Attack(host, "2 3", "AttackButton", "2 2", 2.5f);
        Assert.False(Play.Field().GetStructureByNo(1).IsAlive());
        // The result dialog sits under the mask canvas, so it only appears once that canvas has
        // been activated.
        host.Execute("wait 4.1");
        Assert.True(GameHost.FindPath("MaskCanvas/ResultDialogPanel").gameObject.activeInHierarchy);
        Assert.StartsWith("陥落", Play.Text("MaskCanvas/ResultDialogPanel/MessageText"));
    }

    [Fact]
    public void TestButtonsLogTheSightAndRemoveTheField()
    {
        GameHost host = Play.Battle();
        host.Execute("click 8 4");
        // (8,5) is side 2 of (7,4) (odd column): a neighbour is always in sight
        Assert.Contains("from[7,4]->to[8,5]:[" + CAN_ATTACK_SIGHT_PASSES + "]", Console(() => host.Execute("press CameraCanvas/TestButton")));

        // The log is captured over the press and a further second, so exceptions raised in later
        // frames are caught too.
        string log = Console(() => { host.Execute("press CameraCanvas/Test2Button"); host.Execute("wait 1"); });
        Assert.DoesNotContain("[Exception]", log);
        Assert.Equal(0, Play.Field().GetFieldSizeX());
        Assert.Empty(Play.Field().GetStructures());
        // No MapChip or Structure object may remain anywhere in the scene.
        Assert.DoesNotContain(Engine.SceneObjects(), o => o.GetComponent<MapChip>() != null || o.GetComponent<Structure>() != null);
    }

    // ---- helpers

    private static List<Unit> Units()
    {
        // The controller's private unit list, dead units included.
        return Play.Get<List<Unit>>(Play.Controller(), "_units");
    }

    private static Unit UnitAt(int x, int z)
    {
        // Only living units count; with no unit on the tile the result is null.
        return Units().Find(u => u.IsAlive() && u.GetOnMap().GetFieldPosX() == x && u.GetOnMap().GetFieldPosZ() == z);
    }

    private static MapChip Map(int x, int z)
    {
        return Play.Field().GetMapByPos(x, z);
    }

    private static Button Button(string path)
    {
        // A missing path makes FindPath return null, and this throws instead of returning null.
        return GameHost.FindPath(path).GetComponent<Button>();
    }

    private static string[] StructureTexts()
    {
        // StructureText1 to StructureText6 of the field info panel, in order.
        return Enumerable.Range(1, 6).Select(i => Plain(Play.Text(FieldInfo + "StructureText" + i))).ToArray();
    }

    /// <summary>
    /// Selects the unit, presses the attack button, clicks the target and waits; then clicks an
    /// empty corner so that a re-selection after the attack is cancelled.
    /// </summary>
    private static void Attack(GameHost host, string from, string button, string to, float seconds)
    {
        host.Execute("click " + from);
        host.Execute("press " + Cmd + button);
        host.Execute("click " + to);
        // Invariant formatting keeps "2.5" in the form Number parses in every locale.
        host.Execute("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        host.Execute("click 0 0");
    }

    /// <summary>
    /// Damage for each random factor GetRandomInt(5, 15) / 10 (+ added), rounded.
    /// </summary>
    private static int[] Rolls(int baseDamage, int added)
    {
        // k runs from 5 to 15, eleven factors in all. For base 70 and nothing added, k = 5 gives
        // 35 and k = 15 gives 105.
        return Enumerable.Range(5, 11).Select(k => Mathf.RoundToInt(baseDamage * (k / 10f + added))).ToArray();
    }

    private static string Message()
    {
        return Plain(Play.Text("CameraCanvas/MessagePanel/MessageText"));
    }

    private static string Console(Action action)
    {
        // The original writer is restored in finally, so a throwing action still leaves
        // Console.Out as it was.
        TextWriter old = System.Console.Out;
        StringWriter log = new StringWriter();
        System.Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(old);
        }
        return log.ToString();
    }
}
