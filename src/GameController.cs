/*
 * Runs one battle of a two-side hex tactics game. Start reads a scenario file, builds the terrain,
 * sides, structures and units, and hands control to the starting side after a three-second pause.
 * Play is driven by three integers, _mode, _modeLevel1 and _modeLevel2: Update advances them for
 * player turns, FixedUpdate for computer turns, and the UI button handlers set them to enter move
 * or attack selection. Computer units wait in the _nonPlayerUnits queue and are planned one at a
 * time by MakeActionPurpose and its mission variants, which read the reachable and attackable
 * marks that FieldManager writes onto the tiles. Every resolved loss calls CheckScinarioEnd, which
 * can finish the game, and StateActionEnd swaps sides 1 and 2 and counts turns. The whole game
 * state can be written to a JSON file and rebuilt from it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using System.IO;

using UnitModel = MapEditor.UnitModel;
using StateModel = MapEditor.StateModel;
using MapModel = MapEditor.MapModel;
using StructureModel = MapEditor.StructureModel;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// シナリオマネージャー
    /// </summary>
    private ScinarioManager _scinarioManager = new ScinarioManager();

    /// <summary>
    /// フィールドマネージャー
    /// </summary>
    public FieldManager _fieldManager;

    /// <summary>
    /// 陣営リスト
    /// </summary>
    private List<State> _states = new List<State>();

    /// <summary>
    /// ユニットリスト
    /// </summary>
    private List<Unit> _units = new List<Unit>();


    /// <summary>
    /// 汎用制御１（モード１：未操作、２：行動選択、３：移動、４：攻撃）
    /// </summary>
    private int _mode = GameConst.MODE_PLAYER_ACTION;

    /// <summary>
    /// 汎用制御レベル１
    /// </summary>
    private int _modeLevel1 = 0;

    /// <summary>
    /// 汎用制御レベル２
    /// </summary>
    private int _modeLevel2 = 0;


    /// <summary>
    /// 現在の行動を選択中の陣営
    /// </summary>
    private int  _nowInActionStateNo = 1;

    /// <summary>
    /// 操作非プレイヤーのユニットリスト
    /// </summary>
    private List<Unit> _nonPlayerUnits = new List<Unit>();




    /// <summary>
    /// シングルクリック
    /// </summary>
    private bool  _isSingleClick = false;

    /// <summary>
    /// 選択中マップ
    /// </summary>
    private MapChip _selectedMap = null;

    /// <summary>
    /// 選択中ユニット
    /// </summary>
    private Unit _selectedUnit = null;

    /// <summary>
    /// メインカメラ
    /// </summary>
    [SerializeField]
    public Camera _mainCamera = null;

    /// <summary>
    /// システムキャンバス
    /// </summary>
    [SerializeField]
    public Canvas _cameraCanvas = null;

    /// <summary>
    /// ポイントダウン位置
    /// </summary>
    private Vector2 _pointDown = Vector2.zero;

    /// <summary>
    /// クリック回数
    /// </summary>
    private int  _clickCount = 0;

    /// <summary>
    /// クリック回数を判定するタイミング
    /// </summary>
    private float  _doubleClickTiming = 0.2f;

    /// <summary>
    /// 表示固定フラグ
    /// </summary>
    private bool _isShowFixed = false;

    /// <summary>
    /// ターン数
    /// </summary>
    private int _turn = 1;

    /// <summary>
    /// 動作マスク[Panel]
    /// </summary>
    public GameObject _maskCanvas = null;


    /// <summary>
    /// システムメニューパネル表示フラグ
    /// </summary>
    private bool _isSysMenuActive = false;

    /// <summary>
    /// 選択地点での動作情報
    /// </summary>
    private struct HoldAction{ 
        /// <summary>
        /// 汎用制御１
        /// </summary>
        public int  _mode;

        /// <summary>
        /// 汎用制御レベル１
        /// </summary>
        public int  _modeLevel1;

        /// <summary>
        /// 汎用制御レベル２
        /// </summary>
        public int  _modeLevel2;
    }

    /// <summary>
    /// 選択地点での動作情報
    /// </summary>
    private HoldAction _holdAction;








    /// <summary>
    /// シナリオファイル名
    /// </summary>
    private static string _scinarioFileName = null;

    /// <summary>
    /// プレイヤー陣営の陣営No
    /// </summary>
    private static List<int> _playerStateNo = new List<int> {};

    /// <summary>
    /// 開始時の陣営の陣営No
    /// </summary>
    private static int _startActionStateNo = 1;

    /// <summary>
    /// 終了確認メッセージを表示するか
    /// </summary>
    private bool _isTurnChangeDialogShow = true;

    /// <summary>
    /// 勝利条件リスト
    /// </summary>
    private List<VictoryCondition> _victoryConditions = new List<VictoryCondition>();




    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        // メインカメラは処理の都合上、このmainメソッド内で取得する。
        _mainCamera = Camera.main;



        // A new manager is made on each Start. LoadState, CreateStructures and DeployUnits later
        // read the states, structures and units back from this instance, so it must be the one
        // that loads the file below.
        _scinarioManager = new ScinarioManager();
        // Both menus start hidden. The system menu is shown only by its button, and the command
        // panel only when an own unit is selected.
        ClearSystemMenuPanel();
        ClearCommandPanel();

        // _scinarioFileName is static, so a value set through SetScinarioFile before this scene
        // starts is still there when Start runs. Null means no scenario was chosen, and the
        // default file is used with sides 1 and 2 both player-controlled.
        if (_scinarioFileName == null)
        {
            _scinarioFileName = "00_Default.scsin";   //モデルファイルが特に指定されていない場合は00_Default.scsin

            //プレイヤーに陣営のみ指定されていない場合には1,2を追加
            AddPlayerState(1);
            AddPlayerState(2);
        }

        // ファイル一覧取得
        string fileName = Application.dataPath + "/Resources/Scinario/" + _scinarioFileName;

        // The file is opened by a path under Application.dataPath rather than through
        // Resources.Load, so it must exist on disk at that location at run time.
        ScinarioModel scinarioModel = _scinarioManager.GetScinarioDataFromFile(fileName);

        // 勝利条件内容読み込み
        foreach (VictoryConditionModel vcm in scinarioModel.victoryConditions)
        {
            // Each scenario condition is copied into a runtime VictoryCondition.
            // CheckVictoryConditionResult later sets its cleared flag, and CheckScinarioEnd reads
            // that flag to build the result text.
            VictoryCondition vc = new VictoryCondition(vcm.no, vcm.stateNo, vcm.type, vcm.target, vcm.targetNo, vcm.posX, vcm.posZ);
            _victoryConditions.Add(vc);
        }

        // 地形作成
        _fieldManager.CreateFields(
            scinarioModel.maps,
            scinarioModel.fieldWidth,
            scinarioModel.fieldHeight,
            scinarioModel.maxAltitude
            );
        // 陣営内容読み込み
        LoadState();

        //構造物
        _fieldManager.CreateStructures(_scinarioManager.GetStructures(), _states);

        //ユニット
        DeployUnits();

        // Terrain is built before LoadState, and sides are loaded before structures and units
        // because CreateStructures and CreateUnit both look sides up in _states.
        // _startActionStateNo is static and set through SetStartPlayerState. The turn counter
        // starts at 1 here, and only StateActionEnd raises it.
        _nowInActionStateNo = _startActionStateNo;
        _turn = 1;
        // Precondition: the scenario must contain a side numbered _startActionStateNo.
        // GetNowActionState returns null when no side matches, and its result is dereferenced on
        // the next lines.
        State state = GetNowActionState();
        ShowStateInformation(state);

        string stateName = GameUtility.GetStringWithLightColorTag(state.GetStateName(), state.GetColor());
        PutMessage(stateName + "の行動。");

        // Only the acting side's units are listed. StateActionEnd clears and rebuilds the list at
        // every side change.
        ShowUnitListAtState(_nowInActionStateNo);

        //カメラの初期位置を調整
        _mainCamera.GetComponent<MainCameraController>().SetDefaultPositionByMapSize(
            _fieldManager.GetMaxFieldPosX(),
            _fieldManager.GetMaxFieldPosZ()
            );

        //セーブ・ロード抑制
        GameObject packMenuPanel = _cameraCanvas.transform.Find("SystemMenuPanel").gameObject;
        // Save and load stay disabled during the opening delay. ActionStart turns them on only
        // when the acting side is player-controlled, so saving is possible only during player
        // turns.
        packMenuPanel.transform.Find("SystemSaveButton").GetComponent<Button>().interactable = false;
        packMenuPanel.transform.Find("SystemLoadButton").GetComponent<Button>().interactable = false;




        // 開始前演出
        StartCoroutine(GameUtility.DelayMethod(3f, () =>
        {
            // The acting side gets control only when this delayed callback runs, three seconds
            // after Start.
            ActionStart();

        }));

    }

    /// <summary>
    /// 各陣営の初回動作を開始する
    /// </summary>
    private void ActionStart() {
        
        // The same split is repeated at the end of StateActionEnd. A player side waits for tile
        // clicks in Update, while a computer side is queued and then driven step by step from
        // FixedUpdate.
        if (IsPlayerAction(_nowInActionStateNo))
        {
            _mode = GameConst.MODE_PLAYER_ACTION;
            _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT;
            _modeLevel2 = 0;
            // The end-turn button is usable only during a player turn. A computer side ends its
            // own turn from the ACTION_END step of NonPlayerAction.
            _cameraCanvas.transform.Find("StateActionEndButton").GetComponent<Button>().interactable = true;

            //セーブ・ロード許可
            GameObject packMenuPanel = _cameraCanvas.transform.Find("SystemMenuPanel").gameObject;
            packMenuPanel.transform.Find("SystemSaveButton").GetComponent<Button>().interactable = true;
            packMenuPanel.transform.Find("SystemLoadButton").GetComponent<Button>().interactable = true;
        }
        else
        {
            // The queue must be filled before the mode changes. The first FixedUpdate in computer
            // mode takes units from _nonPlayerUnits, and if the queue is empty it ends the side's
            // turn at once.
            SetNonPlayerUnit(_nowInActionStateNo);

            _mode = GameConst.MODE_NON_PLAYER_ACTION;
            _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_START;
            _cameraCanvas.transform.Find("StateActionEndButton").GetComponent<Button>().interactable = false;

            //セーブ・ロード抑制
            GameObject packMenuPanel = _cameraCanvas.transform.Find("SystemMenuPanel").gameObject;
            packMenuPanel.transform.Find("SystemSaveButton").GetComponent<Button>().interactable = false;
            packMenuPanel.transform.Find("SystemLoadButton").GetComponent<Button>().interactable = false;
        }
    }


    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        //タッチ判定
        //タッチだと判定仕切れるのでマウスで確認。
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // Hover and click handling run only when the pointer is not over a UI element, so pressing
        // a button does not also select the tile behind it.
        if (EventSystem.current.IsPointerOverGameObject() == false)
        {
            // プレイヤーの操作時
            if(Input.GetMouseButtonDown(0)) {
                // The press position is stored so that IsClick can compare it with the release
                // position and tell a click from a camera drag.
                _pointDown = Input.mousePosition;
            }

            // The field panel is cleared every frame and refilled only for the tile under the
            // pointer, so moving off the field leaves it blank.
            ClearMapInformation();
            ClearStructureInformation();
            ClearFieldUnitInformation();

            // SelectMap resolves the camera ray to a tile. The returned tile is also captured by
            // the click coroutine below and used for a double click.
            MapChip map = _fieldManager.SelectMap(ray);
            if (map != null)
            {
                ShowMapInformation(map);

                List<Structure> structures = _fieldManager.GetStructuresOnPos(map.GetFieldPosX(), map.GetFieldPosZ());
                if(structures.Count > 0)
                {
                    // Only the first structure on the tile is flagged as selected, although the
                    // information panel receives the whole list.
                    structures[0]._isSelect = true;
                    ShowStructureInformation(structures);
                }

                Unit unit = GetUnitOnMap(map);
                if (unit != null)
                {
                    ShowFieldUnitInformation(unit);                    
                }
            }

            // Every short click raises _clickCount and starts a coroutine that reads the count 0.2
            // s later. If a second click lands inside that window, the first coroutine sees 2 and
            // treats the pair as a double click.
            if(IsClick()) {
                _clickCount++;

                StartCoroutine(GameUtility.DelayMethod(_doubleClickTiming,() =>
                {

                    // Each coroutine resets the count when it fires. For a double click the second
                    // coroutine therefore sees 0 and does nothing.
                    if (_clickCount == 1)
                    {
                        _isSingleClick = true;
                    }
                    //ダブルクリック：フィールドの中央に移動
                    else if (_clickCount >= 2 && map != null)
                    {
                        // Moving the camera 80 units back along its own forward axis from the
                        // tile's point leaves the tile straight ahead in view. The single-click
                        // flag is cleared so the double click does not also select a unit.
                        Vector3 targetPoint = map.GetMyPoint() - _mainCamera.transform.forward * 80f;
                        _mainCamera.GetComponent<MainCameraController>().SetPosition(targetPoint);
                        _isSingleClick = false;
                    }
                    _clickCount = 0;
                }));
            }
        }

        // プレイヤーの操作時
        if(_mode == GameConst.MODE_PLAYER_ACTION) {
            // PlayerAction runs every frame of a player turn, even when the pointer is over UI.
            // Each of its steps makes its own pointer and click checks.
            PlayerAction(ray);
        }
    }

    /// <summary>
    /// FPSごとの更新処理
    /// </summary>
    private void FixedUpdate()
    {
        // Computer turns advance on the fixed timestep, and each call performs at most one step of
        // NonPlayerAction's state machine.
        if(_mode == GameConst.MODE_NON_PLAYER_ACTION)
        {
            NonPlayerAction();
        }
    }


    /// <summary>
    /// プレイヤー時の動作内容
    /// </summary>
    /// <param name="ray">ray</param>
    private void PlayerAction(Ray ray)
    {
        // _modeLevel1 selects the phase of a player turn and _modeLevel2 the sub-step inside a
        // move or an attack. Every path back to idle resets both values to their *_ACTION_WAIT
        // constants.
        if (_modeLevel1 == GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT)
        {
            MapChip map = _fieldManager.SelectMap(ray);
            if(map != null)
            {
                // _isSingleClick is raised by Update's click coroutine, so a selection happens
                // about 0.2 s after a confirmed single click and never on a double click.
                if (_isSingleClick)
                {
                    Unit unit = GetUnitOnMap(map);
                    if (unit != null)
                    {
                        // Any unit's details are shown, but only a unit of the acting side becomes
                        // selected and opens the command panel.
                        ShowUnitInformation(unit);

                        if (unit.GetStateNo() == _nowInActionStateNo)
                        {
                            _selectedUnit = unit;
                            ShowCommandPanel(_selectedUnit, _selectedUnit.GetPosition());

                            _selectedMap = map;
                            // The hold flag keeps the unit's tile highlighted while the command
                            // panel is open. ClearAllMapStatus releases it when the command is
                            // cancelled or finished.
                            map.SetIsHoldSelect(true);

                            _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_COMMAND_SELECT;
                            _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ACTION_WAIT;
                        }
                    }
                    else
                    {
                        _selectedUnit = null;
                    }

                    // The flag is consumed even when the click hit an empty tile or an enemy, so
                    // each single click is acted on only once.
                    _isSingleClick = false;

                    return;
                }
            }
        }
        else if(_modeLevel1 == GameConst.MODE_PLAYER_LEVEL1_COMMAND_SELECT)
        {
            // During command selection, a click on the field rather than on the panel cancels it.
            // The panels are hidden, the highlight is released and the turn goes back to waiting
            // for a selection.
            if(IsClick() && EventSystem.current.IsPointerOverGameObject() == false)
            {
                ClearUnitInformation();
                ClearCommandPanel();

                _fieldManager.ClearAllMapStatus(_selectedMap);
                _selectedMap = null;

                // In this same frame Update has just counted the click and started its coroutine.
                // Resetting the count means that coroutine sees 0 and does not also report a
                // single click.
                _clickCount = 0;
              
                _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT;
                _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ACTION_WAIT;

                return;
            }
        }
        else if (_modeLevel1 == GameConst.MODE_PLAYER_LEVEL1_ACTION_MOVE)
        {
            //移動処理
            ClearMapInformation();
            ClearStructureInformation();
            ClearFieldUnitInformation();

            //移動を行うマスの選択中
            if (_modeLevel2 == GameConst.MODE_PLAYER_LEVEL2_COMMAND_MOVE_SELECT) {
                // SearchCanMoveMap, called from OnMoveButtonClick, marked the reachable tiles.
                // This step reads the _workCanMove and _workActionPoint values it left on them.
                MapChip selectMap2 = _fieldManager.SelectMap(ray);

                if(selectMap2 != null) {
                    ShowMapInformation(selectMap2);

                    List<Structure> structures = _fieldManager.GetStructuresOnPos(selectMap2.GetFieldPosX(), selectMap2.GetFieldPosZ());
                    if(structures.Count > 0)
                    {
                        structures[0]._isSelect = true;
                        ShowStructureInformation(structures);

                    }

                    Unit unit = GetUnitOnMap(selectMap2);
                    if (unit != null)
                    {
                        ShowFieldUnitInformation(unit);
                    }

                    // プレイヤーの入力
                    if(Input.GetMouseButtonDown(0)) {
                        // _pointDown is refreshed here too, because OnMoveButtonClick zeroed it
                        // and IsClick ignores a release while it is zero.
                        _pointDown = Input.mousePosition;
                    }

                    if (IsClick())
                    {
                        MapChip nowUnitMap = _selectedUnit.GetOnMap();

                        //移動に進んでよい所かの判定
                        if (selectMap2._workCanMove && selectMap2 != nowUnitMap)
                        {
                            //行動目的->移動へ
                            ActionPurpose ap = new ActionPurpose(_selectedUnit);

                            //移動ルート作成
                            List<MapChip> routes = GetMoveRoutes(_selectedUnit, nowUnitMap, selectMap2);
                            // GetMoveRoutes walks back from the goal along rising work values, so
                            // it needs the search results still stored on the tiles.
                            ap.SetNowMoveRoutes(routes);
                            _selectedUnit.SetActionPurpose(ap);

                            //目的地での残り移動ポイント（消費ポイント）のセット
                            int lastIndex = routes.Count - 1;
                            // The route's last tile is the goal, and its work value holds the
                            // points the search left on arrival. For example, 10 points and a path
                            // costing 6 leave 4, which becomes the unit's current points.
                            int routeMoveCost = routes[lastIndex]._workActionPoint;
                            Debug.Log("moveCost[" + routeMoveCost + "]");
                            _selectedUnit.SetNowActionPoint(routeMoveCost);

                            //移動実行表示
                            string unitName = GameUtility.GetStringWithLightColorTag(_selectedUnit.GetUnitName(), _selectedUnit.GetState().GetColor());

                            _fieldManager.ClearAllMapStatus(_selectedMap);
                            _selectedMap = null;

                            // The move itself starts on the next frame, in the MOVE_START step.
                            _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_MOVE_START;
                        }
                        else
                        {
                            _fieldManager.ClearAllMapStatus(_selectedMap);
                            _selectedMap = null;

                            _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT;
                            _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ACTION_WAIT;
                        }

                        _clickCount = 0;

                        return;
                    }
                }
            }

            //移動中
            else if (_modeLevel2 == GameConst.MODE_PLAYER_LEVEL2_MOVE_START)
            {
                // The unit follows the routes stored on its purpose. The next step polls
                // IsInAction until the move is over.
                _selectedUnit.MoveOnRoutesByActionPurpose();
                _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_MOVING;

                return;
            }

            //移動完了待ち
            else if (_modeLevel2 == GameConst.MODE_PLAYER_LEVEL2_MOVING)
            {
                // The turn stays in this step every frame until the move ends. After that, the
                // info panel and the unit's list row show the reduced points.
                if (_selectedUnit.IsInAction() == false)
                {
                    ShowUnitInformation(_selectedUnit);
                    UpdateUnitListItem(_selectedUnit);

                    _clickCount = 0;

                    _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT;
                    _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ACTION_WAIT;
                }

                return;
            }
        }
        else if (_modeLevel1 == GameConst.MODE_PLAYER_LEVEL1_ACTION_ATTACK)
        {
            //攻撃処理
            ClearMapInformation();
            ClearStructureInformation();
            ClearFieldUnitInformation();

            //選択中
            if (_modeLevel2 == GameConst.MODE_PLAYER_LEVEL2_COMMAND_ATTACK_SELECT)
            {
                // SelectCommandAttack marked the tiles in range through SearchCanAttackMap. A
                // structure under the pointer is highlighted only when its tile carries that mark.
                MapChip selectMap3 = _fieldManager.SelectMap(ray);
                Structure structure = _fieldManager.GetStructureOnMouse(ray);
                if (structure != null && selectMap3 != null && selectMap3._workCanAttack)
                {
                    structure.SetIsSelect(true);
                }

                if (selectMap3 != null)
                {
                    ShowMapInformation(selectMap3);

                    List<Structure> structures = _fieldManager.GetStructuresOnPos(selectMap3.GetFieldPosX(), selectMap3.GetFieldPosZ());
                    if (structures.Count > 0)
                    {
                        ShowStructureInformation(structures);
                    }

                    Unit unit = GetUnitOnMap(selectMap3);
                    if (unit != null)
                    {
                        ShowFieldUnitInformation(unit);
                    }

                    // プレイヤーの入力
                    if(Input.GetMouseButtonDown(0)) {
                        _pointDown = Input.mousePosition;
                    }
                    if (IsClick())
                    {
                        // GetOnEnemy looks for a living unit of another side on the clicked tile.
                        // Enemy structures on the same tile are collected separately, using the
                        // same side test.
                        Unit onEnemy = GetOnEnemy(selectMap3.GetFieldPosX(), selectMap3.GetFieldPosZ(), _selectedUnit.GetStateNo());
                        List<Structure> onEnemyStructures = _fieldManager.GetStructuresOnPosForAttack(selectMap3.GetFieldPosX(), selectMap3.GetFieldPosZ(), _selectedUnit.GetStateNo());

                        //攻撃に進んでよい所かの判定
                        if (selectMap3._workCanAttack && (onEnemy != null || onEnemyStructures.Count > 0))
                        {
                            //行動目的->攻撃へ
                            ActionPurpose ap = new ActionPurpose(_selectedUnit);
                            if (onEnemy != null)
                            {
                                //攻撃対象の設定
                                ap.SetAttackTarget(onEnemy, _selectedUnit.GetAttackType());
                                // The attack animation starts on the next frame, in
                                // ATTACK_UNIT_START.
                                _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ATTACK_UNIT_START;
                            }else if(onEnemyStructures.Count > 0) {

                                // The structure to hit is the first living target whose side faces
                                // the attacker, in the order GetTargetStructureOnMapByPriority
                                // works out.
                                Structure structure2 = GetTargetStructureOnMapByPriority(_selectedUnit, selectMap3);
                                Vector2Int targetPos = GetNearPosStructureOnPos(_selectedUnit, structure2);
                                MapChip targetMap = _fieldManager.GetMapByPos(targetPos.x, targetPos.y);
                                structure2._isSelect = true;

                                //攻撃対象の設定
                                ap.SetAttackTarget(structure2,selectMap3, _selectedUnit.GetAttackType());

                                // The structure attack starts on the next frame. The stored target
                                // tile is the clicked tile.
                                _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ATTACK_STRUCTURE_START;
                            }

                            _selectedUnit.SetActionPurpose(ap);
                        }
                        else
                        {
                            _selectedUnit = null;

                            _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT;
                            _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ACTION_WAIT;
                        }
                        _clickCount = 0;

                        _fieldManager.ClearAllMapStatus(_selectedMap);

                        return;
                    }
                }
            }
            //攻撃実行
            else if (_modeLevel2 == GameConst.MODE_PLAYER_LEVEL2_ATTACK_UNIT_START)
            {
                // UnitToBeAttacked is sent when the animation starts and UnitToBeAttackedEnd when
                // it finishes. Damage is applied only in the ATTACKING_UNIT step.
                Unit toUnit = _selectedUnit.GetActionPurpose().GetAttackTargetUnit();

                string unitName = GameUtility.GetStringWithLightColorTag( _selectedUnit.GetUnitName(), _selectedUnit.GetState().GetColor());
                string toName = GameUtility.GetStringWithLightColorTag( toUnit.GetUnitName(), toUnit.GetState().GetColor());
                PutMessage(unitName + "が" + toName + "に攻撃！");

                // The attack type chosen on the command panel stays on the unit until the result
                // is settled, because the damage formula reads it from there.
                _selectedUnit.DoAttack(toUnit, 0.3f);

                toUnit.UnitToBeAttacked(_selectedUnit);

                _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ATTACKING_UNIT;

                return;
            }
            //攻撃完了待ち
            else if (_modeLevel2 == GameConst.MODE_PLAYER_LEVEL2_ATTACKING_UNIT)
            {
                if(_selectedUnit.IsInAction() == false)
                {
                    // Damage is settled only after the attacker's animation has ended.
                    Unit toUnit = _selectedUnit.GetActionPurpose().GetAttackTargetUnit();
                    //攻撃 -> 移動へ
                    MapChip dmgNowMap = toUnit.GetOnMap();
                    toUnit.UnitToBeAttackedEnd(_selectedUnit);

                    // A normal or charge attack costs KeepingActionTime (5 points). An all-out
                    // attack costs whatever is left, read here before any spending, so a unit with
                    // 12 points spends all 12.
                    int spendActionPoint = KeepingActionTime;
                    if(_selectedUnit.GetAttackType() == GameConst.ACTION_ATTACK_TYPE_ALLOUT)
                    {
                        spendActionPoint = _selectedUnit.GetNowActionPoint();
                    }

                    //攻撃結果の確定
                    ConfirmedTheAttackToUnitResults(_selectedUnit, toUnit, _selectedUnit.GetAttackType());
                    //遠距離攻撃状態ではないか
                    if (_selectedUnit.IsCloseAttack())
                    {
                        // In close combat the defender strikes back at once. The blow's multiplier
                        // comes from GetUnitToUnitDamage, which reads the defender's own attack
                        // type.
                        ConfirmedTheAttackToUnitResults(toUnit, _selectedUnit, _selectedUnit.GetAttackType());
                    }
                    //車剣攻撃か
                    ActionPurpose ap = _selectedUnit.GetActionPurpose();
                    Debug.Log("ap.GetAttackType[" + ap.GetAttackType() + "] ***************************************");
                    Debug.Log("GetAttackType[" + _selectedUnit.GetAttackType() + "] ***************************************");
                    // Charge resolution runs only if the attacker survived the counter-blow. It
                    // may move either unit, which is why the next step may have to wait for
                    // animations.
                    if (_selectedUnit.GetNowEndurance() > 0 && _selectedUnit.GetAttackType() == GameConst.ACTION_ATTACK_TYPE_CHARGE)
                    {
                        DoChargeAction(_selectedUnit, toUnit);
                    }
                    

                    //行動ポイント削減
                    _selectedUnit.SpendActionPoint(spendActionPoint);
                    // The type goes back to normal after every attack, so the unit's next attack
                    // or counter-blow does not inherit an all-out or charge bonus.
                    _selectedUnit.SetAttackType(GameConst.ACTION_ATTACK_TYPE_NORMAL);

                    _clickCount = 0;

                    //両方の移動完了を待つ
                    if (_selectedUnit.IsInAction() || toUnit.IsInAction())
                    {
                        _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ATTACKING_UNIT_WAIT;
                    }
                    else
                    {
                        ShowUnitInformation(_selectedUnit);
                        UpdateUnitListItem(_selectedUnit);

                        _selectedUnit = null;

                        _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT;
                        _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ACTION_WAIT;
                    }

                    return;
                }
            }
            //移動完了待ち
            else if (_modeLevel2 == GameConst.MODE_PLAYER_LEVEL2_ATTACKING_UNIT_WAIT)
            {
                // The target is read from the purpose again every frame, because this step keeps
                // no local state between frames.
                Unit toUnit = _selectedUnit.GetActionPurpose().GetAttackTargetUnit();
                //両方の移動完了を待つ
                if ((_selectedUnit == null || !_selectedUnit.IsInAction()) && (toUnit == null || !toUnit.IsInAction()) ) {
                    ShowUnitInformation(_selectedUnit);
                    UpdateUnitListItem(_selectedUnit);

                    _selectedUnit = null;

                    _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT;
                    _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ACTION_WAIT;
                }

                return;
            }
            //攻撃選択状態で構造物対象
            else if (_modeLevel2 == GameConst.MODE_PLAYER_LEVEL2_ATTACK_STRUCTURE_START)
            {
                ActionPurpose ap = _selectedUnit.GetActionPurpose();                
                Structure toStructure = ap.GetAttackTargetStructure();
                // The tile attacked on a structure that spans several tiles is kept on the
                // purpose, so the animation and the hit notice both use that tile.
                MapChip toMap = ap.GetAttackTargetMap();


                string unitName = GameUtility.GetStringWithLightColorTag(_selectedUnit.GetUnitName(), _selectedUnit.GetState().GetColor());
                string structureName = GameUtility.GetStringWithLightColorTag(toStructure.GetStructureName(), toStructure.GetState().GetColor());
                PutMessage(unitName + "が" + structureName + "に攻撃！");

                // The structure is told which of its tiles is being hit, because a structure can
                // occupy several positions.
                _selectedUnit.DoAttack(toStructure,toMap, 0.3f);
                toStructure.ToBeAttacked(toMap);

                _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ATTACKING_STRUCTURE;

                return;
            }
            //攻撃完了待ち
            else if (_modeLevel2 == GameConst.MODE_PLAYER_LEVEL2_ATTACKING_STRUCTURE)
            {
                if (_selectedUnit.IsInAction() == false)
                {
                    Structure toStructure = _selectedUnit.GetActionPurpose().GetAttackTargetStructure();

                    // Structure damage has no random factor and no terrain bonus. For example,
                    // attack 6 against defense 4 gives (5 + 6 − 4) × 10 = 70.
                    int damage = GetUnitToStructureDamage(_selectedUnit, toStructure);

                    int nowEndurance = toStructure.ReceiveDamage(damage);

                    State state = toStructure.GetState();
                    string toName = GameUtility.GetStringWithLightColorTag(toStructure.GetStructureName(), state.GetColor());
                    PutMessage(toName + "に" + damage + "のダメージ！");

                    // Destroying a structure can satisfy a structure-destroy victory condition, so
                    // the end check runs at once.
                    if (nowEndurance <= 0)
                    {
                        PutMessage(toName + "壊滅！");
                        CheckScinarioEnd();
                    }

                    //行動ポイント削減
                    int spendActionPoint = KeepingActionTime;
                    if (_selectedUnit.GetAttackType() == GameConst.ACTION_ATTACK_TYPE_ALLOUT)
                    {
                        spendActionPoint = _selectedUnit.GetNowActionPoint();
                    }

                    _selectedUnit.SpendActionPoint(spendActionPoint);

                    ShowUnitInformation(_selectedUnit);
                    UpdateUnitListItem(_selectedUnit);

                    _selectedUnit = null;

                    _clickCount = 0;

                    _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT;
                    _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_ACTION_WAIT;

                    return;
                }
            }
        }
        
    }

    /// <summary>
    /// 非プレイヤー時の動作内容
    /// </summary>
    private void NonPlayerAction()
    {
        // Each pass takes the head of the queue, plans and starts that unit's action, then removes
        // it. Every living unit of the side thus acts once per turn, in _units order.
        if (_modeLevel1 == GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_START)
        {
            //ユニット毎の行動開始
            if (_nonPlayerUnits.Count > 0)
            {
                _selectedUnit = _nonPlayerUnits[0];
                // A null entry in the queue ends the whole side's turn at once.
                if (_selectedUnit != null)
                {
                    MapChip _selectedUnitMap = _selectedUnit.GetOnMap();
                    // The acting unit's tile stays highlighted until UNIT_ACTION_END releases it.
                    _selectedUnitMap.SetIsHoldSelect(true);
                    ShowUnitInformation(_selectedUnit);
                    DoNonPlayerUnitActionStart(_selectedUnit, _fieldManager);
                    _nonPlayerUnits.RemoveAt(0);

                    // This is set after DoNonPlayerUnitActionStart and overrides the
                    // UNIT_ACTION_WAIT that a waiting unit sets there. A waiting unit then sits in
                    // IN_ACTION, where a WAIT purpose does nothing, until its 1.5 s coroutine
                    // moves it to UNIT_ACTION_END.
                    _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_IN_ACTION;

                    // When the view is fixed, the camera no longer jumps to each computer unit as
                    // it acts.
                    if (!_isShowFixed)
                    {
                        Vector3 targetPoint = _selectedUnitMap.GetMyPoint() - _mainCamera.transform.forward * 80f;
                        _mainCamera.GetComponent<MainCameraController>().SetPosition(targetPoint);
                    }
                    
                }
                else
                {
                    //表示・状態のクリア
                    ClearAllActionStatus();
                    _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_ACTION_END;
                    return;
                }
            }
            else
            {
                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_ACTION_END;
                return;
            }
        }
        else if (_modeLevel1 == GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_IN_ACTION)
        {
            // Nothing is resolved until the unit is no longer in action, which covers both the 1 s
            // delay before an attack and the animation itself.
            if(_selectedUnit.IsInAction() == false)
            {
                
                ActionPurpose ap = _selectedUnit.GetActionPurpose();
                if(ap != null)
                {
                    int actionKind = ap.GetActionKind();

                    // A WAIT purpose is left alone here. It ends through the coroutine that
                    // DoNonPlayerUnitActionStart started.
                    if (actionKind != GameConst.ACTION_PURPOSE_KIND_WAIT)
                    {

                        if (actionKind == GameConst.ACTION_PURPOSE_KIND_ATTACK_UNIT)
                        {
                            Unit ap_AttackTargetUnit = ap.GetAttackTargetUnit();


                            // The highlight is released before damage, because the attacker itself
                            // may be destroyed by the counter-blow.
                            _selectedUnit.GetOnMap().SetIsHoldSelect(false);

                            //実際にダメージを与える
                            ap_AttackTargetUnit.UnitToBeAttackedEnd(_selectedUnit);

                            // DoNonPlayerUnitActionStart has already spent KeepingActionTime for
                            // this attack, so only an all-out attack spends the rest, after the
                            // damage that its remaining points raise.
                            int spendActionPoint2 = 0;
                            if (_selectedUnit.GetAttackType() == GameConst.ACTION_ATTACK_TYPE_ALLOUT)
                            {
                                spendActionPoint2 = _selectedUnit.GetNowActionPoint();
                            }

                            //攻撃結果の確定
                            ConfirmedTheAttackToUnitResults(_selectedUnit, ap_AttackTargetUnit, _selectedUnit.GetAttackType());

                            //行動ポイント削減
                            _selectedUnit.SpendActionPoint(spendActionPoint2);

                            //遠距離攻撃状態ではないか
                            if (_selectedUnit.IsCloseAttack())
                            {
                                // In close combat the defender strikes back. The blow uses
                                // GetUnitToUnitDamage with the defender's own attack type.
                                ConfirmedTheAttackToUnitResults(ap_AttackTargetUnit, _selectedUnit, _selectedUnit.GetAttackType());
                            }
                            //車剣攻撃か
                            if (_selectedUnit.GetNowEndurance() > 0 && _selectedUnit.GetAttackType() == GameConst.ACTION_ATTACK_TYPE_CHARGE)
                            {
                                DoChargeAction(_selectedUnit, ap_AttackTargetUnit);
                            }

                            // Charge movement may still be animating, so the turn waits for both
                            // units before finishing this one.
                            if (_selectedUnit.IsInAction() || ap_AttackTargetUnit.IsInAction())
                            {
                                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_IN_ACTION_WAIT;
                            }
                            else
                            {                                
                                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_END;
                            }

                        }
                        else if (actionKind == GameConst.ACTION_PURPOSE_KIND_ATTACK_STRUCTURE)
                        {
                            // Unlike the player path, a computer unit's structure hit goes through
                            // ConfirmedTheAttackToStructureResults, which posts the messages and
                            // runs the end check.
                            Structure ap_AttackTargetStructure = ap.GetAttackTargetStructure();

                            //行動ポイント削減（KeepingActionTimeはDoNonPlayerUnitActionStartで削減済み）
                            int spendActionPoint2 = 0;
                            if (_selectedUnit.GetAttackType() == GameConst.ACTION_ATTACK_TYPE_ALLOUT)
                            {
                                spendActionPoint2 = _selectedUnit.GetNowActionPoint();
                            }

                            _selectedUnit.SpendActionPoint(spendActionPoint2);

                            MapChip ap_AttackTargetMap = ap.GetAttackTargetMap();

                            //攻撃結果の確定
                            ConfirmedTheAttackToStructureResults(_selectedUnit, ap_AttackTargetStructure, ap_AttackTargetMap, _selectedUnit.GetAttackType());


                            // The unit is checked first. A structure still animating gets its own
                            // wait step that polls the structure instead of a target unit.
                            if (_selectedUnit.IsInAction())
                            {
                                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_IN_ACTION_WAIT;
                            }
                            else if(ap_AttackTargetStructure.IsInAction())
                            {
                                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_STRUCTURE_IN_ACTION_WAIT;
                            }
                            else
                            {
                                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_END;
                            }

                        }
                        else
                        {
                            // A finished move leads here. If the unit is still standing and has at
                            // least 5 points, it plans again from its new tile, which can produce
                            // an attack, another move or a wait. Otherwise its action ends.
                            if(_selectedUnit.GetActionStatus() != Unit.ACTION_STATUS_DESTRUCTION && _selectedUnit.GetNowActionPoint() >= KeepingActionTime)
                            {
                                // The work marks from the previous plan are cleared first, because
                                // the new plan searches again from the new tile.
                                _fieldManager.ClearCanAttackWorkMap();
                                _fieldManager.ClearCanMoveWorkMap();

                                DoNonPlayerUnitActionStart(_selectedUnit, _fieldManager);

                                //移動のみの場合即終了
                                if(_selectedUnit.GetActionPurpose().GetActionKind() == GameConst.ACTION_PURPOSE_KIND_WAIT)
                                {
                                    _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_END;
                                }
                                else
                                {
                                    _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_IN_ACTION;
                                }
                            }
                            else
                            {
                                _fieldManager.ClearCanMoveWorkMap();
                                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_END;
                            }
                        }
                    }
                }
            }
        }
        else if(_modeLevel1 == GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_IN_ACTION_WAIT)
        {
            // Both the acting unit and its target must have stopped. A missing target counts as
            // finished.
            Unit ap_AttackTargetUnit = _selectedUnit.GetActionPurpose().GetAttackTargetUnit();
            if ( (_selectedUnit == null || !_selectedUnit.IsInAction()) && (ap_AttackTargetUnit == null || !ap_AttackTargetUnit.IsInAction()))
            {
                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_END;

                //ここでシナリオ終了判定
                CheckScinarioEnd();
            }
        }
        else if (_modeLevel1 == GameConst.MODE_NON_PLAYER_LEVEL1_STRUCTURE_IN_ACTION_WAIT)
        {
            // The same wait is made for a structure target after a structure hit.
            Structure ap_AttackTargetStructure = _selectedUnit.GetActionPurpose().GetAttackTargetStructure();
            if ((_selectedUnit == null || !_selectedUnit.IsInAction()) && (ap_AttackTargetStructure == null || !ap_AttackTargetStructure.IsInAction()))
            {
                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_END;

                //ここでシナリオ終了判定
                CheckScinarioEnd();
            }
        }
        else if(_modeLevel1 == GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_END)
        {
            //移動・攻撃終了
            if (_selectedUnit != null)
            {
                _selectedUnit.GetOnMap().SetIsHoldSelect(false);
                UpdateUnitListItem(_selectedUnit);
                _selectedUnit.ClearActionPurpose();
                _selectedUnit = null;
            }

            //非プレイヤーの行動

            if (IsLeftNonPlayerAction())
            {
                //行動毎に判定させる。
                CheckScinarioEnd();

                //一定時間遅延
                StartCoroutine(GameUtility.DelayMethod(NonPlayerActionDelay, () => {

                    _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_START;


                }));
                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_WAIT;
            }
            else
            {
                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_ACTION_END;
            }
        }
        else if(_modeLevel1 == GameConst.MODE_NON_PLAYER_LEVEL1_ACTION_END)
        {

            // With turn-change dialogs on, the OK dialog's callback calls StateActionEnd. With
            // them off, StateActionEnd is called after 3 s. Either way the step is parked in
            // UNIT_ACTION_WAIT so this branch runs only once.
            if (_isTurnChangeDialogShow)
            {

                //非プレイヤーの行動->プレイヤーの行動
                State before = GetNowActionState();
                State turnChangeNextState = GetNextActionState();
                string message = GameUtility.GetStringWithColorTag(before.GetStateName(), before.GetColor());
                message += "の行動終了。";
                message += "\n第 " + _turn.ToString().ToUpper() + " ターン：";
                // The message labels the next side as moving second when the start side has just
                // finished, and as moving first otherwise.
                if (before.GetStateNo() == _startActionStateNo)
                {
                    message += "後攻 ";
                }
                else
                {
                    message += "先行 ";
                }

                message += GameUtility.GetStringWithColorTag(turnChangeNextState.GetStateName(), turnChangeNextState.GetColor()) + " の行動開始。";
                StateActionEndOk(message);
            }
            else
            {

                //一定時間遅延
                StartCoroutine(GameUtility.DelayMethod(3f, () => {

                    StateActionEnd();

                }));
            }

            // UNIT_ACTION_WAIT has no handler, so FixedUpdate idles until StateActionEnd sets new
            // modes.
            _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_WAIT;
        }
    }


    /// <summary>
    /// 非プレイヤーの行動[開始]を行う
    /// </summary>
    /// <param name="me">行動するユニット</param>
    /// <param name="fieldManager">フィールト</param>
    private void DoNonPlayerUnitActionStart(Unit me, FieldManager fieldManager)
    {
        //行動作成
        me.ClearActionPurpose();

        // Missions whose target is gone, or that are already fulfilled, are dropped first, so
        // GetNowUnitMission only sees missions that still apply.
        UpdateEffectiveMissionCount(me, _units, _fieldManager.GetStructuresForAttack());
        UnitMission um = me.GetNowUnitMission();
        ActionPurpose ap = null;
        // The mission type picks the planner. No mission, an ineffective mission or an unknown
        // type falls back to MakeActionPurpose, which targets the nearest enemy unit or structure.
        if(um != null)
        {
            if (um.IsEffective())
            {
                if (um.GetMissionType() == GameConst.UNIT_MISSION_TYPE_STANDBY) //待機
                {
                    ap = new ActionPurpose(me);
                    ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_WAIT);
                }
                else if (um.GetMissionType() == GameConst.UNIT_MISSION_TYPE_ATTACK) //攻撃
                {
                    ap = MakeActionPurposeAttack(me, um);
                }
                else if (um.GetMissionType() == GameConst.UNIT_MISSION_TYPE_MOVE) //移動
                {
                    ap = MakeActionPurposeMove(me, um);
                }
                else if (um.GetMissionType() == GameConst.UNIT_MISSION_TYPE_PROTECT) //防衛
                {
                    ap = MakeActionPurposeDefence(me, um);
                }else
                {
                    ap = MakeActionPurpose(me);
                }
            }
            else
            {
                ap = MakeActionPurpose(me);
            }
        }
        else
        {
            ap = MakeActionPurpose(me);
        }

        
        me.SetActionPurpose(ap);

        //行動実行
        ActionPurpose actionPurpose = me.GetActionPurpose();
        // The planners may leave their search marks on the tiles. Each branch below clears the
        // marks it no longer needs.
        int actionKind = actionPurpose.GetActionKind();

        MapChip ap_AttackTargetMap = actionPurpose.GetAttackTargetMap();

        // A wait clears all search marks, spends no points and ends after 1.5 s through a
        // coroutine.
        if (actionKind == GameConst.ACTION_PURPOSE_KIND_WAIT)
        {
            //移動情報の削除
            fieldManager.ClearCanMoveWorkMap();
            fieldManager.ClearCanAttackWorkMap();

            //行動終了
            _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_WAIT;

            //何もせず一定時間後行動終了
            StartCoroutine(GameUtility.DelayMethod(1.5f, () =>
            {
                // This can arrive while the caller has parked the step in UNIT_IN_ACTION. The
                // value set here is what moves the unit to its end.
                _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_END;
            }));
        }
        else if (actionKind == GameConst.ACTION_PURPOSE_KIND_ATTACK_UNIT)
        {
            //移動情報の削除
            fieldManager.ClearCanMoveWorkMap();

            //攻撃処理
            me.PrepareAction();
            //文言表示演出
            //動作開始
            StartCoroutine(GameUtility.DelayMethod(NonPlayerActionAnimationWaitTime, () => {
            
                // The target is read only when the delayed callback runs, 1 s
                // (NonPlayerActionAnimationWaitTime) later.
                Unit ap_AttackTargetUnit = actionPurpose.GetAttackTargetUnit();
                //攻撃範囲情報の削除
                fieldManager.ClearCanAttackWorkMap();
                
                //選択した攻撃種類に設定し直す
                me.SetAttackType(me.GetSelectAttackType());

                //攻撃演出開始
                me.DoAttack(ap_AttackTargetUnit, 0.3f);
                // The defender is told about the attack together with the animation.
                // UnitToBeAttackedEnd follows in NonPlayerAction once the attacker stops.
                ap_AttackTargetUnit.UnitToBeAttacked(me);

            }));
            
            // KeepingActionTime (5 points) is spent at once, before the delayed attack starts.
            // NonPlayerAction later spends the rest only for an all-out attack.
            me.SpendActionPoint(KeepingActionTime);
            
        }
        else if (actionKind == GameConst.ACTION_PURPOSE_KIND_ATTACK_STRUCTURE)
        {
            //移動情報の削除
            fieldManager.ClearCanMoveWorkMap();

            //攻撃処理
            me.PrepareAction();
            //文言表示演出
            //動作開始

            Structure targetStructure = actionPurpose.GetAttackTargetStructure();
            MapChip targetMap = actionPurpose.GetAttackTargetMap();
            // For structures the hit notice is sent before the delay, whereas a unit target is
            // notified only when the animation starts.
            targetStructure.ToBeAttacked(targetMap);

            StartCoroutine(GameUtility.DelayMethod(NonPlayerActionAnimationWaitTime, () => {

                //攻撃範囲情報の削除
                fieldManager.ClearCanAttackWorkMap();

                //選択した攻撃種類に設定し直す
                me.SetAttackType(me.GetSelectAttackType());

                //攻撃演出開始
                me.DoAttack(targetStructure, targetMap, 0.3f);

            }));

            // As with a unit attack, the base cost of 5 points is spent now. NonPlayerAction
            // spends the rest later for an all-out attack.
            me.SpendActionPoint(KeepingActionTime);

        }
        else if (actionKind == GameConst.ACTION_PURPOSE_KIND_MOVE)
        {
            // A move purpose with no next tile ends the unit's action at once. Both callers pass
            // _selectedUnit as me, so EndAction reaches the acting unit.
            if (actionPurpose.GetNowMoveMap() != null)
            {
                //攻撃範囲情報の削除
                fieldManager.ClearCanAttackWorkMap();

                //文言表示演出

                me.PrepareAction();
                StartCoroutine(GameUtility.DelayMethod(NonPlayerActionAnimationWaitTime, () => {
                    // The start tile is read inside the callback, so it is the unit's tile when
                    // the delay ends rather than when the plan was made.
                    MapChip fromMap = me.GetOnMap();
                    int fromPosX = fromMap.GetFieldPosX();
                    int fromPosZ = fromMap.GetFieldPosZ();

                    // The start tile gets the unit's current points just before the move. After
                    // the move, the unit's points become the work value left on the destination
                    // tile, which is what the move search worked out for arriving there.
                    fromMap._workActionPoint = me.GetNowActionPoint();

                    MapChip ap_NowMoveMap = actionPurpose.GetNowMoveMap();
                    fromMap.SetIsHoldSelect(false);
                    me.MoveOnRoutesByActionPurpose();
                    me.SetNowActionPoint(ap_NowMoveMap._workActionPoint);
                }));
            }
            else
            {
                // Nothing moves when the route is empty, so the unit is told its action is over.
                _selectedUnit.EndAction();
            }
        }        

    }

    /// <summary>
    /// NonPlayer用の攻撃行動を作成する
    /// </summary>
    /// <param name="me">ユニット</param>
    /// <param name="um">ミッション</param>
    /// <returns></returns>
    private ActionPurpose MakeActionPurposeAttack(Unit me, UnitMission um)
    {
        // The attack planner attacks in place when it can. Otherwise it moves toward the mission
        // target and keeps the target on the purpose, or waits if no tile scores better than where
        // it stands.
        ActionPurpose ap = new ActionPurpose(me);

        MapChip moveMap = null;
        MapChip nowUnitMap = me.GetOnMap();
        MapChip targetMap = null;
        int targetApDistance = 0;
        bool canTargetAttack = false;
        bool canStructureAttack = false;
        int targetDefilade = 0;

        //対象に対して行動範囲算出
        _fieldManager.ClearCanAttackWorkMap();
        // Attack marks are computed from the unit's current tile. A target counts as attackable
        // only if its tile carries the mark.
        _fieldManager.SearchCanAttackMap(me.GetOnMap().GetFieldPosX(), me.GetOnMap().GetFieldPosZ(), me.GetAttackRange(), me);

        Unit targetUnit = null;
        Structure targetStructure = null;

        //対象の種類別
        if (um.GetTargetType() == GameConst.UNIT_MISSION_TARGET_TYPE_UNIT)
        {
            //対象が移動や攻撃範囲内か
            targetUnit = GetUnitByNo(um.GetTargetNo());
            // Mission targets are stored as numbers and resolved here on every planning pass.
            targetMap = targetUnit.GetOnMap();
            canTargetAttack = targetMap._workCanAttack;
            
            targetApDistance = GameUtility.GetMapDistance(nowUnitMap.GetFieldPosX(), nowUnitMap.GetFieldPosZ(), targetMap.GetFieldPosX(), targetMap.GetFieldPosZ());
            // The target tile's defilade gates an attack in place: only a value below 2 lets the
            // unit attack from where it stands.
            targetDefilade = _fieldManager.GetMapByPos(targetMap.GetFieldPosX(), targetMap.GetFieldPosZ()).GetDefilade();
        }
        else if (um.GetTargetType() == GameConst.UNIT_MISSION_TARGET_TYPE_STRUCTURE)
        {
            targetStructure = _fieldManager.GetStructureByNo(um.GetTargetNo());
            targetMap = _fieldManager.GetMapByPos(targetStructure.GetFieldPosX(), targetStructure.GetFieldPosZ());
            canStructureAttack = targetMap._workCanAttack;

            targetApDistance = GameUtility.GetMapDistance(nowUnitMap.GetFieldPosX(), nowUnitMap.GetFieldPosZ(), targetMap.GetFieldPosX(), targetMap.GetFieldPosZ());
            targetDefilade = _fieldManager.GetMapByPos(targetMap.GetFieldPosX(), targetMap.GetFieldPosZ()).GetDefilade();
        }

        // An attack without moving needs four things: the unit is not on move-priority terrain,
        // the target is within attack range, the defilade is below 2, and the unit has at least 5
        // points.
        if ( !IsGivePriorityToMove(nowUnitMap) && targetApDistance <= me.GetAttackRange() && targetDefilade < 2 && me.GetNowActionPoint() >= KeepingActionTime )
        {
            //移動の必要がなく、生存時間ぎりぎりでないなら即アタック
            int onMapApType = 0;
            if (targetUnit != null && canTargetAttack && targetStructure != null && canStructureAttack) {
                if (GameUtility.GetRandomInt(0, 1) == 0)
                {
                    onMapApType = GameConst.ACTION_PURPOSE_KIND_ATTACK_UNIT;
                }
                else
                {
                    onMapApType = GameConst.ACTION_PURPOSE_KIND_ATTACK_STRUCTURE;
                }
            }
            else
            {
                // Only the branch matching the mission's target type can be taken. An unmarked
                // target tile leaves onMapApType at 0 and no kind is set.
                if (targetUnit != null && canTargetAttack && (targetStructure == null || !canStructureAttack))
                {
                    onMapApType = GameConst.ACTION_PURPOSE_KIND_ATTACK_UNIT;
                }
                else if(targetUnit == null || !canTargetAttack)
                {
                    if (targetStructure != null && canStructureAttack)
                    {
                        onMapApType = GameConst.ACTION_PURPOSE_KIND_ATTACK_STRUCTURE;
                    }
                }
            }

            if(onMapApType == GameConst.ACTION_PURPOSE_KIND_ATTACK_UNIT)
            {
                ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_ATTACK_UNIT);
                ap.SetAttackTarget(targetUnit, GameConst.ACTION_ATTACK_TYPE_NORMAL);
            }
            else if(onMapApType == GameConst.ACTION_PURPOSE_KIND_ATTACK_STRUCTURE)
            {
                ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_ATTACK_STRUCTURE);
                ap.SetAttackTarget(targetStructure, targetMap, GameConst.ACTION_ATTACK_TYPE_NORMAL);
            }   
        }

        // A kind below zero is treated as not yet chosen. The unit then moves toward the target
        // tile, or waits when no better tile is found.
        if (ap.GetActionKind() < 0)
        {
            _fieldManager.ClearCanAttackWorkMap();
            _fieldManager.ClearCanMoveWorkMap();

            //移動先算出
            _fieldManager.SearchCanMoveMap(me, me.GetOnMap().GetFieldPosX(), me.GetOnMap().GetFieldPosZ(), me.GetNowActionPoint());

            // GetMovePurposeMap scores every tile this fresh move search marked. A null result, or
            // the unit's own tile, means there is nowhere better to go.
            moveMap = GetMovePurposeMap(me, targetMap.GetFieldPosX(), targetMap.GetFieldPosZ());
            if(moveMap != null && moveMap != me.GetOnMap())
            {
                MapChip attackTargetMap = me.GetOnMap();
                //攻撃目標の再設定
                if (um.GetTargetType() == GameConst.UNIT_MISSION_TARGET_TYPE_UNIT)
                {
                    //対象が移動や攻撃範囲内か
                    targetUnit = GetUnitByNo(um.GetTargetNo());
                    attackTargetMap = targetUnit.GetOnMap();

                    // The target is recorded even though the kind becomes MOVE, so the purpose
                    // still shows what the move was for.
                    ap.SetAttackTarget(targetUnit, GameConst.ACTION_ATTACK_TYPE_NORMAL);
                }
                else
                {
                    targetStructure = _fieldManager.GetStructureByNo(um.GetTargetNo());
                    attackTargetMap = _fieldManager.GetMapByPos(targetStructure.GetFieldPosX(), targetStructure.GetFieldPosZ());

                    ap.SetAttackTarget(targetStructure, attackTargetMap, GameConst.ACTION_ATTACK_TYPE_NORMAL);
                }


                // The goal is picked again toward the re-resolved target tile. That tile is the
                // same one as before, so the result comes from the same scoring.
                moveMap = GetMovePurposeMap(me, attackTargetMap.GetFieldPosX(), attackTargetMap.GetFieldPosZ());
                ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_MOVE);

                List<MapChip> routes = GetMoveRoutes(_selectedUnit, me.GetOnMap(), moveMap);
                ap.SetNowMoveRoutes(routes);
            }
            else
            {
                ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_WAIT);
            }
        }


        return ap;
    }

    /// <summary>
    /// NonPlayer用の移動行動を作成する
    /// </summary>
    /// <param name="me">ユニット</param>
    /// <param name="um">ミッション</param>
    /// <returns></returns>
    private ActionPurpose MakeActionPurposeMove(Unit me, UnitMission um)
    {
        // Move missions ignore enemies and always produce a MOVE purpose toward the mission's
        // target position.
        ActionPurpose ap = new ActionPurpose(me);

        MapChip moveMap = null;
        
        //対象に対して行動範囲算出
        MapChip targetMap = _fieldManager.GetMapByPos(um.GetTargetPosX(), um.GetTargetPosZ());

        //移動先算出
        _fieldManager.ClearCanMoveWorkMap();
        _fieldManager.SearchCanMoveMap(me, me.GetOnMap().GetFieldPosX(), me.GetOnMap().GetFieldPosZ(), me.GetNowActionPoint());

        moveMap = GetMovePurposeMap(me, targetMap.GetFieldPosX(), targetMap.GetFieldPosZ());

        // The kind is MOVE even when the best tile is the unit's own. GetMoveRoutes then stops at
        // once and returns an empty route, and a null goal gives an empty route too.
        ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_MOVE);

        List<MapChip> routes = GetMoveRoutes(me, me.GetOnMap(), moveMap);
        ap.SetNowMoveRoutes(routes);


        return ap;
    }

    /// <summary>
    /// NonPlayer用の防御行動を作成する
    /// </summary>
    /// <param name="me">ユニット</param>
    /// <param name="um">ミッション</param>
    /// <returns></returns>
    private ActionPurpose MakeActionPurposeDefence(Unit me, UnitMission um)
    {
        // A defending unit intercepts a nearby enemy, screens the protected spot, or returns to
        // it. Each choice is tried in turn while the kind is still unset.
        ActionPurpose ap = new ActionPurpose(me);

        //対象に対して行動範囲算出
        MapChip targetMap = null;

        //守る場所は移動を考えないのでフィールドだけで考える。
        if (um.GetTargetType() == GameConst.UNIT_MISSION_TARGET_TYPE_UNIT)
        {
            // The protected spot is the target unit's tile, or the tile at the structure's anchor
            // position.
            targetMap = GetUnitByNo(um.GetTargetNo()).GetOnMap();
        }
        else
        {
            Structure targetStructure = _fieldManager.GetStructureByNo(um.GetTargetNo());
            targetMap = _fieldManager.GetMapByPos(targetStructure.GetFieldPosX(), targetStructure.GetFieldPosZ());
        }

        //守る場所に近い敵を探索する。
        Unit enemy = GetNearEnemyUnit(me);
        // This distance is between the protected spot and the enemy nearest to the defender, not
        // the defender's own distance to that enemy.
        int targetDistance = GameUtility.GetMapDistance(targetMap, enemy.GetOnMap());

        // An interception needs the mission's attack-near-enemy flag, and the enemy must be within
        // the defender's attack range of the protected spot. The enemy's tile must also be in the
        // defender's own attack marks.
        if (um.IsAttackNearEnemy() && targetDistance <= me.GetAttackRange())
        {

            //対象に対して行動範囲算出
            _fieldManager.ClearCanAttackWorkMap();
            _fieldManager.SearchCanAttackMap(me.GetOnMap().GetFieldPosX(), me.GetOnMap().GetFieldPosZ(), me.GetAttackRange(), me);

            if (enemy.GetOnMap()._workCanAttack)
            {
                ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_ATTACK_UNIT);
                ap.SetAttackTarget(enemy, me.GetAttackType());
            }
        }

        if (ap.GetActionKind() < 0)
        {

            //守る地点の近くにいるか。
            if (GameUtility.GetMapDistance(me.GetOnMap(), targetMap) <= 1 ) 
            {
                //敵の攻撃範囲に守る地点が入っているか
                if (targetDistance <= enemy.GetAttackRange())
                {
                    _fieldManager.ClearCanMoveWorkMap();
                    _fieldManager.SearchCanMoveMap(me, me.GetOnMap().GetFieldPosX(), me.GetOnMap().GetFieldPosZ(), me.GetNowActionPoint());

                    MapChip forwardMap = GetMovePurposeMap(me, enemy.GetOnMap().GetFieldPosX(), enemy.GetOnMap().GetFieldPosZ());
                    ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_MOVE);

                    List<MapChip> routes2 = GetMoveRoutes(me, me.GetOnMap(), forwardMap);
                    ap.SetNowMoveRoutes(routes2);
                }
                else
                {
                    ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_WAIT);
                }
            }

            // A defender farther away, or with no choice made yet, heads back toward the protected
            // spot.
            if (ap.GetActionKind() < 0)
            {
                _fieldManager.ClearCanMoveWorkMap();
                _fieldManager.SearchCanMoveMap(me, me.GetOnMap().GetFieldPosX(), me.GetOnMap().GetFieldPosZ(), me.GetNowActionPoint());

                MapChip moveMap2 = GetMovePurposeMap(me, targetMap.GetFieldPosX(), targetMap.GetFieldPosZ());
                ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_MOVE);

                List<MapChip> routes2 = GetMoveRoutes(me, me.GetOnMap(), moveMap2);
                ap.SetNowMoveRoutes(routes2);
            }
        }

        return ap;
    }

    /// <summary>
    /// NonPlayerのユニットの行動を作成する
    /// </summary>
    /// <param name="myUnit">行動を行うユニット</param>
    /// <returns>行動目的</returns>
    private ActionPurpose MakeActionPurpose(Unit myUnit)
    {
        // The default planner picks the nearer of two targets: the closest living enemy unit and
        // the closest attackable enemy structure.
        Debug.Log("***** myUnit [" + myUnit.GetUnitName() + "] *****");
        ActionPurpose ap = new ActionPurpose(myUnit);

        MapChip moveMap = null;

        // Nearness is measured in map distance from the unit's current tile to each candidate
        // enemy unit.
        Unit enemy = GetNearEnemyUnit(myUnit);

        MapChip nowUnitMap = myUnit.GetOnMap();

        MapChip enemyMap = enemy.GetOnMap();
        int enemyDistance = GameUtility.GetMapDistance(nowUnitMap.GetFieldPosX(), nowUnitMap.GetFieldPosZ(), enemyMap.GetFieldPosX(), enemyMap.GetFieldPosZ());
        bool hasEnemy = enemy != null;


        Structure structure = GetNearEnemyStructure(myUnit);
        Vector2Int structureMap = new Vector2Int(-1, -1);
        int structureDistance = -1;
        if(structure != null)
        {
            // For a structure that covers several tiles, its closest tile gives both the distance
            // and the tile to attack.
            structureMap = GetNearPosStructureOnPos(myUnit, structure);
            structureDistance = GameUtility.GetMapDistance(nowUnitMap.GetFieldPosX(), nowUnitMap.GetFieldPosZ(), structureMap.x, structureMap.y);
            bool hasStructure = structure != null;
        }



        //対象に対して行動範囲算出
        _fieldManager.ClearCanAttackWorkMap();
        // Both sets of marks are computed up front. The attack marks decide canTargetAttack, and
        // the move marks feed GetMovePurposeMap.
        _fieldManager.SearchCanAttackMap(myUnit.GetOnMap().GetFieldPosX(), myUnit.GetOnMap().GetFieldPosZ(), myUnit.GetAttackRange(), myUnit);

        //移動先算出
        _fieldManager.ClearCanMoveWorkMap();
        _fieldManager.SearchCanMoveMap(myUnit, myUnit.GetOnMap().GetFieldPosX(), myUnit.GetOnMap().GetFieldPosZ(), myUnit.GetNowActionPoint());

        Unit targetUnit = null;
        Structure targetStructure = null;
        int distToTarget = 0;
        bool canTargetAttack = false;
        int targetDefilade = 0;
        // Ties go to the unit: with an enemy at distance 3 and a structure at distance 3, the
        // enemy unit becomes the target.
        if (structure == null || enemyDistance <= structureDistance)
        {
            ap.SetAttackTarget(enemy, myUnit.GetAttackType());
            ap.SetMoveTargetMap(enemy.GetOnMap());

            moveMap = GetMovePurposeMap(myUnit, enemyMap.GetFieldPosX(), enemyMap.GetFieldPosZ());

            targetUnit = ap.GetAttackTargetUnit();
            MapChip targetMap = ap.GetAttackTargetMap();
            canTargetAttack = targetMap._workCanAttack;
            distToTarget = GameUtility.GetMapDistance(nowUnitMap.GetFieldPosX(), nowUnitMap.GetFieldPosZ(), targetMap.GetFieldPosX(), targetMap.GetFieldPosZ());

            targetDefilade = _fieldManager.GetMapByPos(targetMap.GetFieldPosX(), targetMap.GetFieldPosZ()).GetDefilade();
        }
        else if (enemy == null || enemyDistance > structureDistance)
        {
            MapChip targetMap = _fieldManager.GetMapByPos(structureMap.x, structureMap.y);

            ap.SetAttackTarget(structure, targetMap, myUnit.GetAttackType());

            moveMap = GetMovePurposeMap(myUnit, structureMap.x, structureMap.y);

            targetStructure = ap.GetAttackTargetStructure();

            
            canTargetAttack = targetMap._workCanAttack;
            distToTarget = GameUtility.GetMapDistance(nowUnitMap.GetFieldPosX(), nowUnitMap.GetFieldPosZ(), targetMap.GetFieldPosX(), targetMap.GetFieldPosZ());

            targetDefilade = _fieldManager.GetMapByPos(targetMap.GetFieldPosX(), targetMap.GetFieldPosZ()).GetDefilade();

        }

        // On top of the attack planner's conditions, the target tile must be in the attack marks.
        // Otherwise the unit moves toward the target, or waits when no other tile scores better.
        if (!IsGivePriorityToMove(nowUnitMap) && distToTarget <= myUnit.GetAttackRange() && targetDefilade < 2 && canTargetAttack && myUnit.GetNowActionPoint() >= KeepingActionTime)
        {
            //移動の必要がなく、生存時間ぎりぎりでないなら即アタック
            if (targetUnit != null) ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_ATTACK_UNIT);
            else if (targetStructure != null) ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_ATTACK_STRUCTURE);
        }
        else if (moveMap != null && moveMap != nowUnitMap)
        {
            ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_MOVE);

            List<MapChip> routes = GetMoveRoutes(myUnit, nowUnitMap, moveMap);
            ap.SetNowMoveRoutes(routes);
        }
        else
        {
            ap.SetActionKind(GameConst.ACTION_PURPOSE_KIND_WAIT);
        }


        return ap;
    }

    /// <summary>
    /// 移動を優先するマスか
    /// </summary>
    /// <param name="map">対象マス</param>
    /// <returns>判定結果</returns>
    private bool IsGivePriorityToMove(MapChip map)
    {
        // Units standing on these terrain codes, labelled gate front and wasteland, never attack
        // in place from any planner and always move first.
        bool result = false;

        if (map.GetTerrainType().Equals("5")) //門前
        {
            result = true;
        }

        if (map.GetTerrainType().Equals("9")) //荒野
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// 車剣攻撃の処理を行う
    /// </summary>
    /// <param name="fromUnit">タックルしたユニット</param>
    /// <param name="toUnit">タックルされたユニット</param>
    private void DoChargeAction(Unit fromUnit, Unit toUnit)
    {
        // The charge succeeds when the roll is below 20 + attack × 2. With attack 10 the threshold
        // is 40, so any roll up to 39 succeeds.
        int plt = GameUtility.GetRandomInt(1, 100);
        bool isWarpEffect = false;
        //基礎確率 + 攻撃力 × 倍率 で突撃成功判定
        if (plt < ChargeProbability+ fromUnit.GetAttack() * ChargeSuccessRateAttackAmp)
        {
            isWarpEffect = true;
        }

        //突撃ユニットの現在の向きから1マス侵攻
        if(fromUnit.GetNowEndurance() > 0 && toUnit.GetNowEndurance() <= 0)
        {
            ActionPurpose fromUnitAp = fromUnit.GetActionPurpose();
            fromUnit.MoveMap(fromUnitAp.GetAttackTargetMap(), fromUnit.GetDirection());
        }
        //突撃成功時（※与えているダメージは保留中）
        else if(fromUnit.GetNowEndurance() > 0 && isWarpEffect == true)
        {

            string fromUnitName = GameUtility.GetStringWithLightColorTag(fromUnit.GetUnitName(), fromUnit.GetState().GetColor());
            string toUnitName = GameUtility.GetStringWithLightColorTag(toUnit.GetUnitName(), toUnit.GetState().GetColor());

            ActionPurpose fromUnitAp = fromUnit.GetActionPurpose();
            fromUnit.MoveMap(fromUnitAp.GetAttackTargetMap(), fromUnit.GetDirection());
        }

        //耐久があるか（生存フラグも耐久度から変更する。）
        if (toUnit.GetNowEndurance() > 0 && isWarpEffect == true)
        {
            //突撃ユニットの現在の向きの真横に移動
            
            MapChip toUnitMap = toUnit.GetOnMap();
            //直進方向へ移動できるマスの取得
            MapChip retreat = GetRetreatMapByCharge(toUnitMap, toUnit.GetDirection());

            //移動座標を型変換
            Vector2Int retreatPos = new Vector2Int(retreat.GetFieldPosX(), retreat.GetFieldPosZ());
            Vector2Int toUnitPos = new Vector2Int(toUnitMap.GetFieldPosX(), toUnitMap.GetFieldPosZ());

            //移動元と移動先から移動向きの算出
            int retDirection = GameUtility.GetToMapDirectionByVector2(retreatPos, toUnitPos);

            // MoveMap receives both the destination and the new facing, the same way the
            // attacker's advance does above.
            toUnit.MoveMap(retreat,retDirection);
        }
    }

    /// <summary>
    /// 目標地点に向けた移動先マスを取得する
    /// </summary>
    /// <param name="myUnit">移動するユニット</param>
    /// <param name="targetPosX">目標地点X</param>
    /// <param name="targetPosZ">目標地点Z</param>
    /// <returns>移動先マス</returns>
    public MapChip GetMovePurposeMap(Unit myUnit, int targetPosX, int targetPosZ)
    {
        // Among the reachable tiles, the move goal is the one that scores best toward the target,
        // with extra weight for tiles next to the target or within attack range. One candidate is
        // then drawn at random.
        MapChip moveMap = null;

        List<MapChip> maxMap = new List<MapChip>();
        float maxPriority = -1;
        for (int i = 0; i < _fieldManager.GetFieldSizeX(); i++)
        {
            bool isSkip = false;
            for (int j = 0; j < _fieldManager.GetFieldSizeZ(); j++)
            {

                MapChip nowMap = _fieldManager.GetMapByPos(i, j);

                // Tiles with a negative work value are skipped. The values are the ones left by
                // the move search that ran just before.
                if (nowMap._workActionPoint >= 0)
                {
                    int distance = GameUtility.GetMapDistance(nowMap.GetFieldPosX(), nowMap.GetFieldPosZ(), targetPosX,
                        targetPosZ); //移動先と何マス離れているか

                    // Lower is better. For example, distance 3, 4 points left, protection 2 and
                    // altitude 1 score 3 × 2.5 + 4 − 1 − 1 = 9.5, so nearness dominates while
                    // high, protective ground and unused points also count.
                    float priority = ((distance * 2.5f) + nowMap._workActionPoint - (nowMap.GetProtectiveEffect() / 2)) - nowMap.GetAltitude();

                    // A tile next to the target from which the unit can still afford an action (5
                    // points) is always a candidate.
                    if (distance == 1 && nowMap._workActionPoint >= KeepingActionTime)
                    { 
                        //移動先は高めの優先度

                        if (maxPriority == -1 || priority < maxPriority)
                        {
                            maxPriority = priority;
                        }
                        // The tile is added twice, so in the random draw below it is twice as
                        // likely to be picked as a tile listed once.
                        maxMap.Add(nowMap);
                        maxMap.Add(nowMap);

                        // The outer loop stops after the column that contains such a tile, so
                        // later columns are not examined.
                        isSkip = true;
                    }
                    else if(distance <= myUnit.GetAttackRange() && nowMap._workActionPoint >= KeepingActionTime)
                    {
                        maxMap.Add(nowMap);
                    }
                    else if (maxPriority == -1 || priority < maxPriority)
                    {
                        maxPriority = priority;
                        maxMap.Clear();
                        maxMap.Add(nowMap);
                    }
                    else if (priority == maxPriority)
                    {
                        maxMap.Add(nowMap);
                    }
                }
            }

            if (isSkip) break;
        }
        Debug.Log("ユニット[" + myUnit.GetUnitName() + "]");
        //行動取りえる方向をランダムで向けます
        if (maxMap.Count > 0)
        {
            // The draw spreads ties and weighted candidates across the list. An empty list leaves
            // the result null.
            int r = GameUtility.GetRandomInt(0, maxMap.Count - 1);
            moveMap = maxMap[r];
        }

        return moveMap;
    }

    /// <summary>
    /// 直進方向へ移動できるマスがあるか
    /// </summary>
    /// <param name="nowMap">現マス</param>
    /// <param name="forward">直進方向</param>
    /// <returns></returns>
    private MapChip GetRetreatMapByCharge(MapChip nowMap, int forward)
    {
        // Looks first for a free tile straight behind the pushed unit, then for the pair of sides
        // the code names down-left and down-right, then the pair named up-left and up-right,
        // relative to its facing.
        bool[] isCanMoveAroundMaps =  _fieldManager.IsCanMoveAround(nowMap);
        int backDirection = GameUtility.GetCardinalByDirection(forward, GameConst.DIRECTION_BACK);

        bool isCanMoveBackMap = isCanMoveAroundMaps[backDirection];

        //後ろに行けるマスがあるか
        int resultDirection = forward;
        // The return value is the tile in the chosen direction, so a clear back side simply pushes
        // the unit straight back.
        if (isCanMoveBackMap)
        {
            //直進方向に後退
            resultDirection = GameUtility.GetOppositeSide(forward);
        }
        else
        {
            //斜め背後の選択
            //基本方角を決めて%で交互に行く

            int forwardDl = GameUtility.GetCardinalByDirection(forward, 2);
            // These direction indices come from fixed offsets added to the facing by
            // GetCardinalByDirection.
            int forwardDr = GameUtility.GetCardinalByDirection(forward, 4);
            int forwardUl = GameUtility.GetCardinalByDirection(forward, 1);
            int forwardUr = GameUtility.GetCardinalByDirection(forward, 5);

            

            // A single random value settles whichever of the two pairs has both sides free.
            int rnd2 = GameUtility.GetRandomInt(0, 1);
            if (isCanMoveAroundMaps[forwardDl] && isCanMoveAroundMaps[forwardDr])
            {
                if (rnd2 == 0)
                {
                    resultDirection = forwardDl;
                }
                else
                {
                    resultDirection = forwardDr;
                }
            }
            else if (isCanMoveAroundMaps[forwardDl] && !isCanMoveAroundMaps[forwardDr])
            {
                resultDirection = forwardDl;
            }
            else if (!isCanMoveAroundMaps[forwardDl] && isCanMoveAroundMaps[forwardDr])
            {
                resultDirection = forwardDr;
            }
            
            else if (isCanMoveAroundMaps[forwardUl] && isCanMoveAroundMaps[forwardUr])
            {
                if (rnd2 == 0)
                {
                    resultDirection = forwardUl;
                }
                else
                {
                    resultDirection = forwardUr;
                }
            }
            else if (isCanMoveAroundMaps[forwardUl] && !isCanMoveAroundMaps[forwardUr])
            {
                resultDirection = forwardUl;
            }
            else if (!isCanMoveAroundMaps[forwardUl] && isCanMoveAroundMaps[forwardUr])
            {
                resultDirection = forwardUr;
            }
        }

        // If no side is free, resultDirection is still the forward direction and the tile ahead is
        // returned.
        return _fieldManager.GetMapToDirection(nowMap, resultDirection);
    }

    /// <summary>
    /// 陣営情報を読み込む
    /// </summary>
    public void LoadState()
    {
        // Sides are created in the order the scenario lists them. Both the victory counters and
        // GetNextActionState depend on that order.
        List<StateModel> models = _scinarioManager.GetStates();
        foreach (StateModel sm in models){
            State state = new State(sm);
            _states.Add(state);
        }
    }

    /// <summary>
    /// ユニットを配置する
    /// </summary>
    public void DeployUnits()
    {
        // Units are created in scenario order, and that order is also the order of each side's
        // computer queue and unit list.
        List<UnitModel> models = _scinarioManager.GetUnits();
        foreach (UnitModel um in models){
            CreateUnit(um);
        }
    }

    /// <summary>
    /// ユニットを作成する
    /// </summary>
    /// <param name="utm">ユニットモデル</param>
    private void CreateUnit(UnitModel utm)
    {
        //ユニットモデルを作成
        GameObject mainUnitBase = GameUtility.GetBranchOfArmyObject(utm.branchOfArmy);
        // The tile lookup uses the model's field position, so a unit placed outside the field has
        // no tile to stand on.
        MapChip map = _fieldManager.GetMapByPos(utm.fieldPosX, utm.fieldPosZ);

        // The army-branch prefab is placed at the tile's place point, turned to the unit's
        // cardinal direction.
        GameObject unitObject = Instantiate(mainUnitBase, map.GetComponent<MapChip>().GetPlacePoint(), GameUtility.GetQuaternionByCardinalDirections(utm.direction));

        // The Unit component is added at run time rather than taken from the prefab. Every setter
        // below fills that fresh component.
        Unit unitComponent = unitObject.AddComponent<Unit>();

        // Precondition: the side must already be in _states, which is why LoadState runs before
        // DeployUnits.
        State state = GetStateByNo(utm.stateNo);
        unitComponent.SetUnit(
            utm.no,
            map,
            utm.direction,
            utm.stateNo,
            utm.name,
            state
            );

        unitComponent.SetPotential(
            utm.actionPoint,
            utm.attack,
            utm.defense,
            utm.endurance
            );
        unitComponent.SetBranchOfArmy(utm.branchOfArmy);
        unitComponent.SetNote(utm.note);

        // Each mission model becomes its own UnitMission. UpdateEffectiveMissionCount later prunes
        // these per unit.
        foreach (UnitMissionModel umm in utm.unitMissions)
        {
            UnitMission um = new UnitMission();
            um.SetMission(umm);
            unitComponent.AddMission(um);
        }

        // _units keeps every unit, alive or not. Most lookups filter on IsAlive themselves.
        _units.Add(unitComponent);

        //以下Image用スライダー
        GameObject canvasObject = (GameObject)Resources.Load("Prefabs/UI/UnitStatusCanvas");
        // The status canvas floats 1 unit left of and 3 units above the tile's place point and is
        // parented to the unit, so it follows every move.
        Vector3 placePoint = map.GetComponent<MapChip>().GetPlacePoint() + new Vector3(-1f, 3f, 0f);
        GameObject unitStatus = Instantiate(canvasObject, placePoint, Quaternion.identity);
        UnitStatusCanvas unitStatusCanvas = unitStatus.GetComponent<UnitStatusCanvas>();
        unitStatusCanvas.SetUnitName(unitComponent.GetUnitName(), state.GetColor());
        unitStatusCanvas.SetBranchOfArmy(unitComponent.GetBranchOfArmy());
        unitStatusCanvas.SetNowActionPoint(unitComponent.GetNowActionPoint(),unitComponent.GetActionPoint());
        unitStatusCanvas.SetNowEndurance(unitComponent.GetNowEndurance(),unitComponent.GetEndurance());
        unitStatus.transform.SetParent(unitObject.transform);
        // LookAt points the canvas's forward axis at the camera, and the 180° yaw turns its front
        // toward the viewer so the text reads the right way round.
        unitStatus.transform.LookAt(_mainCamera.transform);
        unitStatus.transform.Rotate(new Vector3(0f, -180f, 0f));
    }
   
    /// <summary>
    /// 指定したフィールドの上にいるユニットを取得
    /// </summary>
    /// <param name="map">判定するフィールド</param>
    /// <returns>フィールドの上にいるユニット</returns>
    private Unit GetUnitOnMap(MapChip map)
    {
        // Units are matched by tile coordinates rather than by tile object, and the first living
        // unit found is returned.
        Unit existsUnit = null;

        foreach(Unit unit in _units)
        {
            if (unit.IsAlive())
            {
                MapChip unitMap = unit.GetOnMap();
                if (unitMap.GetFieldPosX() == map.GetFieldPosX() && unitMap.GetFieldPosZ() == map.GetFieldPosZ())
                {
                    existsUnit = unit;
                    break;
                }
            }
        }

        return existsUnit;
    }

    /// <summary>
    /// 行動陣営情報表示
    /// </summary>
    /// <param name="state">陣営</param>
    private void ShowStateInformation(State state)
    {
        // The side panel takes the side's colour, and its text shows the current turn number and
        // side name.
        GameObject panel = _cameraCanvas.gameObject.transform.Find("StateInfoPanel").gameObject;
        Image panelImage = panel.GetComponent<Image>();
        panelImage.color = state.GetColor();

        Transform actionStateText = panel.transform.Find("NowActionStateText");
        Text msgStateText = actionStateText.GetComponent<Text>();
        msgStateText.text = _turn.ToString() + " ターン：" + state.GetStateName();
    }

    /// <summary>
    /// ユニット情報表示
    /// </summary>
    /// <param name="unit">ユニット</param>
    private void ShowUnitInformation(Unit unit)
    {
        GameObject panel = _cameraCanvas.gameObject.transform.Find("UnitInfoPanel").gameObject;

        // The side is looked up by number rather than from unit.GetState(), so both must agree for
        // the colours to match.
        State state = GetStateByNo( unit.GetStateNo());

        string unitName = GameUtility.GetStringWithLightColorTag(unit.GetUnitName(), state.GetColor());;
        
        Transform unitNameText = panel.transform.Find("UnitNameText");
        Text unitNameMsgText = unitNameText.GetComponent<Text>();
        unitNameMsgText.text = unitName;

        string belongState = GameUtility.GetStringWithLightColorTag(state.GetStateName(), state.GetColor());;
        
        Transform belongStateText = panel.transform.Find("BelongStateText");
        Text belongStateMsgText = belongStateText.GetComponent<Text>();
        belongStateMsgText.text = "所属：" + belongState;

        Transform branchOfArmyNameText = panel.transform.Find("BranchOfArmyNameText");
        Text branchOfArmyNameMsgText = branchOfArmyNameText.GetComponent<Text>();
        branchOfArmyNameMsgText.text = "兵種：" + unit.GetBranchOfArmyName();


        Transform attackDifenceText = panel.transform.Find("AttackDifenceText");
        Text attackDifenceMsgText = attackDifenceText.GetComponent<Text>();
        attackDifenceMsgText.text = "攻撃/防御：" + unit.GetAttack() + "/" + unit.GetDefense();

        Transform actionPointText = panel.transform.Find("ActionPointText");
        Text actionPointMsgText = actionPointText.GetComponent<Text>();
        actionPointMsgText.text = "行動力：" + unit.GetNowActionPoint() + "/" + unit.GetActionPoint();

        Transform enduranceText = panel.transform.Find("EnduranceText");
        Text enduranceMsgText = enduranceText.GetComponent<Text>();
        enduranceMsgText.text = "耐久力：" + unit.GetNowEndurance() + "/" + unit.GetEndurance();
    }

    /// <summary>
    /// ユニット情報表示消去
    /// </summary>
    private void ClearUnitInformation()
    {
        // Each label is reset to its caption without a value, so the layout stays in place while
        // empty.
        GameObject panel = _cameraCanvas.gameObject.transform.Find("UnitInfoPanel").gameObject;

        Transform unitNameText = panel.transform.Find("UnitNameText");
        Text unitNameMsgText = unitNameText.GetComponent<Text>();
        unitNameMsgText.text = "";

        Transform belongStateText = panel.transform.Find("BelongStateText");
        Text belongStateMsgText = belongStateText.GetComponent<Text>();
        belongStateMsgText.text = "所属：";


        
        Transform branchOfArmyNameText = panel.transform.Find("BranchOfArmyNameText");
        Text branchOfArmyNameMsgText = branchOfArmyNameText.GetComponent<Text>();
        branchOfArmyNameMsgText.text = "兵種：";

        Transform attackDifenceText = panel.transform.Find("AttackDifenceText");
        Text attackDifenceMsgText = attackDifenceText.GetComponent<Text>();
        attackDifenceMsgText.text = "攻撃/防御：";

        Transform actionPointText = panel.transform.Find("ActionPointText");
        Text actionPointMsgText = actionPointText.GetComponent<Text>();
        actionPointMsgText.text = "行動力：";

        Transform enduranceText = panel.transform.Find("EnduranceText");
        Text enduranceMsgText = enduranceText.GetComponent<Text>();
        enduranceMsgText.text = "耐久力：";
    }

    /// <summary>
    /// マップ情報表示
    /// </summary>
    /// <param name="map">フィールド</param>
    private void ShowMapInformation(MapChip map)
    {
        // The field panel lists the tile's name, grid coordinates and altitude level.
        GameObject panel = _cameraCanvas.gameObject.transform.Find("FieldInfoPanel").gameObject;

        Transform fieldNameText = panel.transform.Find("FieldText");
        Text fieldNameMsgText = fieldNameText.GetComponent<Text>();
        fieldNameMsgText.text = map.GetFieldName();

        string fieldPositionText = "位置：(" + map.GetFieldPosX() + "," + map.GetFieldPosZ() + ")";
        Transform mapPositionText = panel.transform.Find("MapPositionText");
        Text mapPositionMsgText = mapPositionText.GetComponent<Text>();
        mapPositionMsgText.text = fieldPositionText;

        string fieldAltitudeText = "高度：レベル " + map.GetAltitude();
        Transform mapAltitudeText = panel.transform.Find("MapAltitudeText");
        Text mapAltitudeMsgText = mapAltitudeText.GetComponent<Text>();
        mapAltitudeMsgText.text = fieldAltitudeText;
    }

    /// <summary>
    /// マップ情報表示消去
    /// </summary>
    private void ClearMapInformation()
    {
        GameObject panel = _cameraCanvas.gameObject.transform.Find("FieldInfoPanel").gameObject;

        Transform fieldNameText = panel.transform.Find("FieldText");
        Text fieldNameMsgText = fieldNameText.GetComponent<Text>();
        fieldNameMsgText.text = "";

        string fieldPositionText = "位置：";
        Transform mapPositionText = panel.transform.Find("MapPositionText");
        Text mapPositionMsgText = mapPositionText.GetComponent<Text>();
        mapPositionMsgText.text = fieldPositionText;

        string fieldAltitudeText = "高度：";
        Transform mapAltitudeText = panel.transform.Find("MapAltitudeText");
        Text mapAltitudeMsgText = mapAltitudeText.GetComponent<Text>();
        mapAltitudeMsgText.text = fieldAltitudeText;
    }

    /// <summary>
    /// マップ上の構造物情報表示
    /// </summary>
    /// <param name="structures">構造物</param>
    private void ShowStructureInformation(List<Structure> structures)
    {
        // The same field panel holds tile, structure and unit lines. Each Show method writes only
        // its own labels.
        GameObject panel = _cameraCanvas.gameObject.transform.Find("FieldInfoPanel").gameObject;

        string msg1 = "";
        string msg2 = "";
        string msg3 = "";
        string msg4 = "";
        string msg5 = "";
        string msg6 = "";

        Structure structure = structures[0];

        // Models numbered 500 to 599 are labelled bases in the code and shown with name, defense
        // and endurance.
        if (structure.GetModelNo() >= 500 && structure.GetModelNo() < 600)
        {
            //拠点
            msg1 = GameUtility.GetStringWithLightColorTag(structure.GetStructureName(), structure.GetState().GetColor());
            msg2 = "防御力：" + structure.GetDefense();

            msg3 = "耐久力：";
            msg4 = structure.GetNowEndurance() + "/" + structure.GetEndurance();

        }
        else if(structures.Count > 1)
        {
            /* 方角別改行順は以下
               １北
               ２東北東
               ３東南東
               ４南
               ５西南西
               ６西北西
             */
            for (int d = 0; d < 6; d++)
            {
                // For each of the six sides, 0 to 5, the first structure with that direction is
                // named, and attackable ones add their endurance.
                string msg7 = "";
                //モデルを取得
                Structure targetNoStructure = null;
                foreach (Structure st in structures)
                {
                    if (st.GetDirection() == d)
                    {
                        targetNoStructure = st;
                        break;
                    }
                }

                if (targetNoStructure != null)
                {
                    msg7 += targetNoStructure.GetStructureName();

                    if (targetNoStructure.IsAttackTarget())
                    {
                        msg7 += "(" + targetNoStructure.GetNowEndurance() + "/" + targetNoStructure.GetEndurance() + ")";
                    }
                }
                else
                {
                    msg7 += "なし";
                }

                if (d == 0)
                {
                    msg1 = "　　北:" + msg7;
                }
                else if (d == 1)
                {
                    msg2 = "東北東:" + msg7;
                }
                else if (d == 2)
                {
                    msg3 = "東南東:" + msg7;
                }
                else if (d == 3)
                {
                    msg4 = "　　南:" + msg7;
                }
                else if (d == 4)
                {
                    msg5 = "西南西:" + msg7;
                }
                else if (d == 5)
                {
                    msg6 = "西北西：" + msg7;
                }
            }
        }


        // A single structure that is not a base reaches here with every line empty, so the panel
        // shows nothing for it.
        Transform structure1Text = panel.transform.Find("StructureText1");
        Text structureMsg1Text = structure1Text.GetComponent<Text>();
        structureMsg1Text.text = msg1;

        Transform structure2Text = panel.transform.Find("StructureText2");
        Text structureMsg2Text = structure2Text.GetComponent<Text>();
        structureMsg2Text.text = msg2;


        Transform structure3Text = panel.transform.Find("StructureText3");
        Text structureMsg3Text = structure3Text.GetComponent<Text>();
        structureMsg3Text.text = msg3;

        Transform structure4Text = panel.transform.Find("StructureText4");
        Text structureMsg4Text = structure4Text.GetComponent<Text>();
        structureMsg4Text.text = msg4;

        Transform structure5Text = panel.transform.Find("StructureText5");
        Text structureMsg5Text = structure5Text.GetComponent<Text>();
        structureMsg5Text.text = msg5;

        Transform structure6Text = panel.transform.Find("StructureText6");
        Text structureMsg6Text = structure6Text.GetComponent<Text>();
        structureMsg6Text.text = msg6;
    }


    /// <summary>
    /// マップ上の構造物情報表示消去
    /// </summary>
    private void ClearStructureInformation()
    {
        // Clearing writes empty strings to all six structure lines, including lines the last Show
        // left empty.
        GameObject panel = _cameraCanvas.gameObject.transform.Find("FieldInfoPanel").gameObject;

        Transform structure1Text = panel.transform.Find("StructureText1");
        Text structureMsg1Text = structure1Text.GetComponent<Text>();
        structureMsg1Text.text = "";

        Transform structure2Text = panel.transform.Find("StructureText2");
        Text structureMsg2Text = structure2Text.GetComponent<Text>();
        structureMsg2Text.text = "";


        Transform structure3Text = panel.transform.Find("StructureText3");
        Text structureMsg3Text = structure3Text.GetComponent<Text>();
        structureMsg3Text.text = "";





        Transform structure4Text = panel.transform.Find("StructureText4");
        Text structureMsg4Text = structure4Text.GetComponent<Text>();
        structureMsg4Text.text = "";

        Transform structure5Text = panel.transform.Find("StructureText5");
        Text structureMsg5Text = structure5Text.GetComponent<Text>();
        structureMsg5Text.text = "";

        Transform structure6Text = panel.transform.Find("StructureText6");
        Text structureMsg6Text = structure6Text.GetComponent<Text>();
        structureMsg6Text.text = "";
    }


    /// <summary>
    /// フィールド上に存在している選択したユニットの情報表示
    /// </summary>
    /// <param name="unit">ユニット</param>
    private void ShowFieldUnitInformation(Unit unit)
    {
        GameObject panel = _cameraCanvas.gameObject.transform.Find("FieldInfoPanel").gameObject;

        // Unlike ShowUnitInformation, this panel shows no action points, only name, side, branch,
        // attack/defense and endurance.
        State state = GetStateByNo(unit.GetStateNo());

        string unitName = GameUtility.GetStringWithLightColorTag(unit.GetUnitName(), state.GetColor());
        Transform unitNameText = panel.transform.Find("UnitNameText");
        Text unitNameMsgText = unitNameText.GetComponent<Text>();
        unitNameMsgText.text = unitName;

        string belongState = GameUtility.GetStringWithLightColorTag(state.GetStateName(), state.GetColor());
        Transform belongStateText = panel.transform.Find("BelongStateText");
        Text belongStateMsgText = belongStateText.GetComponent<Text>();
        belongStateMsgText.text = "所属：" + belongState;


        Transform branchOfArmyNameText = panel.transform.Find("BranchOfArmyNameText");
        Text branchOfArmyNameMsgText = branchOfArmyNameText.GetComponent<Text>();
        branchOfArmyNameMsgText.text = "兵種：" + unit.GetBranchOfArmyName();

        Transform attackDifenceText = panel.transform.Find("AttackDifenceText");
        Text attackDifenceMsgText = attackDifenceText.GetComponent<Text>();
        attackDifenceMsgText.text = "攻撃/防御：" + unit.GetAttack() + "/" + unit.GetDefense();

        Transform enduranceText = panel.transform.Find("EnduranceText");
        Text enduranceMsgText = enduranceText.GetComponent<Text>();
        enduranceMsgText.text = "耐久力：" + unit.GetNowEndurance() + "/" + unit.GetEndurance();
    }

    /// <summary>
    /// フィールド上に存在している選択したユニットの情報表示消去
    /// </summary>
    private void ClearFieldUnitInformation()
    {
        GameObject panel = _cameraCanvas.gameObject.transform.Find("FieldInfoPanel").gameObject;

        Transform unitNameText = panel.transform.Find("UnitNameText");
        Text unitNameMsgText = unitNameText.GetComponent<Text>();
        unitNameMsgText.text = "";

        Transform belongStateText = panel.transform.Find("BelongStateText");
        Text belongStateMsgText = belongStateText.GetComponent<Text>();
        belongStateMsgText.text = "所属：";






        Transform branchOfArmyNameText = panel.transform.Find("BranchOfArmyNameText");
        Text branchOfArmyNameMsgText = branchOfArmyNameText.GetComponent<Text>();
        branchOfArmyNameMsgText.text = "兵種：";

        Transform attackDifenceText = panel.transform.Find("AttackDifenceText");
        Text attackDifenceMsgText = attackDifenceText.GetComponent<Text>();
        attackDifenceMsgText.text = "攻撃/防御：";

        Transform enduranceText = panel.transform.Find("EnduranceText");
        Text enduranceMsgText = enduranceText.GetComponent<Text>();
        enduranceMsgText.text = "耐久力：";
    }

    /// <summary>
    /// システムメニューを表示する
    /// </summary>
    private void ShowSystemMenuPanel()
    {
        Button systemMenuButton = _cameraCanvas.gameObject.transform.Find("SystemMenuButton").GetComponent<Button>();
        GameObject panel = _cameraCanvas.gameObject.transform.Find("SystemMenuPanel").gameObject;
        Vector3 position = systemMenuButton.transform.localPosition;

        // The system menu opens 85 units below its button, in the parent's local coordinates.
        position.y -= 85;
        panel.transform.localPosition = position;

        panel.SetActive(true);
    }

    /// <summary>
    /// 行動メニューを表示する
    /// </summary>
    /// <param name="unit">ユニット</param>
    /// <param name="position">表示地点（3次元）</param>
    private void ShowCommandPanel(Unit unit, Vector3 position)
    {
        // The panel is filled in before it is positioned, so the buttons match the unit's branch
        // and points when it appears.
        GameObject panel = _cameraCanvas.gameObject.transform.Find("CommandPanel").gameObject;

        SetCommandBeEffective(unit.GetBranchOfArmy(), unit.GetNowActionPoint());

        //Unitのある地点を３次元ベクトルからスクリーン座標(CanvasのRemderModeがScreen Space -Cameraなら、
        //2次元のUI上のローカル座標に変換（trueの場合は原点はRecTransformの０ではなく、canvasの中心）
        Vector3 screenPos = _mainCamera.WorldToScreenPoint(position);
        // The unit's world position is turned into screen coordinates and then into the panel
        // parent's local coordinates. A null camera suits a screen-space overlay canvas.
        Vector2 localPoint;
        bool isLocalPoint = RectTransformUtility.ScreenPointToLocalPointInRectangle(panel.transform.parent.GetComponent<RectTransform>(), screenPos, null, out localPoint);
        position = localPoint;

        // The panel sits 100 units right of and 20 units below the unit's screen point.
        position.x += 100;
        position.y += -20;

        //コマンドボタンをスクリーン位置から変更
        panel.transform.localPosition = position;

        panel.SetActive(true);
    }

    /// <summary>
    /// 選択ユニットが行えるコマンドを有効にする
    /// </summary>
    /// <param name="branchOfArmy">兵科情報</param>
    /// <param name="leftActionPoint">残り行動ポイント</param>
    private void SetCommandBeEffective(int branchOfArmy, int leftActionPoint)
    {
        GameObject panel = _cameraCanvas.gameObject.transform.Find("CommandPanel").gameObject;

        //基本は移動ボタンを有効にする。
        panel.transform.Find("MoveButton").gameObject.GetComponent<Button>().interactable = true;


        //攻撃系コマンドは無効化しておいて、
        panel.transform.Find("AttackButton").gameObject.GetComponent<Button>().interactable = false;
        // Both attack buttons are disabled first and enabled only with at least KeepingActionTime
        // (5) points.
        panel.transform.Find("AllOutAttackButton").gameObject.GetComponent<Button>().interactable = false;
        //行動ポイントが足りている時に必要な兵種の時のみ有効にする
        //行動ポイントが１回分を切る場合は無効のまま
        if (leftActionPoint >= KeepingActionTime)
        {
            panel.transform.Find("AttackButton").gameObject.GetComponent<Button>().interactable = true;
            panel.transform.Find("AllOutAttackButton").gameObject.GetComponent<Button>().interactable = true;
        }
        //以下は切り込みができる兵種のみ、切込に必要な行動ポイントがあると有効にする
        panel.transform.Find("ChargeButton").gameObject.GetComponent<Button>().interactable = false;
        // Charge also needs one of three branches, including the no-branch value, and at least
        // ChargeApCost (8) points. A spear unit with 7 points can attack but cannot charge.
        if(branchOfArmy == GameConst.BRANCH_OF_ARMY_NOTHING || branchOfArmy == GameConst.BRANCH_OF_ARMY_SPEAR || branchOfArmy == GameConst.BRANCH_OF_ARMY_CAVALRY)
        {
            if (leftActionPoint >= ChargeApCost)
            {
                panel.transform.Find("ChargeButton").gameObject.GetComponent<Button>().interactable = true;
            }
        }
    }

    /// <summary>
    /// システムメニューを非表示にする
    /// </summary>
    private void ClearSystemMenuPanel()
    {
        GameObject panel = _cameraCanvas.gameObject.transform.Find("SystemMenuPanel").gameObject;
        panel.SetActive(false);
    }

    /// <summary>
    /// 行動メニューを非表示にする
    /// </summary>
    private void ClearCommandPanel()
    {
        GameObject panel = _cameraCanvas.gameObject.transform.Find("CommandPanel").gameObject;
        panel.SetActive(false);
    }

    /// <summary>
    /// 「画面右端見切れ」判定
    /// </summary>
    /// <param name="position">表示位置</param>
    /// <returns></returns>
    private bool IsNotOverScreenWidth(Vector3 position)
    {
        // True while the x position is not past the right edge of the screen.
        bool result = false;
        if (position.x <= Screen.width)
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// 「画面上端見切れ」判定
    /// </summary>
    /// <param name="position">表示位置</param>
    /// <returns></returns>
    private bool IsNotOverScreenHeight(Vector3 position)
    {
        // True while the y position is not past the top edge of the screen.
        bool result = false;
        if (position.y <= Screen.height)
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// 対象がクリックされた事を確認する
    /// </summary>
    /// <returns>判定結果</returns>
    private bool IsClick()
    {
        bool isClick = false;

        // A click is a release of the left button within 10 pixels of the recorded press. A zero
        // press position means no press was recorded, so the release is ignored.
        if(_pointDown != Vector2.zero && Input.GetMouseButtonUp(0)) {
            Vector2 pointUp = Input.mousePosition;
            if(Vector2.Distance(_pointDown,pointUp) < 10f) {
                isClick = true;
            }
        }

        return isClick;
    }


    //********** ユーザー入力時の応答関数群 **********

    /// <summary>
    /// システムメニューボタンを押した時の処理
    /// </summary>
    public void OnSystemMenuButtonClick()
    {
        // The flag mirrors the panel's visibility. OnSystemGameEndButtonClick resets it when it
        // hides the panel.
        _isSysMenuActive = !_isSysMenuActive;
        if(_isSysMenuActive)
        {
            ShowSystemMenuPanel();
        }
        else
        {
            ClearSystemMenuPanel();
        }
    }
    
    /// <summary>
    /// [終了]ボタンを押した時の処理
    /// </summary>
    public void OnSystemGameEndButtonClick()
    {
        // The mask canvas holds both the end-confirmation dialog and the result dialog, and only
        // one of them is shown at a time.
        GameObject endCanvas = _maskCanvas.transform.Find("SystemEndDialogPanel").gameObject;
        GameObject resultCanvas = _maskCanvas.transform.Find("ResultDialogPanel").gameObject;

        endCanvas.SetActive(true);
        resultCanvas.SetActive(false);

        Text msgText = endCanvas.transform.Find("MessageText").GetComponent<Text>();
        msgText.text = "終了しますか。";

        _maskCanvas.SetActive(true);
        ClearSystemMenuPanel();
        _isSysMenuActive = false;

        //動作の操作を保留
        _holdAction._mode = _mode;
        // All three mode values go into _holdAction so OnSystemCancelButtonClick can restore
        // exactly where play stood.
        _holdAction._modeLevel1 = _modeLevel1;
        _holdAction._modeLevel2 = _modeLevel2;
        // While paused, neither PlayerAction nor NonPlayerAction runs, since each needs its own
        // action mode. Coroutines already started still fire and can change _modeLevel1.
        _mode = GameConst.MODE_PAUSE;
    }

    /// <summary>
    /// [キャンセル]ボタンを押した時の処理
    /// </summary>
    public void OnSystemCancelButtonClick()
    {
        //動作の操作を再開
        _mode = _holdAction._mode;
        // This restores what was saved on pause. Without an earlier pause it would restore the
        // zeroed _holdAction.
        _modeLevel1 = _holdAction._modeLevel1;
        _modeLevel2 = _holdAction._modeLevel2;

        _maskCanvas.SetActive(false);
    }

    /// <summary>
    /// [セーブ]ボタンを押した時の処理
    /// </summary>
    public void OnSystemSaveButtonClick()
    {
        //セーブ
        string path = Application.dataPath + "/Resources/Scinario/save/savedata.dat"; //拡張子は適当
        // The save file always goes to the same path under Application.dataPath, so each save
        // overwrites the previous one.
        SystemSaveData(path);
    }

    /// <summary>
    /// [ロード]ボタンを押した時の処理
    /// </summary>
    public void OnSystemLoadButtonClick()
    {
        //ロード
        string path = Application.dataPath + "/Resources/Scinario/save/savedata.dat"; //拡張子は適当
        // The file is read from the fixed path written by OnSystemSaveButtonClick.
        SystemLoadData(path);
    }

    /// <summary>
    /// [移動]ボタンを押した時の処理
    /// </summary>
    public void OnMoveButtonClick()
    {
        ClearCommandPanel();
        // Old move marks are cleared before a fresh search from the unit's tile.
        _fieldManager.ClearCanMoveWorkMap();

        MapChip nowUnitMap = _selectedUnit.GetOnMap();
        // The start tile gets the unit's current points because GetMapMaxWkPoint walks back toward
        // rising values and must end on this tile.
        nowUnitMap._workActionPoint = _selectedUnit.GetNowActionPoint();
        _fieldManager.SearchCanMoveMap(_selectedUnit, nowUnitMap.GetFieldPosX(), nowUnitMap.GetFieldPosZ(), _selectedUnit.GetNowActionPoint());

        // Zeroing the press position means releasing the move button is not taken as a click on
        // the field.
        _pointDown = Vector2.zero;
        _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_MOVE;
        _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_COMMAND_MOVE_SELECT;
    }

    /// <summary>
    /// [攻撃]ボタンを押した時の処理
    /// </summary>
    public void OnAttackButtonClick()
    {
        SelectCommandAttack(GameConst.ACTION_ATTACK_TYPE_NORMAL);
    }

    /// <summary>
    /// [全力攻撃]ボタンを押した時の処理
    /// </summary>
    public void OnAllOutAttackButtonClick()
    {
        SelectCommandAttack(GameConst.ACTION_ATTACK_TYPE_ALLOUT);
    }

    /// <summary>
    /// [切込]ボタンを押した時の処理
    /// </summary>
    public void OnChargeButtonClick()
    {
        SelectCommandAttack(GameConst.ACTION_ATTACK_TYPE_CHARGE);
    }

    /// <summary>
    /// 攻撃系コマンドを選択した時の処理
    /// </summary>
    /// <param name="attackType">攻撃種類</param>
    private void SelectCommandAttack(int attackType)
    {
        ClearCommandPanel();

        _fieldManager.ClearCanAttackWorkMap();

        
        // With fewer than 5 points no tile is marked, so every click in the attack step abandons
        // the attack. The attack type is set only when marks were made.
        if (_selectedUnit.GetNowActionPoint() >= KeepingActionTime)
        {
            MapChip nowUnitMap = _selectedUnit.GetOnMap();
            _fieldManager.SearchCanAttackMap(nowUnitMap.GetFieldPosX(), nowUnitMap.GetFieldPosZ(), _selectedUnit.GetAttackRange(), _selectedUnit);
            _selectedUnit.SetAttackType(attackType);
        }


        // Zeroing the press position keeps this button's release from counting as a field click.
        _pointDown = Vector2.zero;
        _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_ATTACK;
        _modeLevel2 = GameConst.MODE_PLAYER_LEVEL2_COMMAND_ATTACK_SELECT;
    }

    /// <summary>
    /// [行動完了]ボタンを押した時の処理
    /// </summary>
    public void OnStateActionEndButtonClick()
    {
        State nowAction = GetNowActionState();
        string message = GameUtility.GetStringWithColorTag(nowAction.GetStateName(), nowAction.GetColor());
        message += "の行動を終了します。";
        // The turn ends only if the dialog's OK is pressed. Cancel leaves play as it was.
        StateActionEndOkCancel(message);
    }

    /// <summary>
    /// [終了確認方法]ボタンを押した時の処理
    /// </summary>
    public void OnConfirmTurnChangeButtonButtonClick()
    {
        GameObject btn = _cameraCanvas.gameObject.transform.Find("ConfirmTurnChangeButton").gameObject;
        // When the flag is off, a computer side's turn change happens after a 3 s delay instead of
        // waiting for an OK dialog.
        if (_isTurnChangeDialogShow)
        {
            _isTurnChangeDialogShow = false;
            btn.transform.Find("Text").GetComponent<Text>().text = "終了確認切替\r\n現在：OFF";
        }
        else
        {
            _isTurnChangeDialogShow = true;
            btn.transform.Find("Text").GetComponent<Text>().text = "終了確認切替\r\n現在：ON";
        }
    }

    /// <summary>
    /// [ステータス表示切替]ボタンを押した時の処理
    /// </summary>
    public void OnShowStatusButtonClick()
    {
        // Only living units and structures toggle, so a status canvas whose owner is destroyed
        // keeps its last state.
        foreach (Unit unit in _units)
        {
            if (unit.IsAlive())
            {
                unit.StatusCanvasShowChange();
            }
        }

        foreach(Structure struc in _fieldManager.GetStructures())
        {
            if (struc.IsAlive())
            {
                struc.StatusCanvasShowChange();
            }
        }
    }

    /// <summary>
    /// [画面視点固定]ボタンを押した時の処理
    /// </summary>
    public void OnShowFixedButtonClick()
    {
        // The flag only affects computer turns, where it stops the camera from following each
        // acting unit.
        if(_isShowFixed)
        {
            _isShowFixed = false;
            _cameraCanvas.transform.Find("ShowFixedButton/Text").GetComponent<Text>().text = " 表示固定";
        }
        else
        {
            _isShowFixed = true;
            _cameraCanvas.transform.Find("ShowFixedButton/Text").GetComponent<Text>().text = " 固定解除";
        }
    }

    /// <summary>
    /// [視点リセット]ボタンを押した時の処理
    /// </summary>
    public void OnCameraPositionResetButtonClick()
    {
        //カメラの初期位置を調整
        _mainCamera.GetComponent<MainCameraController>().SetDefaultPositionByMapSize(
            _fieldManager.GetMaxFieldPosX(),
            _fieldManager.GetMaxFieldPosZ()
            );
        // The command panel is placed from the unit's screen position, so it is recomputed after
        // the camera moves.
        if (_mode == GameConst.MODE_PLAYER_ACTION && _modeLevel1 == GameConst.MODE_PLAYER_LEVEL1_COMMAND_SELECT)
        {
            //表示ポジションの都合上、再度計算
            ClearCommandPanel();
            ShowCommandPanel(_selectedUnit, _selectedUnit.GetPosition());
        }
    }

    /// <summary>
    /// 行動を完了させる
    /// </summary>
    private void StateActionEnd()
    {
        // Any open panel, selection and highlight from the finishing side is dropped before the
        // points reset.
        ClearAllActionStatus();


        // Only the finishing side's living units get their action points back.
        ResetUnitAction(_nowInActionStateNo);

        //行動リセット
        State state = GetNowActionState();
        string stateName = GameUtility.GetStringWithLightColorTag(state.GetStateName(), state.GetColor());
        PutMessage(stateName + "の行動終了。");

        //行動権交代
        if (_nowInActionStateNo == 1)
        {
            // The handover only alternates between sides 1 and 2.
            _nowInActionStateNo = 2;
        }
        else if(_nowInActionStateNo == 2)
        {
            _nowInActionStateNo = 1;
        }

        // The turn count rises when play returns to the start side, so each turn covers one action
        // by each side.
        if(_nowInActionStateNo == _startActionStateNo)
        {
            _turn++;
        }

        State nextActionState = GetNowActionState();


        // The setup mirrors ActionStart. The queue for a computer side is filled before its mode
        // is set.
        if (IsPlayerAction(nextActionState.GetStateNo()))
        {
            _mode = GameConst.MODE_PLAYER_ACTION;
            _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT;
            _modeLevel2 = 0;
            _cameraCanvas.transform.Find("StateActionEndButton").GetComponent<Button>().interactable = true;

            //セーブ・ロード許可
            GameObject packMenuPanel = _cameraCanvas.transform.Find("SystemMenuPanel").gameObject;
            packMenuPanel.transform.Find("SystemSaveButton").GetComponent<Button>().interactable = true;
            packMenuPanel.transform.Find("SystemLoadButton").GetComponent<Button>().interactable = true;
        }
        else
        {
            SetNonPlayerUnit(nextActionState.GetStateNo());

            _mode = GameConst.MODE_NON_PLAYER_ACTION;
            _modeLevel1 = GameConst.MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_START;
            _cameraCanvas.transform.Find("StateActionEndButton").GetComponent<Button>().interactable = false;

            //セーブ・ロード抑制
            GameObject packMenuPanel = _cameraCanvas.transform.Find("SystemMenuPanel").gameObject;
            packMenuPanel.transform.Find("SystemSaveButton").GetComponent<Button>().interactable = false;
            packMenuPanel.transform.Find("SystemLoadButton").GetComponent<Button>().interactable = false;
        }
        ShowStateInformation(nextActionState);
        // The rows are destroyed before the new side's list is built. Destroy completes at the end
        // of the frame, so the old rows briefly coexist with the new ones.
        ClearUnitList();
        ShowUnitListAtState(_nowInActionStateNo);

        //行動開始メッセージ
        string nextActionName = GameUtility.GetStringWithLightColorTag(nextActionState.GetStateName(), nextActionState.GetColor());
        PutMessage(nextActionName + "の行動開始。");
    }

    
    /// <summary>
    /// 指定地点に誰かがいるか
    /// </summary>
    /// <param name="x">fieldPosX</param>
    /// <param name="z">fieldPosZ</param>
    /// <returns>判定結果</returns>
    public bool IsExistsUnit(int x,int z)
    {
        // Only living units count, matched by grid coordinates.
        bool isExists = false;
        foreach (Unit unit in _units)
        {
            if (unit.IsAlive())
            {
                MapChip map = unit.GetOnMap();
                if (map.GetFieldPosX() == x && map.GetFieldPosZ() == z)
                {
                    isExists = true;
                    break;
                }
            }
        }

        return isExists;
    }

    /// <summary>
    /// ユニットリストのユニットを選択した時の処理
    /// </summary>
    /// <param name="unitNo">ユニット番号</param>
    public void OnUnitListSelect(int unitNo)
    {
        // A unit number with no match leaves select null, so list rows must carry valid numbers.
        Unit select = GetUnitByNo(unitNo);
        if (select.IsAlive())
        {

            //自軍プレイヤーの行動権かつフリー行動中なら
            if (IsPlayerAction(_nowInActionStateNo))
            {
                // A unit is selected from the list only during a player turn and when the current
                // selection is not animating. The camera centres on the unit in any turn.
                if (_selectedUnit == null || !_selectedUnit.IsInAction()) {
                    ClearAllActionStatus();
                    ShowUnitInformation(select);

                    _selectedUnit = select;
                    _selectedMap = _selectedUnit.GetOnMap();
                    _selectedMap.SetIsHoldSelect(true);

                    _modeLevel1 = GameConst.MODE_PLAYER_LEVEL1_ACTION_WAIT;
                }

                //現状で選択したユニットがいるマスをホルドする
                select.GetOnMap().SetIsHoldSelect(true);
            }

            


            // As with a double click, the camera backs off 80 units along its forward axis so the
            // unit sits straight ahead.
            Vector3 targetPoint = select.GetPosition() - _mainCamera.transform.forward * 80f;
            _mainCamera.GetComponent<MainCameraController>().SetPosition(targetPoint);

        }
    }

    /// <summary>
    /// 移動経路を取得する
    /// </summary>
    /// <param name="unit">対象ユニット</param>
    /// <param name="me">開始マス</param>
    /// <param name="dest">目的マス</param>
    /// <returns></returns>
    private List<MapChip> GetMoveRoutes(Unit unit, MapChip me, MapChip dest)
    {
        // Each step moves to the neighbour with the highest work value reachable across the shared
        // hex side. Since the value strictly rises, the walk ends on the start tile (whose value
        // is the unit's points) or wherever no higher neighbour exists.
        List<MapChip> moveRoutes = new List<MapChip>();

        List<MapChip> tryRoutes = new List<MapChip>();
        //逆になっているので実行する際に逆にする。
        //目的点 -> 現在地
        for (MapChip rev = dest;rev != null; rev = GetMapMaxWkPoint(unit, rev))
        {
            // The start tile is matched by position and left out, so the route holds the tiles to
            // enter, ending with the goal.
            if(rev.GetFieldPosX() == me.GetFieldPosX() && rev.GetFieldPosZ() == me.GetFieldPosZ())
            {
                break;
            }
            tryRoutes.Add(rev);
        }
        //順番を逆にして移動経路に保存
        for (int i = 0; i < tryRoutes.Count; i++)
        {
            // Reversal example: walking back gives [goal, middle], and the route becomes [middle,
            // goal].
            int n = tryRoutes.Count - 1 - i;
            moveRoutes.Add(tryRoutes[n]);
        }

        return moveRoutes;
    }

    /// <summary>
    /// 移動経路を取得する
    /// </summary>
    /// <param name="unit">対象ユニット</param>
    /// <param name="me">開始マス</param>
    /// <param name="dest">目的マス</param>
    /// <returns></returns>
    private List<MapChip> GetMoveRoutesReverse(Unit unit, MapChip me, MapChip dest)
    {
        // Same walk as GetMoveRoutes, but the list stays in goal-first order.
        List<MapChip> moveRoutes = new List<MapChip>();

        //逆になっているので実行する際に逆にする。
        //目的点 -> 現在地
        for (MapChip rev = dest; rev != null; rev = GetMapMaxWkPoint(unit, rev))
        {
            if (rev.GetFieldPosX() == me.GetFieldPosX() && rev.GetFieldPosZ() == me.GetFieldPosZ())
            {
                break;
            }
            moveRoutes.Add(rev);
        }

        return moveRoutes;
    }

    /// <summary>
    /// 対象マス以外でワークポイントが最大の地点を取得
    /// </summary>
    /// <param name="unit">主体ユニット</param>
    /// <param name="target">対象の</param>
    /// <returns></returns>
    private MapChip GetMapMaxWkPoint(Unit unit, MapChip target)
    {
        MapChip maxMap = null;

        // Only neighbours with a higher work value than the current tile are candidates, so every
        // step goes back toward the start.
        foreach (MapChip map in _fieldManager.GetAroundMaps(target.GetFieldPosX(), target.GetFieldPosZ()))
        {
            if (map != null && map._workActionPoint > target._workActionPoint)
            {
                // A negative hex-side cost means the side between the two tiles cannot be crossed,
                // so that neighbour is not taken.
                int moveCost = _fieldManager.GetMapHexSideMoveCost(unit, map, target);
                if (maxMap == null || map._workActionPoint > maxMap._workActionPoint)
                {

                    if (moveCost >= 0)
                    {
                        maxMap = map;
                    }
                }
            }
        }

        return maxMap;
    }

    /// <summary>
    /// 対象マス以外でワークポイントが最小の且つ対象マスよりクリアした地点を取得
    /// </summary>
    /// <param name="unit">主体ユニット</param>
    /// <param name="target">対象の</param>
    /// <returns></returns>
    private MapChip GetMapBiggerThanMeAndMinWkPoint(Unit unit, MapChip target)
    {
        // Among the higher, crossable neighbours this picks the lowest value rather than the
        // highest.
        MapChip maxMap = null;

        foreach (MapChip map in _fieldManager.GetAroundMaps(target.GetFieldPosX(), target.GetFieldPosZ()))
        {
            if (map != null && map._workActionPoint > target._workActionPoint)
            {
                int moveCost = _fieldManager.GetMapHexSideMoveCost(unit, map, target);
                if (maxMap == null || map._workActionPoint < maxMap._workActionPoint)
                {

                    if (moveCost >= 0)
                    {
                        maxMap = map;
                    }
                }
            }
        }

        return maxMap;
    }

    /// <summary>
    /// ユニットの行動ポイントをリセットする
    /// </summary>
    /// <param name="stateNo">陣営</param>
    private void ResetUnitAction(int stateNo)
    {
        // Dead units keep their spent points, and only units of the given side are reset.
        foreach (Unit unit in _units)
        {
            if (unit.IsAlive() && unit.GetStateNo() == stateNo)
            {
                unit.ReSetNowActionPoint();
            }
        }
    }

    /// <summary>
    /// 指定したマスに敵情報が存在しているかを取得する
    /// </summary>
    /// <param name="x">fieldPosX</param>
    /// <param name="z">fieldPosZ</param>
    /// <param name="myStateNo">味方のユニットのステータス</param>
    /// <returns>指定した地点に存在している敵</returns>
    private Unit GetOnEnemy(int x, int z,int myStateNo)
    {
        // The whole list is scanned without stopping, so if several enemy units share the tile the
        // last one in _units is returned.
        Unit existsUnit = null;

        foreach (Unit unit in _units)
        {
            if (unit.IsAlive())
            {
                MapChip map = unit.GetOnMap();
                if (map.GetFieldPosX() == x && map.GetFieldPosZ() == z && unit.GetStateNo() != myStateNo)
                {
                    existsUnit = unit;
                }
            }
        }

        return existsUnit;
    }

    /// <summary>
    /// ユニットで対ユニットへの攻撃ダメージの判定を行う
    /// </summary>
    /// <param name="me">攻撃側</param>
    /// <param name="target">防御側</param>
    /// <returns>ダメージ数値</returns>
    private int GetUnitToUnitDamage(Unit me, Unit target)
    {
        // Worked example: attack 6 against defense 3 on a tile with protection 1 gives def 4 and
        // (5 + 6 − 4) × 10 = 70 before the multiplier.
        int damage = 0;
        int atk = me.GetAttack();
        // Terrain protection of the defender's tile adds to its defense for unit targets only.
        int def = target.GetDefense() + target.GetOnMap().GetProtectiveEffect();



        // The base can be zero or negative when defense is high. Attack 2 against defense 9 gives
        // (5 + 2 − 9) × 10 = −20 before the multiplier.
        damage = (CertainDamageValue + atk - def)  * 10;

        ///通常攻撃 乱数幅0.5 
        ///全力攻撃 重み＋行動力/5～1.5+行動力/5 （重み＋3、重み＋4、重み＋5 ,重み＋6)
        ///切込攻撃 重み＋2の重み

        float ram = GameUtility.GetRandomInt(5,15,damage) / 10f;
        // The multiplier starts as GetRandomInt(5, 15, damage) / 10, and the attack type adds to
        // it.
        if(me.GetAttackType() == GameConst.ACTION_ATTACK_TYPE_ALLOUT) //全力攻撃
        {
            // This is integer division, so 12 remaining points add 12 / 5 = 2 to the multiplier
            // and 4 points add nothing.
            ram += me.GetNowActionPoint() / KeepingActionTime;
        }else if(me.GetAttackType() == GameConst.ACTION_ATTACK_TYPE_CHARGE)//切込
        {
            // A charge adds a flat 2 to the multiplier.
            ram += 2;
        }
        // The product is rounded to the nearest whole number, so 70 × 1.25 = 87.5 becomes 88.
        damage = Mathf.RoundToInt(damage * ram);

        return damage;
    }

    /// <summary>
    /// ユニットで対構造物への攻撃ダメージの判定を行う
    /// </summary>
    /// <param name="me">攻撃側ユニット</param>
    /// <param name="target">防御側構造物</param>
    /// <returns>ダメージ数値</returns>
    private int GetUnitToStructureDamage(Unit me, Structure target)
    {

        // Terrain protection does not count here. The result is (5 + attack − defense) × 10 with
        // no random or attack-type factor.
        int atk = me.GetAttack();
        int def = target.GetDefense();
        int damage = (CertainDamageValue + atk - def) * 10;


        float ram = 1;
        if (me.GetAttackType() == GameConst.ACTION_ATTACK_TYPE_ALLOUT) //全力攻撃
        {
            ram += me.GetNowActionPoint() / KeepingActionTime;
        }

        return damage;
    }

    /// <summary>
    /// メッセージ表示
    /// </summary>
    /// <param name="msg">表示メッセージ</param>
    public void PutMessage(string msg)
    {
        GameObject canvas = _cameraCanvas.gameObject.transform.Find("MessagePanel").gameObject;
        GameObject textObj = canvas.transform.Find("MessageText").gameObject;
        Text message = textObj.GetComponent<Text>();
        // The newest message goes on top, above the existing text.
        string rtnMessage = msg + "\n" + message.text;

        //改行を100回以内にする
        int nextNewlineIndex = 0;
        // Finds the 100th newline after the first character. The text is then cut there, keeping
        // about 100 lines, newest first.
        for (int i = 0;i < 100; i++)
        {
            nextNewlineIndex = rtnMessage.IndexOf("\n", nextNewlineIndex+1);
            if(nextNewlineIndex < 0)
            {
                break;
            }
        }

        // With fewer than 100 newlines the search ends at −1 and nothing is cut.
        if (nextNewlineIndex > 0)
        {
            rtnMessage = rtnMessage.Substring(0, nextNewlineIndex);
        }
        message.text = rtnMessage;
    }

    /// <summary>
    /// 陣営情報を取得
    /// </summary>
    /// <param name="stateNo">陣営</param>
    private State GetStateByNo(int stateNo)
    {
        // Every side is scanned, so if two sides shared a number the last one would win. No match
        // returns null.
        State result = null;
        foreach (State st in _states)
        {
            if (st.GetStateNo() == stateNo)
            {
                result = st;
            }
        }
        return result;
    }

    /// <summary>
    /// 現在行動中の陣営情報を取得
    /// </summary>
    /// <returns>現在行動中の陣営情報</returns>
    private State GetNowActionState()
    {
        // Returns the side whose number is _nowInActionStateNo, or null if none matches.
        State nowAction = null;
        foreach (State st in _states)
        {
            if (st.GetStateNo() == _nowInActionStateNo)
            {
                nowAction = st;
            }
        }

        return nowAction;
    }

    /// <summary>
    /// 次に行動する陣営情報を取得
    /// </summary>
    /// <returns>次に行動する陣営情報</returns>
    private State GetNextActionState()
    {
        // Returns the last side whose number differs from the acting one, which with two sides is
        // the other side.
        State nowAction = null;
        foreach (State st in _states)
        {
            if (st.GetStateNo() != _nowInActionStateNo)
            {
                nowAction = st;
            }
        }

        return nowAction;
    }

    /// <summary>
    /// 指定の陣営のユニットを表示する
    /// </summary>
    /// <param name="stateNo">陣営</param>
    private void ShowUnitListAtState(int stateNo)
    {
        // The rows go into the Content object of the side panel's scroll view, found by fixed
        // child names.
        GameObject contentObj = _cameraCanvas.gameObject.transform.Find("StateInfoPanel").gameObject.transform.Find("ActionUnitInfoPanel").gameObject.transform.Find("Scroll View").Find("Viewport").Find("Content").gameObject;
        GameObject rootObj = (GameObject)Resources.Load("Prefabs/UI/UnitPanel");
        // The array has room for all the side's units, dead ones included, since the loop below
        // lists them too.
        GameObject[] unitPanel = new GameObject[GetUnitAtStateCount(stateNo)];

        // Rows are placed 60 units apart starting at y = −30, and the content height grows by 60
        // per row from 4. Three units give 184.
        float y = -30f;
        float h = 4f;

        int unitPanelNo = 0;

        foreach (Unit unit in _units) {
            if (unit.GetStateNo() == stateNo)
            {
                State state = unit.GetState();
                
                unitPanel[unitPanelNo] = Instantiate(rootObj, contentObj.transform.position, Quaternion.identity);
                unitPanel[unitPanelNo].transform.SetParent(contentObj.transform);
                // The listener captures the loop's unit, and each foreach iteration has its own
                // variable, so every row selects its own unit.
                unitPanel[unitPanelNo].GetComponent<Button>().onClick.AddListener(() => OnUnitListSelect(unit.GetNo()));

                unitPanel[unitPanelNo].transform.Find("UnitNameText").GetComponent<Text>().text = unit.GetUnitName() + "(" +  unit.GetBranchOfArmyName() + ")";
                unitPanel[unitPanelNo].transform.Find("ActionPointText").GetComponent<Text>().text = "行動ポイント：" + unit.GetNowActionPoint() + "/" + unit.GetActionPoint();
                unitPanel[unitPanelNo].transform.Find("EnduranceText").GetComponent<Text>().text = "耐久力：" + unit.GetNowEndurance() + "/" + unit.GetEndurance();

                unitPanel[unitPanelNo].GetComponent<UnitPanel>().SetUnitNo(unit.GetNo());
                if (unit.IsAlive())
                {
                    unitPanel[unitPanelNo].GetComponent<Image>().color = state.GetColor();
                }
                else
                {
                    // Dead units show their side's hue at full saturation and half brightness,
                    // with grey text.
                    float h2, s2, v2;
                    Color.RGBToHSV(state.GetColor(), out h2, out s2, out v2);
                    unitPanel[unitPanelNo].GetComponent<Image>().color = Color.HSVToRGB(h2, 1, 0.5f);

                    unitPanel[unitPanelNo].transform.Find("UnitNameText").GetComponent<Text>().color = Color.gray;
                    unitPanel[unitPanelNo].transform.Find("ActionPointText").GetComponent<Text>().color = Color.gray;
                    unitPanel[unitPanelNo].transform.Find("EnduranceText").GetComponent<Text>().color = Color.gray;

                }



                unitPanel[unitPanelNo].transform.localPosition = new Vector3(100, y, 0);

                unitPanelNo++;
                y -= 60;
                h += 60;

            }
        }

        //Scroll Viewの縦寸法を参加人数分増やす
        Vector2 rectSize = contentObj.GetComponent<RectTransform>().sizeDelta;
        // The content height is set to fit all the rows so the scroll view can reach the last one.
        rectSize.y = h;
        contentObj.GetComponent<RectTransform>().sizeDelta = rectSize;

        //Contentより上にCanvasがあるため、y座標の位置調整
        Vector3 contentPosition = contentObj.transform.localPosition;
        // The content is snapped back to y = 0 so the list starts scrolled to the top.
        contentObj.transform.localPosition =new Vector3(contentPosition.x, 0, contentPosition.z);


    }

    /// <summary>
    /// 指定の陣営のユニットを消去する
    /// </summary>
    private void ClearUnitList()
    {
        GameObject contentObj = _cameraCanvas.gameObject.transform.Find("StateInfoPanel").gameObject.transform.Find("ActionUnitInfoPanel").gameObject.transform.Find("Scroll View").Find("Viewport").Find("Content").gameObject;
        // All rows are destroyed and the height is set back to 300 before the next side's list is
        // built.
        foreach (Transform transform in contentObj.transform)
        {
            Destroy(transform.gameObject);
        }
        //Scroll Viewの縦寸法を削除

        Vector2 rectSize = contentObj.GetComponent<RectTransform>().sizeDelta;
        rectSize.y = 300;
        contentObj.GetComponent<RectTransform>().sizeDelta = rectSize;
    }

    /// <summary>
    /// 指定のユニットの表示更新する
    /// </summary>
    /// <param name="unit">変更対象のユニット</param>
    private void UpdateUnitListItem(Unit unit)
    {
        GameObject contentObj = _cameraCanvas.gameObject.transform.Find("StateInfoPanel").gameObject.transform.Find("ActionUnitInfoPanel").gameObject.transform.Find("Scroll View").Find("Viewport").Find("Content").gameObject;
        foreach (Transform transform in contentObj.transform)
        {
            UnitPanel up = transform.gameObject.GetComponent<UnitPanel>();
            // Rows are matched by the unit number stored on each row's UnitPanel component.
            if (up.GetUnitNo() == unit.GetNo())
            {

                transform.Find("ActionPointText").GetComponent<Text>().text = "行動ポイント：" + unit.GetNowActionPoint() + "/" + unit.GetActionPoint();
                transform.Find("EnduranceText").GetComponent<Text>().text = "耐久力：" + unit.GetNowEndurance() + "/" + unit.GetEndurance();
                if (unit.IsAlive())
                {
                    float h2, s2, v2;
                    Color.RGBToHSV(transform.gameObject.GetComponent<Image>().color, out h2, out s2, out v2);

                    // A living unit's row fades as its points drop. With 5 of 10 points the
                    // saturation is 0.5 and the brightness 0.5 + 0.5 × 0.5 = 0.75.
                    s2 = (float)unit.GetNowActionPoint() / (float)unit.GetActionPoint();
                    v2 = 0.5f + ((float)unit.GetNowActionPoint() / (float)unit.GetActionPoint()) * 0.5f;

                    transform.gameObject.GetComponent<Image>().color = Color.HSVToRGB(h2, s2, v2);
                }
                else
                {
                    float h2, s2, v2;
                    Color.RGBToHSV(transform.gameObject.GetComponent<Image>().color, out h2, out s2, out v2);
                    // A unit that has just died keeps its hue at full saturation and 0.8
                    // brightness, and its text turns grey.
                    transform.gameObject.GetComponent<Image>().color = Color.HSVToRGB(h2, 1f, 0.8f);

                    transform.Find("UnitNameText").GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f);
                    transform.Find("ActionPointText").GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f);
                    transform.Find("EnduranceText").GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// 指定の陣営のユニット数取得
    /// </summary>
    /// <param name="stateNo">陣営</param>
    private int GetUnitAtStateCount(int stateNo)
    {
        // Dead units are counted too, to match the rows ShowUnitListAtState creates.
        int count = 0;
        foreach (Unit unit in _units) {
            if (unit.GetStateNo() == stateNo)
            {
                count++;
            }
        }
        return count;
    }


    /// <summary>
    /// 状態をクリアする
    /// </summary>
    private void ClearAllActionStatus()
    {
        ClearCommandPanel();
        ClearUnitInformation();

        // The selected tile's highlight is released only when one is set. Both selection fields
        // are always cleared.
        if (_selectedMap != null)
        {
            _fieldManager.ClearAllMapStatus(_selectedMap);
        }
        _selectedMap = null;
        _selectedUnit = null;
    }

    /// <summary>
    /// 指定の番号のユニットを取得する
    /// </summary>
    /// <param name="unitNo">ユニット番号</param>
    /// <returns>指定の番号のユニット</returns>
    private Unit GetUnitByNo(int unitNo)
    {
        // Returns the first unit with that number, or null.
        Unit result = null;
        foreach(Unit unit in _units)
        {
            if(unit.GetNo() == unitNo)
            {
                result = unit;
                break;
            }
        }
        return result;
    }

    // ----- テストメソッド -----

    /// <summary>
    /// テスト[ボタンを押した時の処理]
    /// </summary>
    public void OnTestButtonClick()
    {
        // Logs what GetMapSightToAttack returns between two fixed tiles, (7,4) and (8,5), for the
        // selected unit.
        MapChip fromMap = _fieldManager.GetMapByPos(7, 4);
        MapChip toMap = _fieldManager.GetMapByPos(8, 5);

       
        int direction = _fieldManager.GetMapSightToAttack(fromMap.GetFieldPosX(), fromMap.GetFieldPosZ(), toMap.GetFieldPosX(), toMap.GetFieldPosZ(), _selectedUnit);
        
        Debug.Log("from["+ fromMap.GetFieldPosX()+","+ fromMap.GetFieldPosZ()+"]->to["
            + toMap.GetFieldPosX() + "," + toMap.GetFieldPosZ() + "]:[" + direction + "]");
    }

    /// <summary>
    /// タイトルに戻るボタンを押した時の処理
    /// </summary>
    public void OnReturnToOpningButtonClick()
    {
        // Loads the title scene by its name.
        SceneManager.LoadScene("OpningScene");
    }

    /// <summary>
    /// 終了ボタンを押した時の処理
    /// </summary>
    public void OnGameEndButtonClick()
    {
        Debug.Log("ゲーム終了！！");
        // Application.Quit has no effect in the editor, so the log line shows that the button was
        // pressed.
        Application.Quit();
    }

    /// <summary>
    /// テスト2[ボタンを押した時の処理]
    /// </summary>
    public void OnTest2ButtonClick()
    {
        // Destroys the terrain objects through FieldManager.
        _fieldManager.DestroyMaps();
    }

    /// <summary>
    /// 近距離戦闘エフェクト作成
    /// </summary>
    /// <param name="from">攻撃者</param>
    /// <param name="to">防御者</param>
    /// <returns>作成したエフェクトオブジェクト</returns>
    private GameObject ShowEffectBattle(Vector3 from, Vector3 to)
    {
        // The effect appears halfway between the two positions, facing the selected unit's
        // direction.
        Vector3 placePoint = Vector3.Lerp(from, to, 0.5f);

        return Instantiate((GameObject)Resources.Load("Prefabs/Effects/EffectCloseAttack"), placePoint, GameUtility.GetQuaternionByCardinalDirections(_selectedUnit.GetDirection()));
    }

    /// <summary>
    /// [行動完了]の確認ダイアログを表示する
    /// </summary>
    /// <param name="message">確認メッセージ</param>
    public void StateActionEndOkCancel(string message)
    {
        // The mask panel blocks the field while the dialog is open, and both are hidden whatever
        // the answer.
        GameObject mask = _cameraCanvas.transform.Find("MaskPanel").gameObject;
        GameObject dlg = _cameraCanvas.transform.Find("DialogOkCancelPanel").gameObject;

        Text msgText = dlg.transform.Find("MessageText").GetComponent<Text>();
        msgText.text = message;

        mask.SetActive(true);
        dlg.SetActive(true);

        //DialogPanelに処理を参照させる
        dlg.GetComponent<DialogPanel>().FixDialog = (DialogPanel.DialogResult result) =>
        {
            // Only OK ends the side's turn.
            if (result == DialogPanel.DialogResult.OK)
            {
                StateActionEnd();
            }

            mask.SetActive(false);
            dlg.SetActive(false);
        };
    }

    /// <summary>
    /// [OK]の確認ダイアログを表示する
    /// </summary>
    /// <param name="message">確認メッセージ</param>
    public void StateActionEndOk(string message)
    {
        // This variant has only an OK button and is used by computer turns. Closing it ends the
        // turn.
        GameObject mask = _cameraCanvas.transform.Find("MaskPanel").gameObject;
        GameObject dlg = _cameraCanvas.transform.Find("DialogOkPanel").gameObject;

        Text msgText = dlg.transform.Find("MessageText").GetComponent<Text>();
        msgText.text = message;

        mask.SetActive(true);
        dlg.SetActive(true);

        //DialogPanelに処理を参照させる
        dlg.GetComponent<DialogPanel>().FixDialog = (DialogPanel.DialogResult result) =>
        {
            if (result == DialogPanel.DialogResult.OK)
            {
                StateActionEnd();
            }

            mask.SetActive(false);
            dlg.SetActive(false);
        };
    }

    /// <summary>
    /// シナリオの勝利条件の成立状況を、成立確認後は結果フラグも更新し取得する
    /// </summary>
    /// <returns>判定結果</returns>
    public bool CheckVictoryConditionResult()
    {
        // The game ends when a side has no living units or when any victory condition is met. Met
        // conditions are flagged for the result text.
        bool isEnd = false;

        // Index 0 counts all living units, index 1 those of the first loaded side and index 2
        // those of the second. The counts match sides 1 and 2 only when _states holds them in that
        // order.
        int[] units = new int[3];

        foreach (Unit unit in _units)
        {
            if (unit.IsAlive())
            {
                State state = unit.GetState();
                if (state.GetStateNo() == _states[0].GetStateNo())
                {
                    units[0]++;
                    units[1]++;
                }
                else if (state.GetStateNo() == _states[1].GetStateNo())
                {
                    units[0]++;
                    units[2]++;
                }
            }
        }

        // A side with no living units is marked destroyed. Both sides can be marked in the same
        // check.
        if(units[1] <= 0)
        {
            GetStateByNo(1).AltogetherDestroyed();
            isEnd = true;
        }
        if (units[2] <= 0)
        {
            GetStateByNo(2).AltogetherDestroyed();
            isEnd = true;
        }
        // Conditions are examined only while both sides still have units.
        if (units[1] >0 && units[2] > 0)
        {
            foreach(VictoryCondition vc in _victoryConditions) {
                if (vc._type == GameConst.VICTORY_CONDITION_TYPE_UNIT_ANNIHILATE) {
                    //対象ユニットの場合
                    if (vc._target == 1)
                    {
                        // A unit-annihilation condition targeting a unit is met once that unit's
                        // endurance is zero or less.
                        foreach (Unit unit in _units)
                        {
                            if (unit.GetNo() == vc._targetNo && unit.GetNowEndurance() <= 0)
                            {
                                vc.SetIsClear(true);
                                isEnd = true;
                                break;
                            }
                        }
                    }
                }
                //対象構造物の場合
                else if (vc._type == GameConst.VICTORY_CONDITION_TYPE_STRUCTURE_DESTROY)
                {
                    // A structure-destruction condition checks only the structures that can be
                    // attacked.
                    foreach (Structure structure in _fieldManager.GetStructuresForAttack())
                    {
                        if (structure.GetNo() == vc._targetNo && structure.GetNowEndurance() <= 0)
                        {
                            vc.SetIsClear(true);
                            isEnd = true;
                            break;
                        }
                    }
                }
            }
        }

        return isEnd;
    }

    /// <summary>
    /// [短縮版]シナリオの勝利条件の成立状況を、成立確認後は結果フラグも更新し取得する
    /// </summary>
    /// <returns>判定結果</returns>
    public bool[] GetVictoryConditionResult()
    {
        // The flags are ordered as game over, side 1 wins and side 2 wins. A side that loses all
        // its units gives the win to the other side.
        bool[] isEnd = new bool[3];

        int[] units = new int[3];

        foreach (Unit unit in _units)
        {
            if (unit.IsAlive())
            {
                State state = unit.GetState();
                if (state.GetStateNo() == _states[0].GetStateNo())
                {
                    units[0]++;
                    units[1]++;
                }
                else if (state.GetStateNo() == _states[1].GetStateNo())
                {
                    units[0]++;
                    units[2]++;
                }
            }
        }

        // Both annihilation checks can fire together, in which case both win flags are set.
        if (units[1] <= 0)
        {
            isEnd[0] = true;//勝負がついた時true
            isEnd[2] = true;//2の勝利のtrue
            GetStateByNo(1).AltogetherDestroyed();
        }
        if (units[2] <= 0)
        {
            isEnd[0] = true;
            isEnd[1] = true;
            GetStateByNo(2).AltogetherDestroyed();
        }
        if (units[1] > 0 && units[2] > 0)
        {
           
            foreach (VictoryCondition vc in _victoryConditions)
            {
                if (vc._type == GameConst.VICTORY_CONDITION_TYPE_UNIT_ANNIHILATE)
                {
                    //対象ユニットの場合
                    if (vc._target == 1)
                    {
                        foreach (Unit unit in _units)
                        {
                            if (unit.GetNo() == vc._targetNo && unit.GetNowEndurance() <= 0)
                            {
                                // A met condition gives the win to the side number the condition
                                // carries.
                                if (vc._stateNo == 1)
                                {
                                    isEnd[0] = true;
                                    isEnd[1] = true;
                                }
                                else if (vc._stateNo == 2)
                                {
                                    isEnd[0] = true;
                                    isEnd[2] = true;
                                }
                                vc.SetIsClear(true);
                            }
                        }
                    }
                    //対象構造物の場合
                    else if(vc._target == 2)
                    {
                        foreach (Structure structure in _fieldManager.GetStructures())
                        {
                            if (structure.GetNo() == vc._targetNo && structure.GetNowEndurance() <= 0)
                            {
                                if (vc._stateNo == 1)
                                {
                                    isEnd[0] = true;
                                    isEnd[1] = true;
                                }
                                else if (vc._stateNo == 2)
                                {
                                    isEnd[0] = true;
                                    isEnd[2] = true;
                                }
                                vc.SetIsClear(true);
                            }
                        }
                    }
                }
            }
        }

        return isEnd;
    }


    /// <summary>
    /// シナリオの終わり判定を行う
    /// </summary>
    private void CheckScinarioEnd()
    {
        // Nothing changes unless a side is wiped out or a condition is met.
        if (CheckVictoryConditionResult())
        {
            PutMessage("ゲーム終了。");
            Debug.Log("ゲーム終了。");
            

            GameObject maskCanvas = _maskCanvas.transform.Find("SystemEndDialogPanel").gameObject;
            GameObject resultCanvas = _maskCanvas.transform.Find("ResultDialogPanel").gameObject;

            maskCanvas.SetActive(false);
            resultCanvas.SetActive(true);

            Text msgText = resultCanvas.transform.Find("MessageText").GetComponent<Text>();

            string message = "";
            // The flags are indexed directly by side number, 1 or 2.
            bool[] endFlg = new bool[3]; 
            foreach(State st in _states)
            {
                if (st.IsAltogetherDestroyed())
                {
                    message += GameUtility.GetStringWithColorTag(st.GetStateName(), st.GetColor());
                    message += "全滅！\n";
                    endFlg[st.GetStateNo()] = true;
                }
            }
            // A side left standing when only the other was wiped out is declared the winner. Both
            // wiped out is a draw.
            if(!endFlg[1] && endFlg[2])
            {
                State st = GetStateByNo(1);
                message += GameUtility.GetStringWithColorTag(st.GetStateName(), st.GetColor());
                message += "の勝利！\n";
            }
            else if (endFlg[1] && !endFlg[2])
            {
                State st = GetStateByNo(2);
                message += GameUtility.GetStringWithColorTag(st.GetStateName(), st.GetColor());
                message += "の勝利！\n";
            }
            else if (endFlg[1] && endFlg[2])
            {
                message += "引き分け！\n";
            }
            else
            {
                //特定条件での勝利
                foreach (VictoryCondition vc in _victoryConditions)
                {
                    // Otherwise every cleared condition adds its scenario message and the name of
                    // its side as winner.
                    if (vc.IsClear())
                    {

                        message += _scinarioManager.GetVictoryConditionMessage(vc._no);

                        State st = GetStateByNo(vc._stateNo);
                        message += "\n";
                        message += GameUtility.GetStringWithColorTag(st.GetStateName(), st.GetColor());
                        message += "の勝利！";
                    }
                }
            }

            //一定時間遅延
            StartCoroutine(GameUtility.DelayMethod(4f, () => {

                // The text is filled in and the dialog shown only after the 4 s delay.
                msgText.text = message;
                _maskCanvas.SetActive(true);
                _mode = GameConst.MODE_GAME_END;

            }));

            // _mode is set to MODE_DEFAULT at once and to MODE_GAME_END when the dialog opens.
            // Update and FixedUpdate advance play only in the two action modes.
            _mode = GameConst.MODE_DEFAULT;
        }
    }

    /// <summary>
    /// 損害状況に応じてユニットのミッションを解除する
    /// </summary>
    private void CheckKeepOnMissions()
    {
        // Each side's total and remaining endurance give a loss rate. The more a side has lost,
        // the likelier that units drop their missions.
        int maxEndurance1 = 0;
        int maxEndurance2 = 0;
        int nowEndurance1 = 0;
        int nowEndurance2 = 0;

        foreach (Unit unit in _units)
        {
            if (unit.GetStateNo() == 1)
            {
                maxEndurance1 += unit.GetEndurance();
                if (unit.IsAlive())
                {
                    nowEndurance1 += unit.GetNowEndurance();
                }
            }
            else
            {
                maxEndurance2 += unit.GetEndurance();
                if (unit.IsAlive())
                {
                    nowEndurance2 += unit.GetNowEndurance();
                }
            }
        }

        int maxRate = 50;
        // The rate is up to 50 per side. A side keeping 60 of 120 endurance gives (1 − 0.5) × 50 =
        // 25.
        int clearRate1 = Mathf.RoundToInt((1f - (float)nowEndurance1 / (float)maxEndurance1) * maxRate);
        int clearRate2 = Mathf.RoundToInt((1f - (float)nowEndurance2 / (float)maxEndurance2) * maxRate);
        int maxRandom = 100;

        foreach (Unit unit in _units)
        {
            int rnd = GameUtility.GetRandomInt(0, maxRandom);
            // Every unit, whatever its side, clears its missions when one roll falls below either
            // side's rate.
            if (rnd < clearRate1 || rnd < clearRate2)
            {
                unit.ClearUnitMissions();
            }
        }
    }

    /// <summary>
    /// プレイヤーが操作する陣営か
    /// </summary>
    /// <param name="stateNo">陣営</param>
    /// <returns>判定結果</returns>
    private bool IsPlayerAction(int stateNo)
    {
        // A side is player-controlled when its number is in the static _playerStateNo list.
        // Duplicates make no difference.
        bool result = false;
        foreach (int playerStateNo in _playerStateNo)
        {
            if (stateNo == playerStateNo)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// 行動していない非プレイヤーのユニットが残っているか
    /// </summary>
    /// <returns>判定結果</returns>
    private bool IsLeftNonPlayerAction()
    {
        // True while the computer queue still holds units.
        bool result = false;
        if (_nonPlayerUnits.Count > 0)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// 一番近い敵ユニットを取得する
    /// </summary>
    /// <param name="myUnit">基準のユニット</param>
    /// <returns>一番近い敵ユニット</returns>
    public Unit GetNearEnemyUnit(Unit myUnit)
    {
        Unit nearUnit = null;
        // A distance of 0 serves as the "nothing found yet" marker. With no living enemy, null is
        // returned.
        int nearDistance = 0;
        foreach (Unit unit in _units)
        {
            if (unit.GetStateNo() != myUnit.GetStateNo() && unit.IsAlive())
            {
                MapChip myMap = myUnit.GetOnMap();
                MapChip enemyMap = unit.GetOnMap();
                int distance = GameUtility.GetMapDistance(myMap.GetFieldPosX(), myMap.GetFieldPosZ(), enemyMap.GetFieldPosX(), enemyMap.GetFieldPosZ());
                // Strictly closer enemies replace the current pick, so ties keep the first one in
                // _units.
                if (nearDistance == 0 || nearDistance > distance)
                {
                    nearUnit = unit;
                    nearDistance = distance;
                }
            }
        }
        return nearUnit;
    }

    /// <summary>
    /// 一番近い敵の構造物を取得する
    /// </summary>
    /// <param name="myUnit">基準のユニット</param>
    /// <returns>一番近い敵の構造物</returns>
    public Structure GetNearEnemyStructure(Unit myUnit)
    {
        Structure nearStructure = null;
        int nearDistance = 0;
        foreach (Structure structure in _fieldManager.GetStructures())
        {
            // Only living, attackable structures of another side count.
            if (structure.IsAttackTarget() && structure.GetState().GetStateNo() != myUnit.GetStateNo() && structure.IsAlive())
            {
                MapChip myMap = myUnit.GetOnMap();
                // Every tile a structure occupies is measured, so a large structure counts as
                // close as its nearest tile.
                foreach (Vector2Int pos in structure.GetOnPosition())
                {
                    int distance = GameUtility.GetMapDistance(myMap.GetFieldPosX(), myMap.GetFieldPosZ(), pos.x, pos.y);
                    if (nearDistance == 0 || nearDistance > distance)
                    {
                        nearStructure = structure;
                        nearDistance = distance;
                    }
                }
            }
        }
        return nearStructure;
    }

    /// <summary>
    /// 構造物の占める位置のうち一番近い位置を取得する
    /// </summary>
    /// <param name="myUnit">基準のユニット</param>
    /// <param name="structure">構造物</param>
    /// <returns>一番近い位置</returns>
    public Vector2Int GetNearPosStructureOnPos(Unit myUnit, Structure structure)
    {
        // Without a qualifying structure this returns the default (0,0), which callers receive as
        // a real position.
        Vector2Int nearPos = default(Vector2Int);
        int nearDistance = 0;
        if (structure.IsAttackTarget() && structure.GetState().GetStateNo() != myUnit.GetStateNo() && structure.IsAlive())
        {
            MapChip myMap = myUnit.GetOnMap();
            foreach (Vector2Int pos in structure.GetOnPosition())
            {
                int distance = GameUtility.GetMapDistance(myMap.GetFieldPosX(), myMap.GetFieldPosZ(), pos.x, pos.y);
                if (nearDistance == 0 || nearDistance > distance)
                {
                    nearPos = pos;
                    nearDistance = distance;
                }
            }
        }
        return nearPos;
    }

    /// <summary>
    /// 非プレイヤーの行動ユニットを設定する
    /// </summary>
    /// <param name="stateNo">陣営</param>
    private void SetNonPlayerUnit(int stateNo)
    {
        // The queue is rebuilt from scratch, taking the side's living units in _units order.
        _nonPlayerUnits.Clear();
        foreach (Unit unit in _units)
        {
            if (unit.IsAlive() && unit.GetStateNo() == stateNo)
            {
                _nonPlayerUnits.Add(unit);
            }
        }
    }

    /// <summary>
    /// ユニットへの攻撃結果を確定する
    /// </summary>
    /// <param name="from">攻撃側</param>
    /// <param name="to">防御側</param>
    /// <param name="attackType">攻撃種類</param>
    private void ConfirmedTheAttackToUnitResults(Unit from, Unit to, int attackType)
    {
        // Damage depends on the attacker's current attack type as read by GetUnitToUnitDamage, and
        // it is posted before the destruction message.
        int damage = GetUnitToUnitDamage(from, to);
        int nowEndurance = to.ReceiveDamage(damage);
        State state = to.GetState();
        string toName = GameUtility.GetStringWithLightColorTag(to.GetUnitName(), state.GetColor());
        PutMessage(toName + "に" + damage + "のダメージ！");
        if (nowEndurance <= 0)
        {
            PutMessage(toName + "壊滅！");
            // Every destruction triggers the end check, so a game can end partway through a turn.
            CheckScinarioEnd();
        }
    }

    /// <summary>
    /// 構造物への攻撃結果を確定する
    /// </summary>
    /// <param name="from">攻撃側</param>
    /// <param name="to">防御側構造物</param>
    /// <param name="map">攻撃対象マス</param>
    /// <param name="attackType">攻撃種類</param>
    private void ConfirmedTheAttackToStructureResults(Unit from, Structure to, MapChip map, int attackType)
    {
        // Structure damage follows GetUnitToStructureDamage, and the destruction message names the
        // structure.
        int damage = GetUnitToStructureDamage(from, to);
        int nowEndurance = to.ReceiveDamage(damage);
        State state = to.GetState();
        string toName = GameUtility.GetStringWithLightColorTag(to.GetStructureName(), state.GetColor());
        PutMessage(toName + "に" + damage + "のダメージ！");
        if (nowEndurance <= 0)
        {
            PutMessage(toName + "破壊！");
            CheckScinarioEnd();
        }
    }

    /// <summary>
    /// シナリオファイル名を設定する
    /// </summary>
    /// <param name="scinarioFileName">シナリオファイル名</param>
    public static void SetScinarioFile(string scinarioFileName)
    {
        // Static, so another scene can set it before this one loads. Start falls back to the
        // default only while it is null.
        _scinarioFileName = scinarioFileName;
    }

    /// <summary>
    /// プレイヤー陣営をクリアする
    /// </summary>
    public static void ClearPlayerState()
    {
        // Clears the static player-side list, so callers can replace the default sides 1 and 2.
        _playerStateNo.Clear();
    }

    /// <summary>
    /// プレイヤー陣営を追加する
    /// </summary>
    /// <param name="stateNo">陣営</param>
    public static void AddPlayerState(int stateNo)
    {
        // Appends to the static list and does not check for duplicates.
        _playerStateNo.Add(stateNo);
    }

    /// <summary>
    /// 開始時の陣営を設定する
    /// </summary>
    /// <param name="stateNo">陣営</param>
    public static void SetStartPlayerState(int stateNo)
    {
        // Static, read in Start as the first acting side and the side whose return starts a new
        // turn.
        _startActionStateNo = stateNo;
    }

    /// <summary>
    /// ゲームの状態を保存する
    /// </summary>
    /// <param name="path">保存先</param>
    public void SystemSaveData(string path)
    {
        // The save holds the three mode values, the static settings and a snapshot of every tile,
        // structure, side and unit.
        SaveDataModel saveData = new SaveDataModel();
        saveData.mode = _mode;
        saveData.modeLevel1 = _modeLevel1;
        saveData.modeLevel2 = _modeLevel2;
        saveData.nowInActionStateNo = _nowInActionStateNo;
        // The static list is assigned by reference, and JsonUtility writes its contents.
        saveData.playerStateNo = _playerStateNo;
        saveData.startActionStateNo = _startActionStateNo;
        saveData.scinarioFileName = _scinarioFileName;

        //マップ
        MapChip[,] maps = _fieldManager.GetMaps();
        // Tiles are saved row by row, x outer and z inner, and the load rebuilds them from that
        // order.
        int sizeX = maps.GetLength(0);
        int sizeZ = maps.GetLength(1);
        saveData.maps = new List<SaveMapModel>();
        for (int i = 0; i < sizeX; i++)
        {
            for (int j = 0; j < sizeZ; j++)
            {
                saveData.maps.Add(maps[i, j].GetSaveMapModel());
            }
        }

        //構造物
        saveData.structures = new List<SaveStructureModel>();
        foreach (Structure structure in _fieldManager.GetStructures())
        {
            saveData.structures.Add(structure.GetSaveStructureModel());
        }

        //陣営
        saveData.states = new List<SaveStateModel>();
        foreach (State state in _states)
        {
            saveData.states.Add(state.GetSaveStateModel());
        }

        //ユニット
        saveData.units = new List<SaveUnitModel>();
        foreach (Unit unit in _units)
        {
            saveData.units.Add(unit.GetSaveUnitModel());
        }

        // JsonUtility serializes public and [Serializable] fields only, so the save models decide
        // what is kept.
        string json = JsonUtility.ToJson(saveData);
        // An empty or null path skips writing silently.
        if (path != null && path.Length > 0)
        {
            // FileMode.Create replaces an existing file of the same name.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(json);
                    sw.Flush();
                }
            }
        }
    }

    /// <summary>
    /// ゲームの状態を読み込む
    /// </summary>
    /// <param name="path">読込元</param>
    public void SystemLoadData(string path)
    {
        string json;
        // FileMode.Open throws when no save file exists yet.
        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            using (StreamReader sr = new StreamReader(fs))
            {
                json = sr.ReadToEnd();
            }
        }
        // Mode values are restored as saved, so play continues from the same step.
        SaveDataModel saveData = JsonUtility.FromJson<SaveDataModel>(json);

        _mode = saveData.mode;
        _modeLevel1 = saveData.modeLevel1;
        _modeLevel2 = saveData.modeLevel2;
        _nowInActionStateNo = saveData.nowInActionStateNo;
        // The static player list is replaced by the deserialized one.
        _playerStateNo = saveData.playerStateNo;
        _startActionStateNo = saveData.startActionStateNo;
        _scinarioFileName = saveData.scinarioFileName;

        string fileName = Application.dataPath + "/Resources/Scinario/" + _scinarioFileName;
        // The scenario file is read again for field size, altitude and victory messages. The tiles
        // themselves come from the save.
        ScinarioModel scinarioModel = _scinarioManager.GetScinarioDataFromFile(fileName);
        _scinarioManager.SetScinarioModel(scinarioModel);

        // All current terrain, sides and units are destroyed before the saved ones are built.
        _fieldManager.DestroyMaps();
        DestroyStates();
        DestroyUnits();

        //地形作成
        List<SaveMapModel> saveMaps = saveData.maps;
        int fieldWidth = _scinarioManager.GetScinarioModel().fieldWidth;
        int fieldHeight = _scinarioManager.GetScinarioModel().fieldHeight;
        List<MapModel> mapModels = new List<MapModel>();
        foreach (SaveMapModel smm in saveMaps)
        {
            MapModel mm = new MapModel();
            mm.SetMapDataFromSave(smm);
            mapModels.Add(mm);
        }
        // CreateFields gets the saved tiles with the scenario's width and height, so the save must
        // match the scenario's field.
        _fieldManager.CreateFields(mapModels, fieldWidth, fieldHeight, _scinarioManager.GetMaxAltitude());

        //陣営
        foreach (SaveStateModel sstm in saveData.states)
        {
            // Sides are rebuilt before structures and units, which look them up.
            State state = new State(sstm);
            _states.Add(state);
        }

        //構造物
        List<StructureModel> structureModels = new List<StructureModel>();
        foreach (SaveStructureModel ssm in saveData.structures)
        {
            structureModels.Add(ConvertSaveToStructureModel(ssm));
        }
        // Structures are created first and then patched by number with their saved endurance and
        // alive flag.
        _fieldManager.CreateStructures(structureModels, _states);

        foreach (Structure structure in _fieldManager.GetStructures())
        {
            foreach (SaveStructureModel ssm in saveData.structures)
            {
                if (ssm.no == structure.GetNo())
                {
                    structure.SetNowEndurance(ssm.nowEndurance);
                    structure.SetAlive(ssm.isAlive);
                    if (!ssm.isAlive)
                    {
                        // Structures that were destroyed lose their game object but stay in
                        // FieldManager's list with the alive flag off.
                        Destroy(structure.gameObject);
                    }
                }
            }
        }

        //ユニット
        foreach (SaveUnitModel sum in saveData.units)
        {
            // CreateUnit appends to _units, so the last index is the unit just created.
            UnitModel um = ConvertSaveToUnitModel(sum);
            CreateUnit(um);
            // The saved current points, endurance and alive flag replace the full values
            // CreateUnit set.
            int lastIndex = _units.Count - 1;
            _units[lastIndex].SetNowActionPoint(sum.nowActionPoint);
            _units[lastIndex].SetNowEndurance(sum.nowEndurance);
            _units[lastIndex].SetIsAlive(sum.isAlive);
            if (!sum.isAlive)
            {
                // Dead units' objects are destroyed, while the Unit entries stay in _units.
                Destroy(_units[lastIndex].gameObject);
            }
        }
    }

    /// <summary>
    /// 陣営情報を破棄する
    /// </summary>
    private void DestroyStates()
    {
        // Only the list is cleared, since sides have no scene objects here.
        _states.Clear();
    }

    /// <summary>
    /// ユニットを破棄する
    /// </summary>
    private void DestroyUnits()
    {
        // Every unit object is destroyed and the list emptied, so CreateUnit rebuilds from
        // nothing.
        foreach (Unit unit in _units)
        {
            Destroy(unit.gameObject);
        }
        _units.Clear();
    }

    /// <summary>
    /// 保存用構造物モデルを構造物モデルに変換する
    /// </summary>
    /// <param name="ssm">保存用構造物モデル</param>
    /// <returns>構造物モデル</returns>
    private StructureModel ConvertSaveToStructureModel(SaveStructureModel ssm)
    {
        // Copies the saved structure's fixed data. Current endurance and the alive flag are
        // applied separately after creation.
        StructureModel sm = new StructureModel();
        sm.no = ssm.no;
        sm.modelNo = ssm.modelNo;
        sm.structureName = ssm.structureName;
        sm.fieldPosX = ssm.fieldPosX;
        sm.fieldPosZ = ssm.fieldPosZ;
        sm.direction = ssm.direction;
        sm.scale = ssm.scale;
        sm.isCanMove = ssm.isCanMove;
        sm.defense = ssm.defense;
        sm.endurance = ssm.endurance;
        sm.stateNo = ssm.stateNo;
        sm.note = ssm.note;
        return sm;
    }

    /// <summary>
    /// 保存用ユニットモデルをユニットモデルに変換する
    /// </summary>
    /// <param name="sum">保存用ユニットモデル</param>
    /// <returns>ユニットモデル</returns>
    private UnitModel ConvertSaveToUnitModel(SaveUnitModel sum)
    {
        // Copies the saved unit's fixed data. Current points, endurance and the alive flag are
        // applied after CreateUnit.
        UnitModel um = new UnitModel();
        um.no = sum.no;
        um.branchOfArmy = sum.branchOfArmy;
        um.name = sum.unitName;
        um.actionPoint = sum.actionPoint;
        um.attack = sum.attack;
        um.defense = sum.defense;
        um.endurance = sum.endurance;
        um.fieldPosX = sum.fieldPosX;
        um.fieldPosZ = sum.fieldPosZ;
        um.direction = sum.direction;
        um.stateNo = sum.stateNo;

        // Missions are copied from the save, so a reloaded unit keeps only the missions it still
        // held.
        List<UnitMissionModel> missions = new List<UnitMissionModel>();
        foreach (SaveUnitMissionModel summ in sum.unitMissions)
        {
            missions.Add(ConvertSaveToUnitMissionModel(summ));
        }
        um.unitMissions = missions;
        um.note = sum.note;
        return um;
    }

    /// <summary>
    /// 保存用ミッションモデルをミッションモデルに変換する
    /// </summary>
    /// <param name="summ">保存用ミッションモデル</param>
    /// <returns>ミッションモデル</returns>
    private UnitMissionModel ConvertSaveToUnitMissionModel(SaveUnitMissionModel summ)
    {
        // Copies each mission field, including the obey settings.
        UnitMissionModel umm = new UnitMissionModel();
        umm.no = summ.no;
        umm.missionType = summ.missionType;
        umm.targetType = summ.targetType;
        umm.targetNo = summ.targetNo;
        umm.targetPosX = summ.targetPosX;
        umm.targetPosZ = summ.targetPosZ;
        umm.obeyLevel = summ.obeyLevel;
        umm.decreaseObey = summ.decreaseObey;
        umm.isAttackNearEnemy = summ.isAttackNearEnemy;
        return umm;
    }

    /// <summary>
    /// 有効でなくなったミッションを削除する
    /// </summary>
    /// <param name="me">対象ユニット</param>
    /// <param name="units">ユニットリスト</param>
    /// <param name="structures">構造物リスト</param>
    private void UpdateEffectiveMissionCount(Unit me, List<Unit> units, List<Structure> structures)
    {
        // Iterates over a copy so that Remove on the unit's own list does not disturb the loop.
        foreach (UnitMission um in new List<UnitMission>(me.GetUnitMissions()))
        {
            bool isEffective = false;
            int missionType = um.GetMissionType();

            if (missionType == GameConst.UNIT_MISSION_TYPE_STANDBY) //待機
            {
                // For a standby mission, IsEffectiveWithDecreaseObey is called first and
                // IsEffective is then read for the result.
                um.IsEffectiveWithDecreaseObey();
                isEffective = um.IsEffective();
            }
            else if (missionType == GameConst.UNIT_MISSION_TYPE_ATTACK || missionType == GameConst.UNIT_MISSION_TYPE_PROTECT) //攻撃・防衛
            {
                // Attack and defend missions stay only while their target unit or attackable
                // structure, found by number, is alive.
                if (um.GetTargetType() == GameConst.UNIT_MISSION_TARGET_TYPE_UNIT)
                {
                    foreach (Unit unit in units)
                    {
                        if (unit.GetNo() == um.GetTargetNo() && unit.IsAlive())
                        {
                            isEffective = true;
                        }
                    }
                }
                else if (um.GetTargetType() == GameConst.UNIT_MISSION_TARGET_TYPE_STRUCTURE)
                {
                    foreach (Structure structure in structures)
                    {
                        if (structure.GetNo() == um.GetTargetNo() && structure.IsAlive())
                        {
                            isEffective = true;
                        }
                    }
                }
            }
            else if (missionType == GameConst.UNIT_MISSION_TYPE_MOVE) //移動
            {
                // A move mission stays until the unit stands on its target tile.
                if (um.GetTargetPosX() == me.GetOnMap().GetFieldPosX() && um.GetTargetPosZ() == me.GetOnMap().GetFieldPosZ())
                {
                    isEffective = false;
                }
                else
                {
                    isEffective = true;
                }
            }

            // Any mission type not handled above keeps isEffective false and is removed.
            if (!isEffective)
            {
                me.GetUnitMissions().Remove(um);
            }
        }
    }

    /// <summary>
    /// マス上の攻撃対象の構造物を向きの優先順で取得する
    /// </summary>
    /// <param name="me">攻撃側ユニット</param>
    /// <param name="target">対象マス</param>
    /// <returns>攻撃対象の構造物</returns>
    private Structure GetTargetStructureOnMapByPriority(Unit me, MapChip target)
    {
        Structure result = null;
        // Only structures on the tile that this unit may attack are considered.
        List<Structure> structures = _fieldManager.GetStructuresOnPosForAttack(target.GetFieldPosX(), target.GetFieldPosZ(), me.GetStateNo());
        // Sides are tried in the order GetHexSidePriority gives for the two tiles' positions. The
        // first living attack target facing that side wins.
        foreach (int direction in GameUtility.GetHexSidePriority(target.GetPlacePoint(), me.GetOnMap().GetPlacePoint()))
        {
            foreach (Structure structure in structures)
            {
                if (structure.GetDirection() == direction && structure.IsAlive() && structure.IsAttackTarget())
                {
                    result = structure;
                    break;
                }
            }
            if (result != null)
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Added to attack in the damage formulas. Attack 6 against defense 4 gives (5 + 6 − 4) × 10.
    /// </summary>
    private const int CertainDamageValue = 5;//基礎値に加算する基礎攻撃力、基礎防御力
    /// <summary>
    /// Base percentage in the charge success roll.
    /// </summary>
    private const int ChargeProbability = 20;//基礎の切込成功確率
    /// <summary>
    /// Multiplier on attack in the charge roll. Attack 10 adds 20 to the threshold.
    /// </summary>
    private const int ChargeSuccessRateAttackAmp = 2;//切込成功確率に影響する、通常攻撃力
    /// <summary>
    /// Minimum points that enable the charge button.
    /// </summary>
    private const int ChargeApCost = 8;//切込攻撃に必要な行動力
    /// <summary>
    /// Cost of one attack, minimum points to attack, and the divisor for the all-out bonus.
    /// </summary>
    private const int KeepingActionTime = 5;//一回の行動に必要な行動力

    /// <summary>
    /// Delay in seconds before a computer unit's planned attack or move starts.
    /// </summary>
    private const float NonPlayerActionAnimationWaitTime = 1f;//NonPlayerの攻撃準備中の演出時間
    /// <summary>
    /// Pause in seconds between one computer unit finishing and the next starting.
    /// </summary>
    private const float NonPlayerActionDelay = 1.5f;//NonPlayerの次のユニットの行動までの待ち時間
}
