/*
 * Builds and holds the battlefield as a grid of hex tiles plus a list of structures, and answers
 * movement and line-of-sight queries over them. CreateFields and CreateStructures fill the two
 * collections from models, the queries read them, and DestroyMaps empties both before a reload.
 * The movement and attack searches write their results into per-tile work fields on MapChip rather
 * than returning them. ClearCanMoveWorkMap and ClearCanAttackWorkMap must therefore run before a
 * new search. Unit occupancy comes from a GameController that is found by name and cached on first
 * use.
 */
using System.Collections.Generic;
using UnityEngine;
using MapEditor;

/// <summary>
/// 戦場（マスと構造物）の作成・検索、移動範囲と攻撃範囲（視線）の探索。
/// シーン上の "FieldManager" という名前のオブジェクトに付ける。
/// </summary>
public class FieldManager : MonoBehaviour
{
    /// <summary>
    /// マス [X位置, Z位置]
    /// </summary>
    private MapChip[,] _maps = new MapChip[0, 0];

    /// <summary>
    /// 構造物（破壊されたものも残す）
    /// </summary>
    private List<Structure> _structures = new List<Structure>();

    /// <summary>
    /// ユニットの有無を問い合わせる先
    /// </summary>
    private GameController _gameController;

    /// <summary>
    /// 視線がマスを横切るとみなす、マスの中心からの距離（六角形の内接円の半径）
    /// </summary>
    private const float SIGHT_CROSS_RADIUS = GameConst.MAP_DISTANCE_Z / 2f;

    /// <summary>
    /// 構造物のステータス表示の位置（立つ位置からのずれ）
    /// </summary>
    private static readonly Vector3 STATUS_CANVAS_SHIFT = new Vector3(-1f, 5f, 0f);

    #region マス

    /// <summary>
    /// マスを作成する。標高の色は GameUtility.GetAltitudeColorHex。
    /// maxAltitude はマスの作成には使わない。
    /// </summary>
    public void CreateFields(List<MapModel> maps, int fieldWidth, int fieldHeight, int maxAltitude)
    {
        // The array is sized from fieldWidth and fieldHeight, not from the models. A position with
        // no model stays null, and a model outside the size throws IndexOutOfRangeException.
        _maps = new MapChip[fieldWidth, fieldHeight];
        // The prefab is loaded once and reused for every chip.
        GameObject prefab = (GameObject)Resources.Load("Prefabs/Map/MapChip");

        foreach (MapModel mm in maps)
        {
            GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            MapChip map = obj.GetComponent<MapChip>();
            map.SetMapModel(mm);
            // If two models share a position, the later chip overwrites the earlier one in the
            // array, and the earlier object stays in the scene.
            _maps[mm.fieldPosX, mm.fieldPosZ] = map;
        }
    }

    /// <summary>
    /// Returns the live array rather than a copy, so callers see the current chips.
    /// </summary>
    public MapChip[,] GetMaps() { return _maps; }

    /// <summary>
    /// 指定位置のマス（フィールド外は null）
    /// </summary>
    public MapChip GetMapByPos(int x, int z)
    {
        MapChip result = null;
        // The bounds come from the array itself. On a 10x8 field, (10,0) and (-1,3) return null,
        // while (9,7) returns a chip.
        if (x >= 0 && x < GetFieldSizeX() && z >= 0 && z < GetFieldSizeZ())
        {
            result = _maps[x, z];
        }
        return result;
    }

    /// <summary>
    /// The first array dimension is X because the array is indexed [x, z].
    /// </summary>
    public int GetFieldSizeX() { return _maps.GetLength(0); }
    public int GetFieldSizeZ() { return _maps.GetLength(1); }
    /// <summary>
    /// On an empty 0x0 field these return -1.
    /// </summary>
    public int GetMaxFieldPosX() { return GetFieldSizeX() - 1; }
    public int GetMaxFieldPosZ() { return GetFieldSizeZ() - 1; }

    /// <summary>
    /// フィールドの中心（マスの並ぶ範囲の中央、地面の高さ）
    /// </summary>
    public Vector3 GetFieldCenterPosition()
    {
        // マスが無ければ MaxValue と MinValue が打ち消し合い、中心は原点になる
        float minX = float.MaxValue, maxX = float.MinValue, minZ = float.MaxValue, maxZ = float.MinValue;
        // Visits every element of the 2D array. Chips whose points span x 0..18 and z 0..12 give a
        // centre of (9, MAP_START_Y, 6).
        foreach (MapChip map in _maps)
        {
            Vector3 p = map.GetMyPoint();
            minX = Mathf.Min(minX, p.x);
            maxX = Mathf.Max(maxX, p.x);
            minZ = Mathf.Min(minZ, p.z);
            maxZ = Mathf.Max(maxZ, p.z);
        }
        // The height is MAP_START_Y, not any tile's altitude, so the centre sits at base ground
        // level.
        return new Vector3((minX + maxX) / 2f, GameConst.MAP_START_Y, (minZ + maxZ) / 2f);
    }

    /// <summary>
    /// マスと構造物をすべて破棄する（ロード時の作り直し用）。
    /// 破棄はフレームの終わりなので、同じフレームで作り直したものと重ならないよう先に非表示にする。
    /// </summary>
    public void DestroyMaps()
    {
        foreach (MapChip map in _maps)
        {
            map.gameObject.SetActive(false);
            Destroy(map.gameObject);
        }
        foreach (Structure structure in _structures)
        {
            // Unity's overloaded null check also treats structures already destroyed elsewhere as
            // null, so they are skipped.
            if (structure == null)
            {
                continue;
            }
            structure.gameObject.SetActive(false);
            Destroy(structure.gameObject);
        }
        // Resetting to an empty array makes the size getters return 0 and the tile loops do
        // nothing until CreateFields runs again.
        _maps = new MapChip[0, 0];
        _structures.Clear();
    }

    /// <summary>
    /// マウスの下のマス（なければ null）。そのマスはこのフレームだけ選択表示になる。
    /// </summary>
    public MapChip SelectMap(Ray ray)
    {
        MapChip result = null;
        RaycastHit hit;
        // Only colliders on the "Map" layer are tested, so units or structures in front of a tile
        // do not hide it.
        int layerMask = 1 << LayerMask.NameToLayer("Map");
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            MapChip map = hit.collider.GetComponent<MapChip>();
            if (map != null)
            {
                map.SetIsSelect(true);
                result = map;
            }
        }
        return result;
    }

    /// <summary>
    /// 周囲6マス（辺の番号順、フィールド外は null）
    /// </summary>
    public List<MapChip> GetAroundMaps(int x, int z)
    {
        var maps = new List<MapChip>();
        // The list always holds six entries in GetAroundPos order, with nulls kept, so an index
        // equals a side number. IsCanMoveAround relies on this.
        foreach (Vector2Int pos in GameUtility.GetAroundPos(x, z))
        {
            maps.Add(GetMapByPos(pos.x, pos.y));
        }
        return maps;
    }

    /// <summary>
    /// 指定の辺の向こうのマス（フィールド外は null）
    /// </summary>
    public MapChip GetMapToDirection(MapChip map, int side)
    {
        Vector2Int pos = GameUtility.GetPosToDirection(map.GetFieldPosX(), map.GetFieldPosZ(), side);
        return GetMapByPos(pos.x, pos.y);
    }

    /// <summary>
    /// 辺ごとに、押し出されたユニットが移れるマスか（フィールド内、ユニットなし、
    /// 進入を禁じる構造物なし、辺を越えられる）。押し出しは兵科を問わない。
    /// </summary>
    public bool[] IsCanMoveAround(MapChip map)
    {
        // One flag per hex side, all false unless set below.
        bool[] result = new bool[6];
        List<MapChip> around = GetAroundMaps(map.GetFieldPosX(), map.GetFieldPosZ());
        for (int side = 0; side < 6; side++)
        {
            MapChip to = around[side];
            // The null check short-circuits before IsCanEnter. Any side cost of zero or more
            // allows the push, so the size of the cost is ignored.
            result[side] = to != null && IsCanEnter(to)
                && GetHexSideMoveCost(GameConst.BRANCH_OF_ARMY_NOTHING, map, to) >= 0;
        }
        return result;
    }

    /// <summary>
    /// 隣り合う2マスの共有する辺に建つ構造物の移動コスト（越えられなければ -1、それ以外は合計）
    /// </summary>
    public int GetMapHexSideMoveCost(Unit unit, MapChip from, MapChip to)
    {
        // Uses the unit's branch, so the same edge can cost differently for different branches.
        return GetHexSideMoveCost(unit.GetBranchOfArmy(), from, to);
    }

    /// <summary>
    /// 保持選択を解き、全マスの移動・攻撃の作業値を消す
    /// </summary>
    public void ClearAllMapStatus(MapChip map)
    {
        if (map != null)
        {
            // Only the given chip loses its hold-select flag; the work values of every tile are
            // cleared.
            map.SetIsHoldSelect(false);
        }
        ClearCanMoveWorkMap();
        ClearCanAttackWorkMap();
    }

    #endregion

    #region 移動範囲

    /// <summary>
    /// 全マスの移動探索の作業値（到達・残り行動力）を消す
    /// </summary>
    public void ClearCanMoveWorkMap()
    {
        foreach (MapChip map in _maps)
        {
            // -1 is below any valid remaining value (0 or more), so the first path that reaches a
            // tile always records it.
            map._workCanMove = false;
            map._workActionPoint = -1;
        }
    }

    /// <summary>
    /// 移動できるマスを探す。ユニットのマスが actionPoint を持ち、そこから
    /// 地形の移動コスト（GameUtility.GetMoveCost）＋辺の構造物のコストを払って広がる。
    /// 各マスには最も多く残る行動力が入る（経路はこの値の大きい方へ辿り直される）。
    /// </summary>
    public void SearchCanMoveMap(Unit unit, int x, int z, int actionPoint)
    {
        // The start tile is never tested with IsCanEnter, so the moving unit's own tile does not
        // block the search.
        MapChip start = GetMapByPos(x, z);

        int branch = unit.GetBranchOfArmy();
        start._workActionPoint = actionPoint;
        start._workCanMove = true;

        // This is a breadth-first flood that can re-enqueue a tile when a later path leaves more
        // points. It ends because a tile's value only rises and cannot exceed actionPoint.
        var queue = new Queue<MapChip>();
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            MapChip from = queue.Dequeue();
            foreach (MapChip to in GetAroundMaps(from.GetFieldPosX(), from.GetFieldPosZ()))
            {
                // Occupied or blocked tiles are neither entered nor passed through, so nothing
                // beyond them is reached by that route.
                if (to == null || !IsCanEnter(to))
                {
                    continue;
                }

                int sideCost = GetHexSideMoveCost(branch, from, to);
                if (sideCost < 0)
                {
                    continue;
                }

                // For example, 5 points left on from, terrain cost 2 and edge cost 1 leave 2 on
                // to.
                int rest = from._workActionPoint - GameUtility.GetMoveCost(branch, to) - sideCost;
                // rest >= 0 drops moves the unit cannot afford. The strict > stops paths that tie
                // from being re-enqueued.
                if (rest >= 0 && rest > to._workActionPoint)
                {
                    to._workActionPoint = rest;
                    to._workCanMove = true;
                    queue.Enqueue(to);
                }
            }
        }
    }

    /// <summary>
    /// マスに入れるか（生きているユニットがいない、進入を禁じる構造物がない）
    /// </summary>
    private bool IsCanEnter(MapChip map)
    {
        bool result = true;
        // Structures are only examined when no unit stands on the tile.
        if (IsExistsUnit(map.GetFieldPosX(), map.GetFieldPosZ()))
        {
            result = false;
        }
        else
        {
            foreach (Structure structure in GetStructuresOnPos(map.GetFieldPosX(), map.GetFieldPosZ()))
            {
                // A single structure that forbids entry is enough to block the tile.
                if (!structure.IsCanMove())
                {
                    result = false;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 辺の構造物の移動コスト。from のマスの構造物は from から見た辺、to のマスの構造物はその反対の辺で見る。
    /// </summary>
    private int GetHexSideMoveCost(int branchOfArmy, MapChip from, MapChip to)
    {
        int result = -1;
        // A negative side means the tiles are not adjacent, and the result stays -1.
        int side = GameUtility.GetToMapDirectionByMapChip(from, to);
        if (side >= 0)
        {
            // A shared edge can carry structures from either tile. A structure on from sits on
            // side, and one on to sits on the opposite side of the same edge.
            int oppositeSide = GameUtility.GetOppositeSide(side);

            int fromCost = GetHexSideMoveCostOnPos(from, side, branchOfArmy);
            int toCost = GetHexSideMoveCostOnPos(to, oppositeSide, branchOfArmy);
            // Either side being impassable blocks the edge. Otherwise the costs add, so from 1
            // plus to 0 gives 1.
            if (fromCost >= 0 && toCost >= 0)
            {
                result = fromCost + toCost;
            }
        }
        return result;
    }

    /// <summary>
    /// マスに建つ辺の構造物の、指定の辺での移動コスト（越えられなければ -1、それ以外は合計）
    /// </summary>
    private int GetHexSideMoveCostOnPos(MapChip map, int side, int branchOfArmy)
    {
        // A tile without hex-side structures costs 0.
        int cost = 0;
        foreach (Structure structure in GetStructuresOnPos(map.GetFieldPosX(), map.GetFieldPosZ()))
        {
            // Structures that are not on an edge affect tile entry through IsCanEnter, not the
            // edge cost.
            if (!structure.IsHexSide())
            {
                continue;
            }
            int c = structure.GetMoveCostHexSide(side, branchOfArmy);
            if (c < 0)
            {
                // One impassable edge structure makes the whole side -1, whatever the others cost.
                cost = -1;
                break;
            }
            cost += c;
        }
        return cost;
    }

    /// <summary>
    /// 指定位置に生きているユニットがいるか（GameController に問い合わせる）
    /// </summary>
    private bool IsExistsUnit(int x, int z)
    {
        // The lookup repeats on each call until a GameController is found, and is then cached.
        if (_gameController == null)
        {
            GameObject obj = GameObject.Find("GameController");
            if (obj != null)
            {
                _gameController = obj.GetComponent<GameController>();
            }
        }
        // Without a GameController, every tile counts as free of units.
        return _gameController != null && _gameController.IsExistsUnit(x, z);
    }

    #endregion

    #region 攻撃範囲

    /// <summary>
    /// 全マスの攻撃探索の作業値（攻撃できるか・遮られた視線の数）を消す
    /// </summary>
    public void ClearCanAttackWorkMap()
    {
        foreach (MapChip map in _maps)
        {
            map._workCanAttack = false;
            map.SetDefilade(0);
        }
    }

    /// <summary>
    /// 距離 1..range のマスに、攻撃できるか（視線が通る・一部遮蔽・構造物で遮蔽）と遮られた視線の数を入れる
    /// </summary>
    public void SearchCanAttackMap(int x, int z, int range, Unit unit)
    {
        // Every tile is checked, and each sight test itself scans every tile, so the cost grows
        // with the square of the field size.
        foreach (MapChip map in _maps)
        {
            int distance = GameUtility.GetMapDistance(x, z, map.GetFieldPosX(), map.GetFieldPosZ());
            // Distance 0, the attacker's own tile, is excluded. range bounds this scan, while
            // GetSightToAttack also applies the unit's own attack range when unit is not null.
            if (distance < 1 || distance > range)
            {
                continue;
            }

            int defilade;
            int sight = GetSightToAttack(x, z, map.GetFieldPosX(), map.GetFieldPosZ(), unit, out defilade);
            // Partial and structure-shielded results still allow an attack; only CAN_ATTACK_NOT
            // and COMPLETE_SHIELDED do not.
            map._workCanAttack = sight != GameConst.CAN_ATTACK_NOT && sight != GameConst.CAN_ATTACK_SIGHT_COMPLETE_SHIELDED;
            // The defilade is stored even for tiles that cannot be attacked.
            map.SetDefilade(defilade);
        }
    }

    /// <summary>
    /// 攻撃可能判定（GameConst.CAN_ATTACK_*）。unit が null なら射程は問わない。
    /// </summary>
    public int GetMapSightToAttack(int fromX, int fromZ, int toX, int toZ, Unit unit)
    {
        int defilade;
        // The defilade count is discarded; only the classification is returned.
        return GetSightToAttack(fromX, fromZ, toX, toZ, unit, out defilade);
    }

    /// <summary>
    /// 攻撃可能判定と遮られた視線の数。射程外は攻撃不能、隣は常に通る。
    /// それより遠ければ、目の高さ（マスの上面＋SIGHT_SHIFT）から相手の目の高さへ3本の視線
    /// （中央と、DEFILADE_CHECK_WIDTH 離れた両脇）を引き、間のマスの上面が視線より高ければその視線は遮られる。
    /// 地形で遮られた視線は、そこに何が建っていても地形で遮られたまま。地形で遮られない視線も、
    /// 横切るマスに構造物（辺以外）が建っていれば構造物で遮られる。遮られた視線の数が defilade。
    /// 0本: 通る、1-2本: 一部遮蔽、3本とも地形で遮られれば完全に遮蔽、1本でも構造物だけで遮られれば構造物で遮蔽。
    /// </summary>
    private int GetSightToAttack(int fromX, int fromZ, int toX, int toZ, Unit unit, out int defilade)
    {
        int result;
        defilade = 0;
        MapChip from = GetMapByPos(fromX, fromZ);
        MapChip to = GetMapByPos(toX, toZ);

        int distance = GameUtility.GetMapDistance(from, to);
        if (distance < 1 || (unit != null && distance > unit.GetAttackRange()))
        {
            result = GameConst.CAN_ATTACK_NOT;
        }
        else if (distance == 1)
        {
            // Adjacent targets skip the sight test, so defilade stays 0 whatever the terrain.
            result = GameConst.CAN_ATTACK_SIGHT_PASSES;
        }
        else
        {
            // Eye and target heights are measured from each tile's top surface, so altitude
            // changes the angle of the line.
            Vector3 eye = from.GetPlacePoint() + new Vector3(0f, GameConst.SIGHT_SHIFT, 0f);
            Vector3 target = to.GetPlacePoint() + new Vector3(0f, GameConst.SIGHT_SHIFT, 0f);
            // (dz, -dx) is the horizontal direction rotated 90 degrees, scaled to half the width,
            // so the two outer lines run DEFILADE_CHECK_WIDTH apart.
            Vector3 side = new Vector3(target.z - eye.z, 0f, eye.x - target.x).normalized * (GameConst.DEFILADE_CHECK_WIDTH / 2f);

            int groundBlocked = 0;
            // Each shift is added to both endpoints, so the three lines are parallel.
            foreach (Vector3 shift in new Vector3[] { Vector3.zero, side, side * -1f })
            {
                // Reset for each line, so one line's structure hit does not carry over to the
                // next.
                bool isStructureShield = false;
                if (IsSightBlocked(eye + shift, target + shift, from, to, ref isStructureShield))
                {
                    // A terrain block counts as ground even when a structure is also on that line.
                    groundBlocked++;
                    defilade++;
                }
                else if (isStructureShield)
                {
                    defilade++;
                }
            }

            // For example, 1 terrain and 1 structure-only block give 2, so partial. 2 terrain and
            // 1 structure give 3 with groundBlocked 2, so structure-shielded. 3 terrain blocks
            // give complete.
            if (defilade == 0)
            {
                result = GameConst.CAN_ATTACK_SIGHT_PASSES;
            }
            else if (defilade < 3)
            {
                result = GameConst.CAN_ATTACK_SIGHT_PARTIAL_SHIELDED;
            }
            else if (groundBlocked < 3)
            {
                result = GameConst.CAN_ATTACK_SIGHT_STRUCTURE_SHIELDED;
            }
            else
            {
                result = GameConst.CAN_ATTACK_SIGHT_COMPLETE_SHIELDED;
            }
        }
        return result;
    }

    /// <summary>
    /// 視線が地形で遮られるか。視線の横切る間のマス（GameUtility.GetDistancePointOnLine）の上面が、
    /// そのマスの位置での視線の高さより上にあれば遮られる。横切るマスに構造物（辺以外）が建っていれば isStructureShield を立てる。
    /// </summary>
    private bool IsSightBlocked(Vector3 lineFrom, Vector3 lineTo, MapChip fromMap, MapChip toMap, ref bool isStructureShield)
    {
        bool isBlocked = false;
        Vector3 line = lineTo - lineFrom;
        // Only the horizontal length is used, because tiles are matched to the line by their x and
        // z.
        float lengthSq = line.x * line.x + line.z * line.z;

        foreach (MapChip map in _maps)
        {
            // The attacker's and target's tiles never block their own line.
            if (map == fromMap || map == toMap)
            {
                continue;
            }

            Vector3 p = map.GetMyPoint();
            // A tile counts as crossed when its centre lies closer to the line than
            // SIGHT_CROSS_RADIUS.
            if (GameUtility.GetDistancePointOnLine(p, lineFrom, lineTo) >= SIGHT_CROSS_RADIUS)
            {
                continue;
            }

            // マスの中心に最も近い視線上の点での視線の高さ
            float t = Mathf.Clamp01(((p.x - lineFrom.x) * line.x + (p.z - lineFrom.z) * line.z) / lengthSq);
            // Linear height at t. With a line from y 3 to y 1, t 0.5 gives 2, so a tile top at 2.5
            // blocks.
            float sightY = lineFrom.y + line.y * t;
            // The comparison is strict, so a tile top exactly at sight height does not block.
            if (map.GetPlacePoint().y > sightY)
            {
                // There is no early exit, so later crossed tiles can still set isStructureShield.
                isBlocked = true;
            }
            // Structures are checked whether or not the terrain blocks. Edge structures are
            // skipped because they sit between tiles.
            foreach (Structure structure in GetStructuresOnPos(map.GetFieldPosX(), map.GetFieldPosZ()))
            {
                if (!structure.IsHexSide())
                {
                    isStructureShield = true;
                }
            }
        }
        return isBlocked;
    }

    #endregion

    #region 構造物

    /// <summary>
    /// 構造物を作成する。マスの上面に向きを合わせて置き、SetStatus・SetState の後、
    /// 攻撃対象になるものにはステータス表示（名前・陣営の色・耐久力）を子として付ける。
    /// </summary>
    public void CreateStructures(List<StructureModel> models, List<State> states)
    {
        // The status canvas prefab is loaded once for all structures.
        GameObject canvasPrefab = (GameObject)Resources.Load("Prefabs/UI/StructureStatusCanvas");

        foreach (StructureModel sm in models)
        {
            MapChip map = GetMapByPos(sm.fieldPosX, sm.fieldPosZ);
            Vector3 placePoint = map.GetPlacePoint();

            GameObject prefab = (GameObject)Resources.Load("Prefabs/Structure/" + sm.modelNo);
            // The structure stands on the tile's top surface, rotated from its cardinal direction.
            GameObject obj = Instantiate(prefab, placePoint, GameUtility.GetQuaternionByCardinalDirections(sm.direction));
            // The Structure component is added at runtime, not taken from the prefab.
            Structure structure = obj.AddComponent<Structure>();

            structure.SetStatus(sm, placePoint);
            State state = null;
            // The first State whose number matches is used; with no match, state stays null.
            foreach (State st in states)
            {
                if (st.GetStateNo() == sm.stateNo)
                {
                    state = st;
                    break;
                }
            }
            structure.SetState(state);

            if (structure.IsAttackTarget())
            {
                // SetParent keeps the canvas's world position and makes it follow and be destroyed
                // with the structure.
                GameObject canvas = Instantiate(canvasPrefab, placePoint + STATUS_CANVAS_SHIFT, Quaternion.identity);
                canvas.transform.SetParent(obj.transform);
                StructureStatusCanvas ssc = canvas.GetComponent<StructureStatusCanvas>();
                ssc.SetStructureName(structure.GetStructureName(), state.GetColor());
                ssc.SetNowEndurance(structure.GetNowEndurance(), structure.GetEndurance());
            }

            // Every structure is kept, whether or not it can be attacked.
            _structures.Add(structure);
        }
    }

    /// <summary>
    /// すべての構造物（破壊されたものも含む）
    /// </summary>
    public List<Structure> GetStructures() { return _structures; }

    /// <summary>
    /// 攻撃対象になる構造物（破壊されたものも含む）
    /// </summary>
    public List<Structure> GetStructuresForAttack()
    {
        // A new list is built on each call, so callers may change it freely.
        var result = new List<Structure>();
        foreach (Structure structure in _structures)
        {
            if (structure.IsAttackTarget())
            {
                result.Add(structure);
            }
        }
        return result;
    }

    /// <summary>
    /// 構造物Noの構造物（破壊されたものも含む、無ければ null）
    /// </summary>
    public Structure GetStructureByNo(int no)
    {
        Structure result = null;
        foreach (Structure structure in _structures)
        {
            // Returns the first structure whose number matches.
            if (structure.GetNo() == no)
            {
                result = structure;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// 指定位置にかかる生きている構造物
    /// </summary>
    public List<Structure> GetStructuresOnPos(int x, int z)
    {
        var result = new List<Structure>();
        foreach (Structure structure in _structures)
        {
            // Destroyed structures are skipped, so they no longer block movement or sight.
            if (!structure.IsAlive())
            {
                continue;
            }
            // A structure can cover several positions. The break stops it being added twice for
            // one tile.
            foreach (Vector2Int pos in structure.GetOnPosition())
            {
                if (pos.x == x && pos.y == z)
                {
                    result.Add(structure);
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 指定位置にかかる、他の陣営の生きている攻撃対象の構造物
    /// </summary>
    public List<Structure> GetStructuresOnPosForAttack(int x, int z, int stateNo)
    {
        var result = new List<Structure>();
        foreach (Structure structure in GetStructuresOnPos(x, z))
        {
            // Keeps only attack targets whose state number differs from stateNo.
            if (structure.IsAttackTarget() && structure.GetState().GetStateNo() != stateNo)
            {
                result.Add(structure);
            }
        }
        return result;
    }

    /// <summary>
    /// マウスの下に最初に当たったものが生きている構造物（またはその子）ならその構造物、それ以外は null
    /// </summary>
    public Structure GetStructureOnMouse(Ray ray)
    {
        Structure result = null;
        RaycastHit hit;
        // No layer mask is used, so when a tile or unit is hit first the result is null.
        if (Physics.Raycast(ray, out hit))
        {
            // Walking up the parents maps a child collider to its Structure. The walk stops at the
            // first Structure found, even a dead one.
            for (Transform t = hit.collider.transform; t != null; t = t.parent)
            {
                Structure structure = t.GetComponent<Structure>();
                if (structure != null)
                {
                    if (structure.IsAlive())
                    {
                        result = structure;
                    }
                    break;
                }
            }
        }
        return result;
    }

    #endregion
}
