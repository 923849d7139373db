/*
 * Holds what one unit means to do next. That is an action kind, a move destination and route, or
 * an attack target (a unit or a structure) together with the map chip it stands on. Setters record
 * the purpose and getters read it back, and the current move step is read from the end of the
 * stored route list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionPurpose
{
    //==変数==
    //行為者
    private Unit _me;

    /*- 行動の種類 -*/
    private int _actionKind;
    //残り行動力
    public int _remainderActionPoint;

    /*- 移動 -*/
    private MapChip _moveTargetMap;

    /*- 攻撃 -*/
    //攻撃種別(行動動作で取得するためここに持つ)
    private int _attackType;
    //攻撃対象
    private Unit _attackTargetUnit;
    private Structure _attackTargetStructure;
    //攻撃対象のマップ
    private MapChip _attackTargetMap;
    
    //移動経路
    private List<MapChip> _nowMoveRoutes;

    public ActionPurpose(Unit me)
    {
        _me = me;
        // -1 means no action kind has been set yet; SetMoveTarget or SetActionKind replaces it.
        _actionKind = -1;
        _moveTargetMap = null;
        _attackTargetUnit = null;
        _attackTargetStructure = null;

        // Starting with an empty list lets GetNowMoveMap return null before any route is set,
        // instead of failing.
        _nowMoveRoutes = new List<MapChip>();
    }

    /*
     * 現在の移動行為先マップを取得する
     */
    public MapChip GetNowMoveMap(){
        //移動ルートの最後から取得
        
        MapChip map = null;
        // An empty route gives null; otherwise the last entry is returned, so for a route of three
        // chips index 2 is read.
        if(_nowMoveRoutes.Count > 0){
            var index = _nowMoveRoutes.Count - 1;
            map = _nowMoveRoutes[index];
        }

        return map;
    }

    public void SetNowMoveRoutes(List<MapChip> routes){
        // Only the reference is stored, so later changes the caller makes to the list show up
        // here.
        _nowMoveRoutes = routes;
    }
    public List<MapChip> GetNowMoveRoutes(){
        return _nowMoveRoutes;
    }

    /*
     * アクション種類を返却する
     */
    public int GetActionKind()
    {
        return _actionKind;
    }

    /*
     * アクション種類を格納する
     */
    public void SetActionKind(int actionKind)
    {
        _actionKind = actionKind;
    }
    
    /*
     * 移動対象マップを返却する
     */
    public MapChip GetMoveTargetMap()
    {
        return _moveTargetMap;
    }
    
    /*
     * 移動対象マップを格納する
     */
    public void SetMoveTargetMap(MapChip map)
    {
        _moveTargetMap = map;
    }

    public Unit GetAttackTargetUnit(){
        return _attackTargetUnit;
    }

    public Structure GetAttackTargetStructure(){
        return _attackTargetStructure;
    }

    public MapChip GetAttackTargetMap(){
        return _attackTargetMap;
    }

    /*
     * 移動目的を格納するする
     */
    public void SetMoveTarget(MapChip map){
        //行為種類（移動）
        _actionKind = GameConst.ACTION_PURPOSE_KIND_MOVE;
        //移動対象マップ
        _moveTargetMap = map;
    }

    /*
     * 攻撃目的を格納するする
     */    
    public void SetAttackTarget(Unit unit, int attackType){
        //攻撃種別
        _attackType = attackType;
        //攻撃ターゲットユニット
        _attackTargetUnit = unit;
        //攻撃ターゲットマップ
        _attackTargetMap = unit.GetOnMap();
    }

    /// <summary>
    /// This overload takes the map chip from the caller instead of reading it from the target.
    /// Neither SetAttackTarget overload changes _actionKind or clears the other kind of target.
    /// </summary>
    public void SetAttackTarget(Structure structure, MapChip targetMap, int attackType){
        //攻撃種別
        _attackType = attackType;
        //攻撃ターゲット建造物
        _attackTargetStructure = structure;
        _attackTargetMap = targetMap;
    }

    /*
     *   攻撃種別を返却する
     */
    public int GetAttackType(){
        return _attackType;
    }

}
