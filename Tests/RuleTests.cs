using System;
using System.Collections.Generic;
using MapEditor;
using UnityEngine;
using Xunit;
using static GameConst;

/// <summary>
/// The rules that play rests on, called directly: GameUtility's hex geometry, move costs, hex-side
/// costs and colours, and GameController's damage formulas on the default scenario's real units.
/// </summary>
public class RuleTests
{
    // ----- hex geometry -----

    [Theory]
    [InlineData(4, 3)] // even column: side neighbours in rows z-1 and z
    [InlineData(5, 3)] // odd column: side neighbours in rows z and z+1
    public void NeighboursLieOnTheirSideOfTheFieldLayout(int x, int z)
    {
        Play.Battle();
        FieldManager field = Play.Field();
        MapChip me = field.GetMapByPos(x, z);
        List<Vector2Int> around = GameUtility.GetAroundPos(x, z);
        for (int side = 0; side < 6; side++)
        {
            Vector2Int pos = around[side];
            MapChip to = field.GetAroundMaps(x, z)[side];
            Assert.Equal(pos, new Vector2Int(to.GetFieldPosX(), to.GetFieldPosZ()));
            Assert.Equal(pos, GameUtility.GetPosToDirection(x, z, side));
            // FieldManager's layout: world x = x*4.35, z = -z*5.05, odd columns 2.525 further south.
            Vector3 p = to.GetMyPoint();
            Assert.Equal(pos.x * MAP_DISTANCE_X, p.x, 3);
            Assert.Equal(-pos.y * MAP_DISTANCE_Z - (pos.x % 2) * MAP_DISTANCE_Z / 2f, p.z, 3);
            // Every direction helper names the same side for that neighbour.
            Assert.Equal(side, GameUtility.GetToMapDirectionByVector3(me.GetMyPoint(), p));
            Assert.Equal(side, GameUtility.GetCardinalDirection(me.GetMyPoint(), p));
            Assert.Equal(side, GameUtility.GetToMapDirectionByMapChip(me, to));
            Assert.Equal(side, GameUtility.GetToMapDirectionByVector2(new Vector2Int(x, z), pos));
            Assert.Equal(1, GameUtility.GetMapDistance(me, to));
            // The neighbour sees this tile across the opposite side.
            Assert.Equal(GameUtility.GetOppositeSide(side), GameUtility.GetToMapDirectionByMapChip(to, me));
        }
        // Not a neighbour: the same tile, or two rows away.
        Assert.Equal(-1, GameUtility.GetToMapDirectionByMapChip(me, me));
        Assert.Equal(-1, GameUtility.GetToMapDirectionByMapChip(me, field.GetMapByPos(x, z + 2)));
        // Gathering twice round (a scale-3 structure's tiles) reaches all 19 tiles within 2 steps.
        List<Vector2Int> area = GameUtility.AddAroundPosNoDuplicate(x, z, 2, new List<Vector2Int>());
        Assert.Equal(19, area.Count);
        Assert.All(area, p => Assert.InRange(GameUtility.GetMapDistance(x, z, p.x, p.y), 0, 2));
    }

    // Expected = fewest steps over GetAroundPos neighbours (counted on the grid); each row takes one
    // branch of GetMapDistance, and the distance must read the same both ways.
    [Theory]
    [InlineData(4, 3, 4, 3, 0)] // same tile
    [InlineData(4, 3, 6, 2, 2)] // even column gap, dZ 1 <= dX/2: dX
    [InlineData(4, 3, 6, 6, 4)] // even column gap: 2 + 3 - 1
    [InlineData(4, 3, 7, 0, 4)] // from even column northward: ceil(3/2) = 2 rows free -> 3 + 3 - 2
    [InlineData(4, 3, 7, 6, 5)] // from even column southward: floor(3/2) = 1 row free -> 3 + 3 - 1
    [InlineData(5, 3, 8, 1, 4)] // from odd column northward: floor -> 3 + 2 - 1
    [InlineData(5, 3, 8, 6, 4)] // from odd column southward: ceil -> 3 + 3 - 2
    public void MapDistanceCountsHexSteps(int fromX, int fromZ, int toX, int toZ, int expected)
    {
        Assert.Equal(expected, GameUtility.GetMapDistance(fromX, fromZ, toX, toZ));
        Assert.Equal(expected, GameUtility.GetMapDistance(toX, toZ, fromX, fromZ));
    }

    // A facing made by the cardinal helpers points back to its own code: sides 0-5 at 60° steps,
    // the two-digit border codes at the 30° angles between them (GetCardinalDirection's ±0.5° band).
    [Theory]
    [InlineData(0, 0f)]
    [InlineData(10, 30f)]
    [InlineData(1, 60f)]
    [InlineData(12, 90f)]
    [InlineData(2, 120f)]
    [InlineData(23, 150f)]
    [InlineData(3, 180f)]
    [InlineData(34, 210f)]
    [InlineData(4, 240f)]
    [InlineData(45, 270f)]
    [InlineData(5, 300f)]
    [InlineData(50, 330f)]
    public void CardinalCodesRoundTripThroughFacings(int code, float angle)
    {
        Quaternion q = GameUtility.GetQuaternionByCardinalDirections(code);
        Assert.Equal(code, GameUtility.GetCardinalDirection(Vector3.zero, q * Vector3.forward * 10f));
        if (code < 6)
        {
            // Every way a unit is turned to side `code` faces neighbour side `code`.
            Assert.Equal(code, GameUtility.GetToMapDirectionByVector3(Vector3.zero, q * Vector3.forward));
            Assert.Equal(code, GameUtility.GetToMapDirectionByVector3(Vector3.zero, Quaternion.Euler(GameUtility.GetAngleByInt(code)) * Vector3.forward));
            Assert.Equal(angle, GameUtility.GetFloatYByCardinalDirection(code));
            Assert.Equal(angle, GameUtility.GetVector3ByCardinalDirections(code).y, 2);
            Assert.Equal(angle, GameUtility.GetAngleFromCardinal(code));
            Assert.Equal((code + 3) % 6, GameUtility.GetOppositeSide(code));
            // The hex-side shift: x = ±2.525 * cos 30° on the slanting sides.
            Assert.Equal(code % 3 == 0 ? 0f : code < 3 ? 2.1865f : -2.1865f, GameUtility.GetShiftHexSideByDirection(code).x, 3);
        }
    }

    // The target side facing me comes first, then the nearer of its two neighbours: a bearing of
    // -130° lies nearer side 3 (-180°) than side 5, and -80° nearer side 4 (-120°) than side 0.
    [Theory]
    [InlineData(-130f, 4, 3)]
    [InlineData(-80f, 5, 4)]
    public void HexSidePriorityPutsTheNearerNeighbourSecond(float bearing, int first, int second)
    {
        Vector3 me = new Vector3(Mathf.Sin(bearing * Mathf.Deg2Rad), 0f, Mathf.Cos(bearing * Mathf.Deg2Rad)) * 10f;
        List<int> priority = GameUtility.GetHexSidePriority(me, Vector3.zero);
        Assert.Equal(new[] { first, second }, priority.GetRange(0, 2));
    }

    // Calls in quick succession draw from the running generator; no clock reseed repeats a value.
    [Fact]
    public void RandomIntsInQuickSuccessionDiffer()
    {
        var drawn = new HashSet<int>();
        for (int i = 0; i < 20; i++)
        {
            drawn.Add(GameUtility.GetRandomInt(0, 1000000));
        }
        Assert.True(drawn.Count > 10);
    }

    // ----- move costs -----

    // Tiles made from the registered prefab for the ladder's order: altitude <= 0 costs a flat 4
    // before any terrain is read; natural 500-699 beats the terrain type; "5" is tested before the
    // natural ranges; the grass/wasteland/bush ranges count only on terrain "0"; anything unlisted
    // keeps the per-branch base (= plain). MapChip names the kind by the same ranges and order.
    [Theory]
    [InlineData(0, "5", 0, "河川", 4, 4, 4, 4, 4)]
    [InlineData(-1, "0", 501, "森", 4, 4, 4, 4, 4)]
    [InlineData(1, "5", 501, "森", MOVE_COST_FOREST_NOTHING, MOVE_COST_FOREST_CAVALRY, MOVE_COST_FOREST_SPEAR, MOVE_COST_FOREST_BOW, MOVE_COST_FOREST_ARQUEBUS)]
    [InlineData(1, "5", 101, "河川", MOVE_COST_RIVER_NOTHING, MOVE_COST_RIVER_CAVALRY, MOVE_COST_RIVER_SPEAR, MOVE_COST_RIVER_BOW, MOVE_COST_RIVER_ARQUEBUS)]
    [InlineData(1, "7", 401, "道", MOVE_COST_ROAD_NOTHING, MOVE_COST_ROAD_CAVALRY, MOVE_COST_ROAD_SPEAR, MOVE_COST_ROAD_BOW, MOVE_COST_ROAD_ARQUEBUS)]
    [InlineData(1, "3", 101, "平地", MOVE_COST_PLAIN_NOTHING, MOVE_COST_PLAIN_CAVALRY, MOVE_COST_PLAIN_SPEAR, MOVE_COST_PLAIN_BOW, MOVE_COST_PLAIN_ARQUEBUS)]
    [InlineData(1, "0", 300, "平地", MOVE_COST_PLAIN_NOTHING, MOVE_COST_PLAIN_CAVALRY, MOVE_COST_PLAIN_SPEAR, MOVE_COST_PLAIN_BOW, MOVE_COST_PLAIN_ARQUEBUS)]
    public void MoveCostLadderChecksAltitudeThenTerrainInOrder(int altitude, string terrain, int natural, string name, params int[] costs)
    {
        Play.Opening();
        MapChip tile = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Map/MapChip"), Vector3.zero, Quaternion.identity).GetComponent<MapChip>();
        tile.SetMapModel(new MapModel { fieldPosX = 0, fieldPosZ = 0, altitude = altitude, terrainType = terrain, naturalObject = natural });
        Assert.Equal(name, tile.GetFieldName());
        for (int branch = 0; branch < 5; branch++)
        {
            Assert.Equal(costs[branch], GameUtility.GetMoveCost(branch, tile));
        }
    }

    // Hex-side structures (600-799) block their local side 0 (GetMoveCostHexSideByBranchOfArmy:
    // {-1,0,0,0,0,0} for every branch), turned to world side (facing + local) mod 6; two-digit
    // facings turn by their first side (45 -> 4). Other models cost nothing on any side.
    [Theory]
    [InlineData(3, -1, 1)]  // 西軍土塀 602 facing 1 at (1,4)
    [InlineData(4, -1, 5)]  // 東軍柵 703 facing 5 at (10,4)
    [InlineData(1, -1, -1)] // 西軍本陣 501: no hex side
    [InlineData(3, 45, 4)]  // the wall turned to border code 45
    public void HexSideStructureBlocksTheSideItFaces(int no, int facing, int blockedSide)
    {
        Play.Battle();
        FieldManager field = Play.Field();
        Structure s = field.GetStructureByNo(no);
        if (facing >= 0)
        {
            Play.Set(s, "_direction", facing);
        }
        int[] expected = new int[6];
        if (blockedSide >= 0)
        {
            expected[blockedSide] = -1;
        }
        for (int branch = 0; branch < 5; branch++)
        {
            Assert.Equal(expected, s.GetMoveCostAroundHexSides(branch));
            if (facing < 0)
            {
                Assert.Equal(expected, GameUtility.GetMoveCostAroundHexSide(s.GetDirection(), s.GetModelNo(), branch, true));
            }
        }
        if (blockedSide >= 0)
        {
            // The side is shut both ways between the tile and its neighbour across it.
            Unit unit = (Unit)Play.Call(Play.Controller(), "GetUnitByNo", 1);
            MapChip from = field.GetMapByPos(s.GetFieldPosX(), s.GetFieldPosZ());
            MapChip to = field.GetMapToDirection(from, blockedSide);
            Assert.Equal(-1, field.GetMapHexSideMoveCost(unit, from, to));
            Assert.Equal(-1, field.GetMapHexSideMoveCost(unit, to, from));
            // Seen from the structure, the blocked side is its own side 0.
            Assert.Equal(0, s.GetDirectionGlobalToLocal(blockedSide));
        }
    }

    // ----- colours -----

    [Fact]
    public void ColourTagsWriteTheRgbOfTheColour()
    {
        Color bow = GameUtility.GetColorByRGB(BRANCH_OF_ARMY_COLOR_BOW); // "#6480FF"
        Assert.Equal("<color=#6480FF>弓</color>", GameUtility.GetStringWithColorTag("弓", bow));
        // Alpha never reaches the tag.
        Assert.Equal("<color=#6480FF>弓</color>", GameUtility.GetStringWithColorTag("弓", new Color(bow.r, bow.g, bow.b, 0.2f)));
        // Light: +0.49019608 (125/255) per channel, capped at 1: 64+7D = E1, 80+7D = FD, FF stays.
        Assert.Equal("<color=#E1FDFF>弓</color>", GameUtility.GetStringWithLightColorTag("弓", bow));
    }

    // ----- damage (GameController, default scenario's units) -----

    // Attacker 西軍騎馬隊 (no 12, attack 6) on 東軍弓隊 (no 4, defence 2, on bush (10,5): protection +1):
    // base = (CertainDamageValue 5 + 6 - (2 + 1)) * 10 = 80. Factor = GetRandomInt(5, 15, base) / 10
    // (0.5-1.5), + now points / 5 (integer) for all-out, + 2 for a charge; result rounded.
    [Theory]
    [InlineData(ACTION_ATTACK_TYPE_NORMAL, 22, 0)]
    [InlineData(ACTION_ATTACK_TYPE_ALLOUT, 22, 4)] // 22 / 5 = 4
    [InlineData(ACTION_ATTACK_TYPE_ALLOUT, 9, 1)]  // 9 / 5 = 1
    [InlineData(ACTION_ATTACK_TYPE_ALLOUT, 4, 0)]  // fewer than 5 points add nothing
    [InlineData(ACTION_ATTACK_TYPE_CHARGE, 22, 2)]
    public void UnitDamageFollowsTheFormula(int attackType, int points, int added)
    {
        Play.Battle();
        GameController controller = Play.Controller();
        Unit me = (Unit)Play.Call(controller, "GetUnitByNo", 12);
        Unit target = (Unit)Play.Call(controller, "GetUnitByNo", 4);
        me.SetAttackType(attackType);
        me.SetNowActionPoint(points);
        const int baseDamage = 80;
        // GetRandomInt reseeds with DateTime.Now.Millisecond + seed, so a call made within one
        // millisecond is replayed exactly from that seed.
        while (true)
        {
            int ms = DateTime.Now.Millisecond;
            int damage = (int)Play.Call(controller, "GetUnitToUnitDamage", me, target);
            if (DateTime.Now.Millisecond != ms)
            {
                continue;
            }
            UnityEngine.Random.InitState(ms + baseDamage);
            float factor = UnityEngine.Random.Range(5, 16) / 10f + added;
            Assert.Equal(Mathf.RoundToInt(baseDamage * factor), damage);
            Assert.InRange(damage, baseDamage * (0.5f + added), baseDamage * (1.5f + added));
            return;
        }
    }
}
