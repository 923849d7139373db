/*
 * Holds one map unit's stats, map chip, facing, owning state and queued missions, and plays its
 * move, attack and hit sequences on a two-level state: _actionStatus, which is also pushed to the
 * Animator's "Status" integer, and _actionStatusSub for the step inside it. Callers start an
 * action with MoveOnRoutes or DoAttack, which set both fields. FixedUpdate then steps the unit
 * from chip to chip, or spawns an attack effect and schedules cleanup through
 * GameUtility.DelayMethod coroutines that put the unit back into wait. ReceiveDamage may call
 * destruction, which marks the unit dead and destroys its GameObject after a delay. Most
 * action-point and endurance setters redraw a child UnitStatusCanvas, and UnitMission is a plain
 * order record whose obedience decays at random.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour
{

    //追加回答（ユニットの番号）
    private int _no = -1;
    //追加回答（ユニット名）
    private string _unitName = "noname";
    //追加回答（所属軍隊種類）
    private int _branchOfArmy = -1;
    //追加回答（ユニットのマス）
    private MapChip _map;
    //追加回答（ユニットの番地）
    private Vector3 _position = Vector3.zero;
    //追加回答（ユニットの向き）
    private int _direction;
    //追加回答（ユニットの所属国のデータNo）
    private int _stateNo;
    //追加回答（ユニットの所属国）
    private State _state;

    //追加回答（行動点）
    private int _actionPoint;
    //追加回答（現在の行動点）
    private int _nowActionPoint;
    //追加回答（攻撃力）
    private int _attack;
    //追加回答（防御力）
    private int _defense;
    //追加回答（耐久力）
    private int _endurance;
    //追加回答（現在の耐久力）
    private int _nowEndurance;

    //追加回答（生きているかどうか）
    private bool _isAlive = true;
    //追加回答（メモ）
    private string _note = "";

    //追加回答（受けている命令）
    private List<UnitMission> _unitMissions = new List<UnitMission>();

    //追加回答（攻撃対象）
    private Unit _targetUnit;
    //追加回答（攻撃対象物）
    private Structure _targetStructure;
    //追加回答（攻撃対象物）
    private MapChip _targetMap;
    //追加回答（移動経路）
    private List<MapChip> _moveRoutes = new List<MapChip>();

    // アクション（待機）
    public const int ACTION_STATUS_WAIT = 0;
    // アクション（アクション準備）
    public const int ACTION_STATUS_PREPARE_ACTION = 5;
    // アクション（移動）
    public const int ACTION_STATUS_MOVE = 10;
    // アクション（攻撃）
    public const int ACTION_STATUS_ATTACK = 20;
    // アクション（攻撃される）
    public const int ACTION_STATUS_TOBEATTACK = 30;
    // アクション（アクション終了）
    public const int ACTION_STATUS_END = 80;
    // アクション（破壊）
    public const int ACTION_STATUS_DESTRUCTION = 90;

    // アクション（待機）
    public const int ACTION_STATUS_WAIT_NOACTION = 0;

    // アクション（移動）
    public const int ACTION_STATUS_MOVE_START = 0;
    // アクション（移動）
    public const int ACTION_STATUS_MOVE_NEXT_MAP = 1;
    // アクション（移動）
    public const int ACTION_STATUS_MOVE_NEXT_POSITION = 2;
    // アクション（移動）
    public const int ACTION_STATUS_MOVE_MOVING = 3;

    // アクション（攻撃）
    public const int ACTION_STATUS_ATTACK_START = 0;
    // アクション（攻撃）
    public const int ACTION_STATUS_ATTACK_ATTACKING = 1;

    //追加回答（ユニットのアクション状態）※ Animatorに連動
    private int _actionStatus;
    //追加回答（ユニットのアクション状態・サブ）
    private int _actionStatusSub;
    //追加回答（ユニットの攻撃種類）
    private int _actionAttackType;
    //追加回答（ユニットの移動用ルート番号）
    private int _moveRouteIndex;
    //追加回答（元の位置）
    private Vector3 _fromPosition;
    //追加回答（次の位置）
    private Vector3 _toPosition;
    //追加回答（現在位置）
    private float _nowLocation;

    //追加回答（移動速度）
    public float _speed = 0.05f;

    //追加回答（アクションプラン）
    private ActionPurpose _actionPurpose;

    //追加回答（攻撃時間）
    private float _attackTime = 2.0f;

    // Use this for initialization
    void Start()
    {
        // If SetAttackType is called before Start has run, for example straight after
        // instantiation, the type is reset to NORMAL here.
        _actionAttackType = GameConst.ACTION_ATTACK_TYPE_NORMAL;
        _actionStatus = Unit.ACTION_STATUS_WAIT;
        _actionStatusSub = Unit.ACTION_STATUS_WAIT_NOACTION;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Movement advances by a fixed _speed on every physics step rather than by elapsed time, so
    /// the default 0.05 covers one chip in about 20 fixed steps.
    /// </summary>
    private void FixedUpdate()
    {
        // PREPARE_ACTION, TOBEATTACK, END and DESTRUCTION also pass through without effect,
        // because only the MOVE and ATTACK branches below do any work.
        if (_actionStatus == Unit.ACTION_STATUS_WAIT)
        {
            // 待機
            return;
        }

        if ( _actionStatus == Unit.ACTION_STATUS_MOVE)
        {
            // 移動
            if (_actionStatusSub == Unit.ACTION_STATUS_MOVE_START)
            {
                // 次へ
                _fromPosition = this.transform.position;
                
                // MoveOnRoutes accepts only a non-empty route and resets the index to 0, so this
                // first lookup stays in range.
                MapChip toMap = _moveRoutes[_moveRouteIndex];
                // The target is the chip's place point. The start position was captured before
                // UnitFaceTo, which also snaps the transform onto the current chip.
                _toPosition = toMap.GetPlacePoint();

                // マップのほうを向く
                UnitFaceTo(toMap);

                // _nowLocation is the Lerp fraction along the current leg, running from 0 at the
                // start chip to 1 at the next chip.
                _nowLocation = 0;

                _actionStatusSub = Unit.ACTION_STATUS_MOVE_NEXT_MAP;

                // Returning here means the unit does not move on the step that sets up the leg;
                // interpolation begins on the next fixed step.
                return;
            }

            if (_actionStatusSub == Unit.ACTION_STATUS_MOVE_NEXT_MAP)
            {
                // Vector3.Lerp clamps its fraction to [0,1], so a sum that passes 1 by float
                // rounding still lands exactly on _toPosition.
                _nowLocation += _speed;


                this.transform.position = Vector3.Lerp(_fromPosition, _toPosition, _nowLocation);

                // _map is only updated when a chip is reached, so GetOnMap reports the previous
                // chip for the whole time a leg is being crossed.
                if (_nowLocation >= 1)
                {
                    // 場所の更新
                    _map = _moveRoutes[_moveRouteIndex];
                    
                    // The chip at the old index has become the current one. The next entry, if
                    // there is one, becomes the destination.
                    _moveRouteIndex += 1;

                    // Example: with a route of 3 chips, the index reaches 1 and then 2 here and
                    // starts new legs. When it reaches 3, the else branch ends the move.
                    if (_moveRouteIndex < _moveRoutes.Count)
                    {
                        // マップのほうを向く
                        MapChip toMap = _moveRoutes[_moveRouteIndex];
                        // UnitFaceTo snaps the transform to the chip just reached, so the next leg
                        // starts from that chip's place point.
                        UnitFaceTo( toMap );

                        _fromPosition = this.transform.position;

                        MapChip middleMap = _moveRoutes[_moveRouteIndex];
                        // middleMap is the same chip as toMap above. Its place point is the end of
                        // the new leg.
                        _toPosition = middleMap.GetPlacePoint();
                        _nowLocation = 0;
                    }
                    else
                    {
                        // Reached after the last chip. The unit returns to wait, and the Animator
                        // is told so it leaves the move animation. The route list itself is kept.
                        _moveRouteIndex = 0;
                        _actionStatus = Unit.ACTION_STATUS_WAIT;
                        _actionStatusSub = Unit.ACTION_STATUS_WAIT_NOACTION;
                        this.DoAction(_actionStatus);
                    }
                }
            }

        }
        else if (_actionStatus == Unit.ACTION_STATUS_ATTACK)
        {
            // 攻撃
            
            if (_actionStatusSub == ACTION_STATUS_ATTACK_START)
            {
                // A unit target is checked before a structure target, so if both were set the unit
                // is attacked and the structure fields are left as they are.
                if ( _targetUnit != null )
                {
                    // ターゲットの対象がユニットの場合
                    if (_actionAttackType == GameConst.ACTION_ATTACK_TYPE_NORMAL)
                    {
                        // 十字攻撃
                        GameObject effect = this.ShowEffectAttack(this.GetPosition(), _targetUnit.GetPosition());
                        // The effect stays up for _attackTime (2.0 by default) before the end
                        // handler removes it and returns the unit to wait.
                        StartCoroutine(GameUtility.DelayMethod(_attackTime, () =>
                        {
                            // Passing null clears _targetUnit. ACTION_STATUS_ATTACK_START leaves
                            // the sub-state ready for the next attack.
                            this.EndAttackAction( null, effect, Unit.ACTION_STATUS_WAIT, ACTION_STATUS_ATTACK_START );
                        }));
                    }
                    else if (_actionAttackType == GameConst.ACTION_ATTACK_TYPE_ALLOUT)
                    {
                        // 刺突攻撃

                        GameObject effect = this.ShowEffectAttack(this.GetPosition(), _targetUnit.GetPosition());
                        // The ALLOUT type follows the same timing and cleanup as NORMAL. Only the
                        // chosen type differs.
                        StartCoroutine(GameUtility.DelayMethod(_attackTime, () =>
                        {
                            this.EndAttackAction(null, effect, Unit.ACTION_STATUS_WAIT, ACTION_STATUS_ATTACK_START);
                        }));
                    }
                    else if (_actionAttackType == GameConst.ACTION_ATTACK_TYPE_CHARGE)
                    {
                        // 突き押し攻撃

                        GameObject effect = this.ShowEffectAttack(this.GetPosition(), _targetUnit.GetPosition());
                        // CHARGE takes two delays. After the first, the unit moves a further step
                        // toward the target, and after the second the attack ends.
                        StartCoroutine(GameUtility.DelayMethod(_attackTime, () =>
                        {
                            // Moves 30% of the remaining distance toward the chip the target
                            // occupies when the callback runs. For example, 10 units away becomes
                            // 7 units away.
                            this.DoAttackActionUnit(_targetUnit.GetOnMap(), 0.3f);
                            StartCoroutine(GameUtility.DelayMethod( _attackTime, () =>
                            {
                                this.EndAttackAction(null, effect, Unit.ACTION_STATUS_WAIT, ACTION_STATUS_ATTACK_START);
                            }));
                        }));
                    }

                    // Setting ATTACKING straight away stops later fixed steps from re-entering the
                    // START block, so only one coroutine chain is scheduled per attack.
                    _actionStatusSub = Unit.ACTION_STATUS_ATTACK_ATTACKING;

                }
                else if (_targetStructure != null )
                {
                    // ターゲットの対象が構造物の場合
                    GameObject effect = this.ShowEffectAttack(this.GetPosition(), _targetMap.GetMyPoint());

                    // The structure path aims its effect at the target chip's GetMyPoint and,
                    // after the delay, clears both structure fields itself instead of calling
                    // EndAttackAction.
                    StartCoroutine(GameUtility.DelayMethod(_attackTime, () =>
                    {
                        // Close-range attackers are pulled back onto their own chip, and ranged
                        // attackers turn back to their stored cardinal direction.
                        this.ReturnPositionUnit();

                        _targetStructure = null;
                        _targetMap = null;

                        GameObject.Destroy(effect);
                        
                        this._actionStatus = Unit.ACTION_STATUS_WAIT;
                        this._actionStatusSub = Unit.ACTION_STATUS_WAIT_NOACTION;

                        // Informs the Animator of the return to wait once the attack has finished.
                        this.DoAction(_actionStatus);

                    }));

                    // Set as in the unit branch, so that this delayed cleanup is scheduled only
                    // once.
                    _actionStatusSub = Unit.ACTION_STATUS_ATTACK_ATTACKING;

                }
                else
                {
                    // An attack with neither target falls straight back to wait. The Animator is
                    // not updated on this path.
                    _actionStatus = Unit.ACTION_STATUS_WAIT;
                    _actionStatusSub = Unit.ACTION_STATUS_WAIT_NOACTION;
                    return;
                }

              

                // Later fixed steps in the ATTACKING sub-state do nothing. The delayed callbacks
                // are what finish the attack.
                return;
            }

        }

    }

    /**
     * ユニットの設定
     */
    public void SetUnit( int no, MapChip map, int direction, int stateNo, string unitName, State state)
    {
        _no = no;
        _unitName = unitName;
        _map = map;
        // _position caches the chip's place point, but the transform is not moved here.
        // GetPosition reads the transform, not this field.
        _position = map.GetPlacePoint();
        _direction = direction;
        _stateNo = stateNo;
        _state = state;
        // Colours the flag children found by name, so state must be non-null and those children
        // must exist under this object.
        this.SetBelongUnit(state);
        _isAlive = true;
        // _actionStatusSub is left as it was. Only the top-level status is reset to wait.
        _actionStatus = Unit.ACTION_STATUS_WAIT;
    }

    /**
     * ユニットのナンバーを取得
     */
    public int GetNo()
    {
        return _no;
    }

    /**
     * ユニット名を取得
     */
    public string GetUnitName()
    {
        return _unitName;
    }

    /**
     * ユニットの所属国のデータNoを取得
     */
    public int GetStateNo()
    {
        return _stateNo;
    }

    /**
     * 所属している国データを取得
     */
    public State GetState()
    {
        return _state;
    }

    /**
     * 位置番地を取得
     */
    public Vector3 GetPosition()
    {
        // Returns the live transform position. During a move leg or an attack offset this differs
        // from the cached _position.
        return this.transform.position;
    }

    /**
     * 位置向きを取得
     */
    public int GetDirection()
    {
        return _direction;
    }

    /**
     * setBranchOfArmy
     */
    public void SetBranchOfArmy( int branchOfArmy )
    {
        _branchOfArmy = branchOfArmy;
    }

    /**
     * getBranchOfArmy
     */
    public int GetBranchOfArmy()
    {
        return _branchOfArmy;
    }

    /**
     * setNote
     */
    public void SetNote( string note  )
    {
         _note = note;
    }

    /**
     * getNote
     */
    public string GetNote()
    {
        return _note;
    }

    /**
     * このユニットのいるマップを取得
     */
    public MapChip GetOnMap()
    {
        return _map;
    }

    /**
     * 攻撃モードをの切り替え
     */
    public void SetAttackType( int type )
    {
        // FixedUpdate compares this value with GameConst's NORMAL, ALLOUT and CHARGE attack types
        // to pick the attack sequence.
        _actionAttackType = type;
    }

    /**
     * 攻撃モードの取得
     */
    public int GetAttackType()
    {
        return _actionAttackType;
    }

    /**
     * 行動ポイントを設定する
     */
    public void SetActionPoint( int actionPoint )
    {
        // Sets both the maximum and the current value, so the unit starts with a full pool.
        _actionPoint = actionPoint;
        _nowActionPoint = actionPoint;

        // Needs the child UnitStatusCanvas, because RefreshStatusCanvas looks it up by name.
        RefreshStatusCanvas();
    }

    /**
     * 行動ポイントを取得する
     */
    public int GetActionPoint()
    {
        return _actionPoint;
    }

    /**
     * 現在の行動ポイントを設定する
     */
    public void SetNowActionPoint( int nowActionPoint )
    {
        // No bound is applied, so the current value can be set above _actionPoint or below zero.
        _nowActionPoint = nowActionPoint;

        RefreshStatusCanvas();
    }

    /**
     * 現在の行動ポイントを最大値に設定する
     */
    public void ReSetNowActionPoint()
    {
        _nowActionPoint = _actionPoint;

        RefreshStatusCanvas();
    }

    /**
     * 現在の行動ポイントを取得する
     */
    public int GetNowActionPoint()
    {
        return _nowActionPoint;
    }

    /**
     * 現在の行動ポイントを消費する
     */
    public void SpendActionPoint( int point )
    {
        // No lower bound is applied. For example, spending 5 from 3 leaves -2.
        _nowActionPoint -= point;

        RefreshStatusCanvas();
    }

    /**
     * 耐久力を設定する
     */
    public void SetEndurance( int endurance )
    {
        // Like SetActionPoint, this sets both the maximum and the current value.
        _endurance = endurance;
        _nowEndurance = endurance;

        RefreshStatusCanvas();
    }

    /**
     * 耐久力を取得する
     */
    public int GetEndurance()
    {
        return _endurance;
    }

    /**
     * 現在の耐久力を設定する
     */
    public void SetNowEndurance( int nowEndurance )
    {
        _nowEndurance = nowEndurance;

        RefreshStatusCanvas();
    }

    /**
     * 現在の耐久力を全回復する
     */
    public void ResetNowEndurance()
    {
        // Restores the current value to the maximum set by SetEndurance or SetPotential.
        _nowEndurance = _endurance;

        RefreshStatusCanvas();
    }

    /**
     * 現在の耐久力を取得する
     */
    public int GetNowEndurance()
    {
        return _nowEndurance;
    }

    /**
     * 現在の耐久力を率で取得する
     */
    public float GetNowEnduranceRate()
    {
        // For example, 30 of 40 gives 0.75. With _endurance at 0 the float division gives NaN or
        // infinity instead of throwing.
        return (float)_nowEndurance / _endurance;
    }

    /**
     * 現在の耐久力を消費する
     */
    public void SpendEndurance( int point )
    {
        // Unlike ReceiveDamage, this neither clamps at zero nor destroys the unit.
        _nowEndurance -= point;

        RefreshStatusCanvas();
    }

    /**
     * 攻撃可能な範囲を取得する
     */
    public int GetAttackRange()
    {
        // Ranges come from GameConst per branch. Any unrecognised branch, including the initial
        // -1, gets a range of 1.
        int result = 0;
        switch (_branchOfArmy)
        {
            case GameConst.BRANCH_OF_ARMY_NOTHING:       //歩兵
                result = GameConst.ATTACK_RANGE_NOTHING;
                break;

            case GameConst.BRANCH_OF_ARMY_CAVALRY:       //騎兵
                result = GameConst.ATTACK_RANGE_CAVALRY;
                break;

            case GameConst.BRANCH_OF_ARMY_SPEAR:       //槍兵
                result = GameConst.ATTACK_RANGE_SPEAR;
                break;

            case GameConst.BRANCH_OF_ARMY_BOW:       //弓兵
                result = GameConst.ATTACK_RANGE_BOW;
                break;

            case GameConst.BRANCH_OF_ARMY_ARQUEBUS:       //鉄砲兵
                result = GameConst.ATTACK_RANGE_ARQUEBUS;
                break;

            default:
                result = 1;
                break;
        }
        return result;
    }

    /**
     * 所属軍名を取得する
     */
    public string GetBranchOfArmyName()
    {
        // Unknown branches, including the initial -1, return the same label as
        // BRANCH_OF_ARMY_NOTHING.
        string result = "なし";
        switch (_branchOfArmy)
        {
            case GameConst.BRANCH_OF_ARMY_NOTHING:
                result = "なし";
                break;

            case GameConst.BRANCH_OF_ARMY_CAVALRY:
                result = "騎馬兵";
                break;

            case GameConst.BRANCH_OF_ARMY_SPEAR:
                result = "槍兵";
                break;

            case GameConst.BRANCH_OF_ARMY_BOW:
                result = "弓兵";
                break;

            case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                result = "鉄砲兵";
                break;

            default:
                result = "なし";
                break;
        }

        return result;
    }

    /**
     * 国の色の識別子を設定する
     */
    public void SetBelongFlags(Color stateColor)
    {
        // Each Transform.Find must match a child, or GetComponent on the null result throws.
        // Renderer.material gives each renderer its own material instance, so other units sharing
        // the material keep their colour.
        this.gameObject.transform.Find("Commander.Flag.FlagCloth.001").GetComponent<Renderer>().material.color = stateColor;
        this.gameObject.transform.Find("Soldier.FlagCloth.001").GetComponent<Renderer>().material.color = stateColor;
        this.gameObject.transform.Find("Soldier.FlagCloth.002").GetComponent<Renderer>().material.color = stateColor;
        this.gameObject.transform.Find("Soldier.FlagCloth.003").GetComponent<Renderer>().material.color = stateColor;
        this.gameObject.transform.Find("Soldier.FlagCloth.004").GetComponent<Renderer>().material.color = stateColor;
    }


    /**
     * アクションを起こす
     */
    public void PrepareAction()
    {
        // Only the status field changes and the Animator is not told. IsInAction still reports
        // this unit as busy.
        _actionStatus = Unit.ACTION_STATUS_PREPARE_ACTION;
    }

    /**
     * アクションを終了
     */
    public void EndAction()
    {
        // END is not one of the statuses IsInAction treats as busy, so an ended unit reads as
        // idle.
        _actionStatus = Unit.ACTION_STATUS_END;
    }

    /**
     * ルート内のマップを移動させる
     */
    public void MoveOnRoutes(List<MapChip> moveRoutes)
    {
        // A null or empty route is ignored and leaves the unit's state unchanged.
        if (moveRoutes != null && moveRoutes.Count > 0)
        {
            // The list is stored by reference, so later changes the caller makes to it affect the
            // move in progress.
            this._moveRoutes = moveRoutes;
            this._moveRouteIndex = 0;
            this._actionStatus = Unit.ACTION_STATUS_MOVE;
            this._actionStatusSub = Unit.ACTION_STATUS_MOVE_START;
            // The Animator enters the move state now. FixedUpdate picks up MOVE_START on the next
            // physics step.
            this.DoAction(_actionStatus);
        }
    }

    /**
     * 設定された予定に従ってユニットを移動させる
     */
    public void MoveOnRoutesByActionPurpose()
    {
        // Does nothing without an action plan. GetNowMoveRoutes may still return null or an empty
        // list, which MoveOnRoutes ignores.
        if (_actionPurpose != null)
        {
            List<MapChip> moveRoutes = _actionPurpose.GetNowMoveRoutes();
            MoveOnRoutes(moveRoutes);
        }
    }

    /**
     * 該当するマップの方向に向く
     */
    public void FaceToDirectionToMap(MapChip map)
    {
        // Only rotates the transform. Unlike UnitFaceTo, it does not store _direction and does not
        // snap the position.
        this.transform.localEulerAngles = GameUtility.GetAngleByInt(GameUtility.GetToMapDirectionByMapChip(this._map, map));
    }

    /**
     * 該当するマップの方向に向きかつ、位置を指定する
     */
    public void UnitFaceTo(MapChip map)
    {
        // The direction runs from the chip the unit currently stands on to the given chip.
        _direction = GameUtility.GetToMapDirectionByMapChip(this._map, map); 
        this.transform.localEulerAngles = GameUtility.GetAngleByInt(_direction);
        // The status canvas is turned back toward the main camera after each rotation, so it stays
        // readable.
        StatusCanvasFaceToCamera(Camera.main);

        // 場所の更新
        this.MoveMap(this._map, _direction);
    }

    /**
     * 向きに合わせてマップに移動する
     */
    public void MoveMap(MapChip map, int direction)
    {

        // 場所を更新する
        this._map = map;
        // MoveMap snaps the transform to the chip's place point and sets both the cached position
        // and the facing.
        this._position = map.GetPlacePoint ();

        this.transform.position = _position;

        this._direction = direction;
        this.transform.localEulerAngles = GameUtility.GetAngleByInt(_direction);

    }

    /**
     * 対象の番地にユニットを移動する
     */
    public void MoveUnitToPosition(Vector3 position)
    {
        // Moves only the transform. _map and _position are unchanged, so later snaps return the
        // unit to its recorded chip.
        this.transform.position = position;
    }

    /**
     * ユニットが現在行動中かどうかを取得する
     */
    public bool IsInAction()
    {
        // WAIT, END and any value not listed count as not in action.
        bool result = false;
        switch (this._actionStatus)
        {
            case ACTION_STATUS_PREPARE_ACTION:
                result = true;
                break;
            case ACTION_STATUS_MOVE:
                result = true;
                break;
            case ACTION_STATUS_ATTACK:
                result = true;
                break;
            case ACTION_STATUS_TOBEATTACK:
                result = true;
                break;
            case ACTION_STATUS_DESTRUCTION:
                result = true;
                break;
            default:
                result = false;
                break;

        }

        return result;

    }

    /**
     * 基礎ステータスを設定する
     */
    public void SetPotential(int actionPoint, int attack, int defense, int endurance)
    {
        // Sets the same pairs as SetActionPoint and SetEndurance but does not refresh the status
        // canvas.
        _actionPoint = actionPoint;
        _nowActionPoint = actionPoint;
        _attack = attack;
        _defense = defense;
        _endurance = endurance;
        _nowEndurance = endurance;
    }

    /**
     * 攻撃力を取得する
     */
    public int GetAttack()
    {
        return _attack;
    }

    /**
     * 防御力を取得する
     */
    public int GetDefense()
    {
        return _defense;
    }

    /**
     * ダメージを受ける
     */
    public int ReceiveDamage(int damage)
    {

        _nowEndurance -= damage;
        // Damage that leaves 0 endurance or less destroys the unit; 10 endurance taking 11 damage
        // clamps to 0.
        if (_nowEndurance <= 0)
        {
            _nowEndurance = 0;

            // A unit already at 0 that takes more damage passes this check again and calls
            // destruction again.
            this.destruction();
        }

        // destruction removes the GameObject only after its delay, so the canvas still exists for
        // this refresh.
        RefreshStatusCanvas();

        // Returns the remaining endurance after clamping, so callers see 0 when the unit is
        // destroyed.
        return _nowEndurance;
    }

    /**
     * ユニットへの攻撃を行う
     */
    public void DoAttack(Unit targetUnit, float location)
    {
        _targetUnit = targetUnit;
        this._actionStatus = Unit.ACTION_STATUS_ATTACK;
        this._actionStatusSub = Unit.ACTION_STATUS_ATTACK_START;

        // Status is set before DoAttackActionUnit because that method sends the current
        // _actionStatus (ATTACK) to the Animator.
        this.DoAttackActionUnit(targetUnit.GetOnMap(), location);
    }

    /**
     * 構造物への攻撃を行う
     */
    public void DoAttack(Structure structure, MapChip map, float location)
    {
        _targetStructure = structure;
        _targetMap = map;

        this._actionStatus = Unit.ACTION_STATUS_ATTACK;
        this._actionStatusSub = Unit.ACTION_STATUS_ATTACK_START;

        // For structures, the unit faces and moves toward the given chip rather than toward a
        // unit's position.
        this.DoAttackActionUnit(map, location);
    }

    /**
     * ユニットの攻撃行動
     */
    public void DoAttackActionUnit( MapChip toMap , float location)
    {
        int toDirection;

        // Close-range units turn to a cardinal direction and step toward the target. Ranged units
        // only turn to face it.
        if (IsCloseAttack() == true)
        {
            // 近距離攻撃の場合
            toDirection = GameUtility.GetToMapDirectionByMapChip(this.GetOnMap(), toMap);
            this.UnitFaceToDirectionToCardinal(toDirection);

            // location is the fraction of the way toward the target's place point. For example,
            // 0.5 puts the unit halfway between the two chips.
            this.transform.position = Vector3.Lerp(this.transform.position, toMap.GetPlacePoint(), location);

            this.DoAction(_actionStatus);
        }
        else
        {
            // 遠距離攻撃の場合
            _direction = GameUtility.GetToMapDirectionByVector3(this.GetOnMap().gameObject.transform.position, toMap.gameObject.transform.position);

            Vector3 targetPosition = toMap.GetMyPoint();
            // Raising the look point to the unit's own height keeps LookAt to a turn about the
            // vertical axis, with no tilt.
            targetPosition.y = this.transform.position.y;

            this.transform.LookAt(targetPosition);
            StatusCanvasFaceToCamera(Camera.main);

            this.DoAction(_actionStatus);
        }
        
    }

    /**
     * ユニットを元に位置に戻る
     */
    public void ReturnPositionUnit()
    {
        if (IsCloseAttack() == true)
        {
            // The unit snaps back to the place point of the chip it occupies, undoing the forward
            // Lerp of the attack.
            Vector3 orgPosition = this.GetOnMap().GetPlacePoint();
            this.transform.position = orgPosition;
        }
        else
        {
            // Restores the cardinal facing from _direction, which LookAt may have replaced with an
            // arbitrary angle.
            this.UnitFaceToDirectionToCardinal(this._direction);
        }
    }

    /**
     * ユニットのアクション状態を取得する
     */
    public int GetActionStatus()
    {
        return this._actionStatus;
    }

    /**
     * こちらがユニットの攻撃を受ける側になった場合に呼び出される
     */
    public void UnitToBeAttacked(Unit enemy)
    {

        // The attacker's kind decides the reaction. A close-range attacker is met face to face,
        // and a ranged one only produces a hit effect.
        if (enemy.IsCloseAttack() == true)
        {
            MapChip targetMap = enemy.GetOnMap();
            int toDirection = GameUtility.GetToMapDirectionByMapChip(this.GetOnMap(), targetMap);
            this.UnitFaceToDirectionToCardinal(toDirection);
            // The defender plays the ATTACK animation value while meeting a close-range attacker,
            // but its status field is set to TOBEATTACK below.
            this.DoAction(Unit.ACTION_STATUS_ATTACK);
            this._direction = toDirection;
        }
        else
        {
            GameObject effect = this.ShowEffectToBeAttack(this.GetPosition());
            // A ranged hit clears itself after _attackTime and returns the defender to wait.
            StartCoroutine(GameUtility.DelayMethod(_attackTime, () =>
            {
                GameObject.Destroy(effect);

                this._actionStatus = Unit.ACTION_STATUS_WAIT;
                this._actionStatusSub = Unit.ACTION_STATUS_WAIT_NOACTION;

                this.DoAction(_actionStatus);
            }));
        }

        // Set after both branches, so FixedUpdate ignores this unit until UnitToBeAttackedEnd or
        // the ranged callback sets wait.
        _actionStatus = Unit.ACTION_STATUS_TOBEATTACK;
    }

    /**
     * ユニットの攻撃を受けた側が終了した場合に呼び出せる
     */
    public void UnitToBeAttackedEnd( Unit enemy)
    {

        if (enemy.IsCloseAttack() == true)
        {
            // Only the close-range case changed the Animator in UnitToBeAttacked, so only it is
            // reset here.
            this.DoAction(Unit.ACTION_STATUS_WAIT);
        }
        

        // A destroyed unit keeps DESTRUCTION until destruction's own delayed callback runs.
        if ( this.IsAlive() == true)
        {
            _actionStatus = Unit.ACTION_STATUS_WAIT;
        }
    }

    /**
     * ユニットが生きているかどうかを返す
     */
    public bool IsAlive()
    {
        return this._isAlive;
    }

    /**
     * ユニットの生存フラグを設定する
     */
    public void SetIsAlive( bool isAlive)
    {
        this._isAlive = isAlive;
    }

    /**
     * ユニットの破壊
     */
    public void destruction()
    {
        // DESTRUCTION makes IsInAction true for the 2.0 delay before the object is removed.
        _actionStatus = Unit.ACTION_STATUS_DESTRUCTION;
        _isAlive = false;

        GameObject effect = this.ShowEffectToBeAttack(this.GetPosition());
        StartCoroutine(GameUtility.DelayMethod(2.0f, () =>
        {
            this._actionStatus = Unit.ACTION_STATUS_WAIT;

            GameObject.Destroy(effect);
            // The delay lets the hit effect play before both the effect and this unit's GameObject
            // are destroyed.
            GameObject.Destroy(this.gameObject);

        }));
    }

    /**
     * 攻撃エフェクトを表示する
     */
    public GameObject ShowEffectAttack(Vector3 from, Vector3 to)
    {
        GameObject effectGameObj = null;
        int attackEffectType = this.GetAttackEffectType();
        // Close-range effects sit midway between attacker and target. Bow and arquebus effects
        // start 2 units above the attacker, rotated by _direction.
        if (attackEffectType == GameConst.EFFECT_ATTACK_CLOSE )
        {
            Vector3 middlePoint = Vector3.Lerp(from, to, 0.5f );
            // The -90 degree rotation about X tilts the prefab. The as-cast yields null if the
            // loaded asset is not a GameObject.
            effectGameObj = Instantiate(Resources.Load("Prefabs/Effects/EffectCloseAttack"), middlePoint, Quaternion.Euler(-90, 0, 0)) as GameObject;

        }
        else if (attackEffectType == GameConst.EFFECT_ATTACK_BOW )
        {
            Vector3 middlePoint = from + new Vector3(0, 2.0f, 0);
            GameObject prefabViewObject = (GameObject)Resources.Load("Prefabs/Effects/EffectBowAttack");
            // Uses the _direction stored by DoAttackActionUnit's ranged branch, so the effect
            // points along the cardinal direction of the attack.
            Quaternion rotQuaternion = GameUtility.GetQuaternionByCardinalDirections(_direction);

            effectGameObj = Instantiate(prefabViewObject, middlePoint, rotQuaternion);
        }
        else if (attackEffectType == GameConst.EFFECT_ATTACK_ARQUEBUS )
        {
            Vector3 middlePoint = from + new Vector3(0, 2.0f, 0);

            effectGameObj = Instantiate(Resources.Load("Prefabs/Effects/EffectArquebusAttack"), middlePoint, GameUtility.GetQuaternionByCardinalDirections(_direction)) as GameObject;
        }
        else
        {
            // Matches the close-range effect exactly.
            Vector3 middlePoint = Vector3.Lerp(from, to, 0.5f);
            effectGameObj = Instantiate(Resources.Load("Prefabs/Effects/EffectCloseAttack"), middlePoint, Quaternion.Euler(-90, 0, 0)) as GameObject;
        }

        return effectGameObj;

    }

    /**
     * 攻撃を受けるエフェクトを表示する
     */
    private GameObject ShowEffectToBeAttack(Vector3 pos)
    {
        // The offset is zero, so the effect is placed at the unit's own position.
        Vector3 effectPoint = pos + new Vector3(0, 0, 0);

        return Instantiate(Resources.Load("Prefabs/Effects/EffectToBeAttack"), effectPoint, Quaternion.Euler(-90, 0, 0)) as GameObject;
    }

    /**
     * アクションの実行
     */
    private void DoAction(int actionStatus)
    {
        // The Animator controller's "Status" transitions must use the same numbers as the
        // ACTION_STATUS constants, such as 10 for move and 20 for attack.
        this.GetComponent<Animator>().SetInteger("Status", actionStatus);

    }

    /**
     * 向きをベースに向く
     */
    public void UnitFaceToDirectionToCardinal(int direction)
    {
        this._direction = direction;
        // Stores the direction and sets the rotation together, so ReturnPositionUnit and the
        // ranged effects see the same facing.
        this.transform.localEulerAngles = GameUtility.GetAngleByInt(direction);

        StatusCanvasFaceToCamera(Camera.main);
    }

    /**
     * ユニット色の設定
     */
    public void SetBelongUnit( State state)
    {
        Color stateColor = state.GetColor();
        // These child names differ from those in SetBelongFlags. SetUnit uses this method, so
        // these are the children that must exist.
        this.gameObject.transform.Find("Commander.Flag.Cloth").GetComponent<Renderer>().material.color = stateColor;
        this.gameObject.transform.Find("Soldier.001.Flag.Cloth").GetComponent<Renderer>().material.color = stateColor;
        this.gameObject.transform.Find("Soldier.002.Flag.Cloth").GetComponent<Renderer>().material.color = stateColor;
        this.gameObject.transform.Find("Soldier.003.Flag.Cloth").GetComponent<Renderer>().material.color = stateColor;
        this.gameObject.transform.Find("Soldier.004.Flag.Cloth").GetComponent<Renderer>().material.color = stateColor;
    }

    /**
     * 近距離攻撃かどうか
     */
    public bool IsCloseAttack()
    {
        // Only bow and arquebus are ranged. Every other branch, including unknown values, counts
        // as close range.
        bool result = false;
        switch (this._branchOfArmy)
        {
            case GameConst.BRANCH_OF_ARMY_NOTHING:
                result = true;
                break;

            case GameConst.BRANCH_OF_ARMY_CAVALRY:
                result = true;
                break;

            case GameConst.BRANCH_OF_ARMY_SPEAR:
                result = true;
                break;

            case GameConst.BRANCH_OF_ARMY_BOW:
                result = false;
                break;

            case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                result = false;
                break;

            default:
                result = true;
                break;
        }

        return result;
    }

    /**
     * 攻撃エフェクト種類
     */
    public int GetAttackEffectType()
    {
        int attackEffectType = GameConst.EFFECT_ATTACK_NOTHING;

        // Close range is checked first, so the bow and arquebus checks only see the two ranged
        // branches.
        if (this.IsCloseAttack() == true)
        {
            attackEffectType = GameConst.EFFECT_ATTACK_CLOSE;
        }
        else if (_branchOfArmy == GameConst.BRANCH_OF_ARMY_BOW)
        {
            attackEffectType = GameConst.EFFECT_ATTACK_BOW;
        }
        else if (_branchOfArmy == GameConst.BRANCH_OF_ARMY_ARQUEBUS)
        {
            attackEffectType = GameConst.EFFECT_ATTACK_ARQUEBUS;
        }
        
        return attackEffectType;
    }

    /**
     *攻撃の終了処理 
     */
    private void EndAttackAction(Unit targetUnit, GameObject effect, int actionStatus, int actionStatusSub)
    {
        // The unit returns to its chip or facing before the status and Animator go back to wait.
        this.ReturnPositionUnit();
        // Every FixedUpdate caller passes null here, which clears the target unit once the attack
        // ends.
        this._targetUnit = targetUnit;
        GameObject.Destroy(effect);

        this._actionStatus = actionStatus;
        this._actionStatusSub = actionStatusSub;

        this.DoAction(_actionStatus);
    }

    /**
     * アクションプランを設定する
     */
    public void SetActionPurpose(ActionPurpose actionPurpose)
    {
        // Read by MoveOnRoutesByActionPurpose, which asks the plan for its current route.
        _actionPurpose = actionPurpose;
    }

    /**
     * アクションプランを取得する
     */
    public ActionPurpose GetActionPurpose()
    {
        return _actionPurpose; 
    }

    /**
     * ユニットにセットされたアクションプランを削除する
     */
    public void ClearActionPurpose()
    {
        _actionPurpose = null;
    }

    /**
     * ユニットステータスのキャンパスを取得する
     */
    private UnitStatusCanvas GetUnitStatusCanvas()
    {
        // Transform.Find with a plain name searches only direct children, so the instantiated
        // canvas must be parented directly under this unit.
        GameObject unitCanvasGameObj = this.gameObject.transform.Find("UnitStatusCanvas(Clone)").gameObject;

        return unitCanvasGameObj.GetComponent<UnitStatusCanvas>();
    }

    /**
     * キャンパスのステータス情報をユニットのデータにて更新する
     */
    private void RefreshStatusCanvas()
    {
        UnitStatusCanvas unitStatusCanvas = this.GetUnitStatusCanvas();
        // Both the current and the maximum values are passed, so the canvas can show each pair
        // together.
        unitStatusCanvas.SetNowActionPoint(_nowActionPoint, _actionPoint);
        unitStatusCanvas.SetNowEndurance(_nowEndurance, _endurance);
    }

    /**
     * ユニットステータスの表示・非表示を切り替える
     */
    public void StatusCanvasShowChange()
    {
        UnitStatusCanvas unitStatusCanvas = this.GetUnitStatusCanvas();
        // Toggles the canvas's own active flag. The unit itself stays active.
        if (unitStatusCanvas.gameObject.activeSelf == true)
        {
            unitStatusCanvas.gameObject.SetActive(false);
        }
        else
        {
            unitStatusCanvas.gameObject.SetActive(true);
        }
    }

    /**
     * ユニットのステータスキャンパスをカメラに向かせる
     */
    private void StatusCanvasFaceToCamera(Camera camera)
    {
        // Repeats the lookup in GetUnitStatusCanvas, so the same direct-child requirement applies.
        GameObject unitCanvasGameObj = this.gameObject.transform.Find("UnitStatusCanvas(Clone)").gameObject;
        UnitStatusCanvas unitStatusCanvas = unitCanvasGameObj.GetComponent<UnitStatusCanvas>();
        unitStatusCanvas.FaceToCamera(camera);
    }

    /**
     * 所属別攻撃方法を取得する
     */
    public int GetSelectAttackType()
    {
        int result;

        int max;
        // The bound is the highest attack-type index a branch may draw. Only cavalry and spear use
        // 2, which maps to CHARGE below.
        switch (_branchOfArmy)
        {
            case GameConst.BRANCH_OF_ARMY_NOTHING:       //歩兵
                max = 1;
                break;

            case GameConst.BRANCH_OF_ARMY_CAVALRY:       //騎兵
                max = 2;
                break;

            case GameConst.BRANCH_OF_ARMY_SPEAR:       //槍兵
                max = 2;
                break;

            case GameConst.BRANCH_OF_ARMY_BOW:       //弓兵
                max = 1;
                break;

            case GameConst.BRANCH_OF_ARMY_ARQUEBUS:       //鉄砲兵
                max = 1;
                break;

            default:
                max = 1;
                break;
        }

        int randomValue = GameUtility.GetRandomInt(0, max);

        result = _branchOfArmy;

        // 0 maps to NORMAL, 1 to ALLOUT and 2 to CHARGE. Any other value falls back to NORMAL.
        switch (randomValue)
        {
            case 0:
                result = GameConst.ACTION_ATTACK_TYPE_NORMAL;
                break;
            case 1:
                result = GameConst.ACTION_ATTACK_TYPE_ALLOUT;
                break;
            case 2:
                result = GameConst.ACTION_ATTACK_TYPE_CHARGE;
                break;
            default:
                result = GameConst.ACTION_ATTACK_TYPE_NORMAL;
                break;
        }

        return result;
    }

    /**
     * 攻撃で選択された攻撃方法に対する名称を取得する
     */
    public string GetAttackTypeName()
    {
        // Names the currently set attack type, not one drawn by GetSelectAttackType.
        return GameUtility.GetAttackTypeName(_actionAttackType);
    }

    /**
     * ユニットにミッションを追加する
     */
    public void AddMission(UnitMission um)
    {
        // Missions queue in insertion order, and the head at index 0 is treated as current.
        _unitMissions.Add(um);
    }

    /**
     * ユニットに割り当てられているミッション情報を取得する
     */
    public List<UnitMission> GetUnitMissions()
    {
        // Returns the live list, so callers that change it change this unit's queue.
        return _unitMissions;
    }

    /**
     * ユニットミッションをクリアする
     */
    public void ClearUnitMissions()
    {
        _unitMissions.Clear();
    }

    /**
     * ユニットに割り当てられている先頭のミッション情報を取得する
     */
    public UnitMission GetNowUnitMission()
    {
        UnitMission result = null;

        // Returns null when no missions are queued.
        if (_unitMissions.Count > 0)
        {
            result = _unitMissions[0];
        }

        return result;
    }

    /**
     * セーブ用のデータを取得する
     */
    public SaveUnitModel GetSaveUnitModel()
    {
        SaveUnitModel result = new SaveUnitModel();

        // データNo
        result.no = _no;
        // ユニット名
        result.unitName = _unitName;
        // 所属軍隊種類
        result.branchOfArmy = _branchOfArmy;
        // 行動価値
        result.actionPoint = _actionPoint;
        // 攻撃力
        result.attack = _attack;
        // 防御力
        result.defense = _defense;
        // 耐久力
        result.endurance = _endurance;
        // 向き
        result.direction = _direction;
        // 所属国
        result.stateNo = _stateNo;
        // 現在の行動価値
        result.nowActionPoint = _nowActionPoint;
        // 現在の耐久力
        result.nowEndurance = _nowEndurance;
        // ユニットのミッション
        List<SaveUnitMissionModel> saveUnitMissions = new List<SaveUnitMissionModel>();
        // Each mission is turned into its own save model, keeping queue order so the head mission
        // stays first.
        foreach (UnitMission um in _unitMissions)
        {
            saveUnitMissions.Add(um.GetSaveUnitMissionModel() );
        }
        // Route progress, attack targets and the action plan are not part of the model. Only the
        // status codes of an action in progress are recorded.
        result.unitMissions = saveUnitMissions;
        // 生存フラグ
        result.isAlive = _isAlive;

        // 所属マス
        result.map = _map;
        // マップ位置
        result.position = _position;
        // アクション状態
        result.actionStatus = _actionStatus;
        // アクション状態・サブ
        result.actionStatusSub = _actionStatusSub;

        // マップ内位置
        result.fieldPosX = _map.GetFieldPosX();
        // Reads grid coordinates from _map, so the unit must have a chip, which SetUnit assigns.
        result.fieldPosZ = _map.GetFieldPosZ();

        // メモ
        result.note = _note;

        return result;
    }



}


/**
 * ユニットの行動予定
 */
public class UnitMission
{
    //追加回答（ミッションナンバー）
    private int _no;
    //追加回答（攻撃、進軍、防御）
    private int _missionType;
    //追加回答（ミッションの有効フラグ）
    private bool _isEffective = true;
    //追加回答（攻撃、進軍、防御などのタイプ）
    private int _targetType;
    //追加回答（攻撃、進軍、防御などの対象ＩＤ番号）
    private int _targetNo = -1;
    //追加回答（対象マップのＸ位置）
    private int _targetPosX = -1;
    //追加回答（対象マップのＺ位置）
    private int _targetPosZ = -1;
    //追加回答（将軍の命令に従う度合い）
    private int _obeyLevel = 1;
    //追加回答（従う度合いの減衰）
    private int _decreaseObey = 1;
    //追加回答（見つけた敵を攻撃するかどうか）
    public bool _isAttackNearEnemy = true;

    /**
     * 入力したモデルからセットする
     */
    public void SetMission( UnitMissionModel umm )
    {
        _no = umm.no;
        _missionType = umm.missionType;
        _targetType = umm.targetType;
        _targetNo = umm.targetNo;
        _targetPosX = umm.targetPosX;
        _targetPosZ = umm.targetPosZ;
        _obeyLevel = umm.obeyLevel;
        _decreaseObey = umm.decreaseObey;
        _isAttackNearEnemy = umm.isAttackNearEnemy;

        // Loading from a model always re-enables the mission, whatever its state was when it was
        // saved.
        _isEffective = true;
    }

    /**
     * ミッションを作成する
     */
    public void SetMission(int no, int missionType, int targetType, int targetNo, int targetPosX, int targetPosZ, int obeyLevel, int decreaseObey, bool isAttackNearEnemy)
    {
        _no = no;
        _missionType = missionType;
        _targetType = targetType;
        _targetNo = targetNo;
        _targetPosX = targetPosX;
        _targetPosZ = targetPosZ;
        _obeyLevel = obeyLevel;
        _decreaseObey = decreaseObey;
        _isAttackNearEnemy = isAttackNearEnemy;

        // A newly built mission starts enabled.
        _isEffective = true;
    }

    // ミッションナンバーを取得する
    public int GetNo()
    {
        return _no;
    }

    // ミッションナンバーをセットする
    public void SetNo(int no)
    {
        _no = no;
    }

    // ミッションタイプを取得する
    public int GetMissionType()
    {
        return _missionType;
    }

    // 有効なミッションタイプを取得する
    public int GetEffectMissionType()
    {
        // A disabled mission reports UNIT_MISSION_TYPE_NONE, so callers that use this method treat
        // it as having no order.
        int result = GameConst.UNIT_MISSION_TYPE_NONE;

        if (_isEffective)
        {
            result = _missionType;
        }

        return result;
    }

    // 有効フラグを入れる
    public void SetEffective(bool isEffective)
    {
        _isEffective = isEffective;
    }

    // 有効かどうかを返す
    public bool IsEffective()
    {
        return _isEffective;
    }

    // ターゲットタイプを取得する
    public int GetTargetType()
    {
        return _targetType;
    }

    // ターゲットナンバーを取得する
    public int GetTargetNo()
    {
        return _targetNo;
    }

    // ターゲットマップのＸ位置を保存する
    public void SetTargetPosX( int targetPosX )
    {
        _targetPosX = targetPosX;
    }

    // ターゲットマップのＸ位置を取得する
    public int GetTargetPosX()
    {
        return _targetPosX;
    }

    // ターゲットマップのＺ位置を保存する
    public void SetTargetPosZ( int targetPosZ )
    {
        _targetPosZ = targetPosZ;
    }

    // ターゲットマップのＺ位置を取得する
    public int GetTargetPosZ()
    {
        return _targetPosZ;
    }

    // 従う傾向を設定する
    public void SetObeyLevel(int obeyLevel)
    {
        _obeyLevel = obeyLevel;
    }

    // 従う傾向を取得する
    public int GetObeyLevel()
    {
        return _obeyLevel;
    }

    // 従う傾向に対する減衰を設定する
    public void SetDecreaseObey(int decreaseObey)
    {
        _decreaseObey = decreaseObey;
    }

    // 従う傾向に対する減衰を取得する
    public int GetDecreaseObey()
    {
        return _decreaseObey;
    }

    // 見つけた敵を攻撃するかどうかのフラグを設定する
    public void SetIsAttackNearEnemy(bool isAttackNearEnemy)
    {
        _isAttackNearEnemy = isAttackNearEnemy;
    }

    // 見つけた敵を攻撃するかどうかのフラグを取得する
    public bool IsAttackNearEnemy() 
    {
        return _isAttackNearEnemy;
    }

    /**
     * 減衰に基づいて有効かどうかを返す
     */
    public bool IsEffectiveWithDecreaseObey()
    {
        if (_isEffective)
        {
            int randomValue = GameUtility.GetRandomInt(0, _decreaseObey);
            // Each call removes a random amount bounded by _decreaseObey. For example, with the
            // defaults of 1 and 1, a first draw of 1 leaves 0, which is still effective. A second
            // draw of 1 gives -1 and disables the order.
            _obeyLevel -= randomValue;

            // Zero is still effective. Only a negative level disables the mission.
            if (_obeyLevel < 0)
            {
                // 無効にする
                _isEffective = false;
            }
        }
        // Once disabled, no further decay happens and the result stays false until
        // SetEffective(true) or SetMission enables it again.
        return _isEffective;
    }

    /**
     * セーブの定義を取得する
     */
    public SaveUnitMissionModel GetSaveUnitMissionModel()
    {
        // Saves the effective flag too, although SetMission from a model always sets it back to
        // true.
        SaveUnitMissionModel result = new SaveUnitMissionModel();

        // ミッションナンバー
        result.no = _no;

        // ミッションタイプ
        result.missionType = _missionType;

        // 有効フラグ
        result.isEffective = _isEffective;
        // ターゲットの種類
        result.targetType = _targetType;
        // ターゲットのナンバー
        result.targetNo = _targetNo;
        // ターゲットの位置
        result.targetPosX = _targetPosX;
        result.targetPosZ = _targetPosZ;
        // 服従度
        result.obeyLevel = _obeyLevel;
        // 服従度に対する減衰
        result.decreaseObey = _decreaseObey;
        // 見つけた敵を攻撃するかどうか
        result.isAttackNearEnemy = _isAttackNearEnemy;

        // The decayed obedience level is saved, so a reloaded mission keeps its reduced value.
        return result;
    }

}
