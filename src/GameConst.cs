using UnityEngine.UI;



/// <summary>
/// ゲーム定数クラス
/// </summary>
public static class GameConst{


    // テクスチャの保存場所
    public static string TEXTURE_PATH = "Texture/";
    // 画面の表示サイズ
    public const int SCREEN_ZOOM_RATE = 80;



    // 向きなし
    public const int DIRECTION_NOT = -1;
    
    // 向き：北
    public const int CARDINAL_DIRECTION_NORTH = 0;
    // 向き：北東
    public const int CARDINAL_DIRECTION_EAST_NORTH_EAST = 1;
    // 向き：南東
    public const int CARDINAL_DIRECTION_EAST_SOUTH_EAST = 2;
    // 向き：南
    public const int CARDINAL_DIRECTION_SOUTH = 3;
    // 向き：南西
    public const int CARDINAL_DIRECTION_WEST_SOUTH_WEST = 4;
    // 向き：北西
    public const int CARDINAL_DIRECTION_WEST_NORTH_WEST = 5;


    // 向き：北北東
    public const int CARDINAL_DIRECTION_NNE = 10;
    // 向き：東
    public const int CARDINAL_DIRECTION_E = 12;
    // 向き：南南東
    public const int CARDINAL_DIRECTION_SSE = 23;
    // 向き：南南西
    public const int CARDINAL_DIRECTION_SSW = 34;
    // 向き：西
    public const int CARDINAL_DIRECTION_W = 45;
    // 向き：北北西
    public const int CARDINAL_DIRECTION_NNW = 50;



    // 向き：正面
    public const int DIRECTION_FRONT = 0;
    // 向き：正面右
    public const int DIRECTION_FRONT_RIGHT = 1;
    // 向き：後ろ右
    public const int DIRECTION_BACK_RIGHT = 2;
    // 向き：後ろ
    public const int DIRECTION_BACK = 3;
    // 向き：後ろ左
    public const int DIRECTION_BACK_LEFT = 4;
    // 向き：正面左
    public const int DIRECTION_FRONT_LEFT = 5;


    /// <summary>
    /// Twenty hex colours without a leading '#', one per altitude level, matching
    /// MAX_ALTITUDE_LEVEL of 20.
    /// </summary>
    public static string[] ALTITUDE_COLORS = {
        "ffe597","dcbc5b","c09f3b","ad891d","9e9901","8a9e01","659e01","238733","018717","016d17","015917","014117","092f17","272f15","472f13","552f12","692f11","7c3600","642c00","4f2300"
    };

    
    // マップの始点(X)
    public const float MAP_START_X = 0f;
    // マップの始点(Y)
    public const float MAP_START_Y = 0;
    // マップの始点(Z)
    public const float MAP_START_Z = 0f;
    // 正六角形の配置間隔
    public const float MAP_DISTANCE_X = 4.35f;
    /// <summary>
    /// Row spacing differs from column spacing on the hex grid; changing either one moves every
    /// tile on the map.
    /// </summary>
    public const float MAP_DISTANCE_Z = 5.05f;


    // 標高1段の高さ
    public const float ALTITUDE_HEIGHT = 1.5f;
    // 標高の概念最大数
    public const int MAX_ALTITUDE_LEVEL = 20;

    // 遮蔽判定において、3点で判定する場合の、起点と終点の幅
    public const float DEFILADE_CHECK_WIDTH = 1.2f;


    // 待機
    public const int MODE_DEFAULT = 0;
    // 自軍の手番利用モード
    public const int MODE_PLAYER_ACTION = 1;
    // 敵軍の手番利用モード
    public const int MODE_NON_PLAYER_ACTION = 2;
    // 保留中
    public const int MODE_PAUSE = 100;
    // ゲーム終了
    public const int MODE_GAME_END = -1;






    // 1次モード: 自軍の手番の待機状態
    public const int MODE_PLAYER_LEVEL1_ACTION_WAIT = 0;
    // 1次モード: 自軍の手番の指示選択状態
    public const int MODE_PLAYER_LEVEL1_COMMAND_SELECT = 10;
    // 1次モード: 自軍の手番の移動アクション状態
    public const int MODE_PLAYER_LEVEL1_ACTION_MOVE = 100;
    // 1次モード: 自軍の手番の攻撃アクション状態
    public const int MODE_PLAYER_LEVEL1_ACTION_ATTACK = 200;
    // 2次モード: 自軍の手番の待機状態
    public const int MODE_PLAYER_LEVEL2_ACTION_WAIT = 1;
    // 2次モード: 自軍の手番の指示表示
    public const int MODE_PLAYER_LEVEL2_SHOW_COMMAND = 20;
    // 2次モード: 自軍の手番の移動指示可能ユニット選択判定
    public const int MODE_PLAYER_LEVEL2_COMMAND_MOVE_SELECT = 110;
    // 2次モード: 自軍の手番の移動計算開始
    public const int MODE_PLAYER_LEVEL2_MOVE_START = 111;
    // 2次モード: 自軍の手番の移動計算中
    public const int MODE_PLAYER_LEVEL2_MOVING = 112;

    // 2次モード: 自軍の手番の攻撃指示可能ユニット選択判定
    public const int MODE_PLAYER_LEVEL2_COMMAND_ATTACK_SELECT = 220;
    // 2次モード: 自軍の手番の攻撃選択ユニットに対する計算開始
    public const int MODE_PLAYER_LEVEL2_ATTACK_UNIT_START = 221;
    // 2次モード: 自軍の手番の攻撃選択ユニットに対する計算中
    public const int MODE_PLAYER_LEVEL2_ATTACKING_UNIT = 222;
    // 2次モード: 自軍の手番の攻撃選択ユニットに対する待機
    public const int MODE_PLAYER_LEVEL2_ATTACKING_UNIT_WAIT = 223;
    // 2次モード: 自軍の手番の攻撃選択構造物に対する計算開始
    public const int MODE_PLAYER_LEVEL2_ATTACK_STRUCTURE_START = 231;
    // 2次モード: 自軍の手番の攻撃選択構造物に対する計算中
    public const int MODE_PLAYER_LEVEL2_ATTACKING_STRUCTURE = 232;




    // 1次モード: 敵軍の手番で、ユニット指示を決める段階
    public const int MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_WAIT = 0;
    // 1次モード: 敵軍の手番で、開始処理
    public const int MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_START = 10;
    // 1次モード: 敵軍の手番で、ユニットアクション処理中
    public const int MODE_NON_PLAYER_LEVEL1_UNIT_IN_ACTION = 20;
    // 1次モード: 敵軍の手番で、ユニットアクション処理終了中
    public const int MODE_NON_PLAYER_LEVEL1_UNIT_IN_ACTION_WAIT = 30;
    // 1次モード: 敵軍の手番で、構造物アクション処理終了中
    public const int MODE_NON_PLAYER_LEVEL1_STRUCTURE_IN_ACTION_WAIT = 34;
    // 1次モード: 敵軍の手番で、ユニットアクション処理終了
    public const int MODE_NON_PLAYER_LEVEL1_UNIT_ACTION_END = 40;
    // 1次モード: 敵軍の手番で、ゲームアクション終了
    public const int MODE_NON_PLAYER_LEVEL1_ACTION_END = 90;




    // 行動の目的種別: 待機
    public const int ACTION_PURPOSE_KIND_WAIT = 10;
    // 行動の目的種別: 移動
    public const int ACTION_PURPOSE_KIND_MOVE = 20;
    // 行動の目的種別: 攻撃（ユニット）
    public const int ACTION_PURPOSE_KIND_ATTACK_UNIT = 30;
    // 行動の目的種別: 攻撃（構造物）
    public const int ACTION_PURPOSE_KIND_ATTACK_STRUCTURE = 40;


    // デフォルトの移動コスト
    public const int MOVE_COST_DEFAULT = 5;
    // デフォルトの攻撃コスト
    public const int ATTACK_COST_DEFAULT = 5;
    // 突撃時の攻撃コスト
    public const int ATTACK_COST_CHARGE = 8;



    // 兵科： なし
    public const int BRANCH_OF_ARMY_NOTHING = 0;
    // 兵科１： 騎兵
    public const int BRANCH_OF_ARMY_CAVALRY = 1;
    // 兵科２： 槍兵
    public const int BRANCH_OF_ARMY_SPEAR = 2;
    // 兵科３： 弓兵
    public const int BRANCH_OF_ARMY_BOW = 3;
    // 兵科４： 鉄砲兵
    public const int BRANCH_OF_ARMY_ARQUEBUS = 4;
    // 兵科名称： なし
    public const string BRANCH_OF_ARMY_NAME_NOTHING = "なし";
    // 兵科名称： 騎兵
    public const string BRANCH_OF_ARMY_NAME_CAVALRY = "騎馬兵";
    // 兵科名称： 槍兵
    public const string BRANCH_OF_ARMY_NAME_SPEAR = "槍兵";
    // 兵科名称： 弓兵
    public const string BRANCH_OF_ARMY_NAME_BOW = "弓兵";
    // 兵科名称： 鉄砲兵
    public const string BRANCH_OF_ARMY_NAME_ARQUEBUS = "鉄砲兵";

    // 兵科略式名称： なし
    public const string BRANCH_OF_ARMY_ABBREVIATED_NAME_NOTHING = "なし";
    // 兵科略式名称： 騎兵
    public const string BRANCH_OF_ARMY_ABBREVIATED_NAME_CAVALRY = "騎馬";
    // 兵科略式名称： 槍兵
    public const string BRANCH_OF_ARMY_ABBREVIATED_NAME_SPEAR = "槍兵";
    // 兵科略式名称： 弓兵
    public const string BRANCH_OF_ARMY_ABBREVIATED_NAME_BOW = "弓兵";
    // 兵科略式名称： 鉄砲兵
    public const string BRANCH_OF_ARMY_ABBREVIATED_NAME_ARQUEBUS = "鉄砲";

    // 兵科カラー
    public const string BRANCH_OF_ARMY_COLOR_NOTHING = "#646464";
    // 兵科カラー： 騎兵
    public const string BRANCH_OF_ARMY_COLOR_CAVALRY = "#ff8064";
    // 兵科カラー： 槍兵
    public const string BRANCH_OF_ARMY_COLOR_SPEAR = "#32ff64";
    // 兵科カラー： 弓兵
    public const string BRANCH_OF_ARMY_COLOR_BOW = "#6480FF";
    // 兵科カラー： 鉄砲兵
    public const string BRANCH_OF_ARMY_COLOR_ARQUEBUS = "#ffff00";


    // 兵科毎の移動コスト
    // 平地
    public const int MOVE_COST_PLAIN_NOTHING = 4;
    /// <summary>
    /// On open plain, cavalry costs 3 against 4 for the other troop types, so with equal points it
    /// moves further.
    /// </summary>
    public const int MOVE_COST_PLAIN_CAVALRY = 3;
    public const int MOVE_COST_PLAIN_SPEAR = 4;
    public const int MOVE_COST_PLAIN_BOW = 4;
    public const int MOVE_COST_PLAIN_ARQUEBUS = 4;
    // 草地
    public const int MOVE_COST_GRASS_NOTHING = 4;
    /// <summary>
    /// On grass, cavalry and spear stay at 4 while bow and arquebus pay 5.
    /// </summary>
    public const int MOVE_COST_GRASS_CAVALRY = 4;
    public const int MOVE_COST_GRASS_SPEAR = 4;
    public const int MOVE_COST_GRASS_BOW = 5;
    public const int MOVE_COST_GRASS_ARQUEBUS = 5;
    // 荒野
    public const int MOVE_COST_WASTELAND_NOTHING = 5;
    /// <summary>
    /// On wasteland, the ranged troops pay 6 against 5 for the rest.
    /// </summary>
    public const int MOVE_COST_WASTELAND_CAVALRY = 5;
    public const int MOVE_COST_WASTELAND_SPEAR = 5;
    public const int MOVE_COST_WASTELAND_BOW = 6;
    public const int MOVE_COST_WASTELAND_ARQUEBUS = 6;
    // 茂み
    public const int MOVE_COST_BUSH_NOTHING = 6;
    /// <summary>
    /// In bush, cavalry pays the most at 8, two more than spear.
    /// </summary>
    public const int MOVE_COST_BUSH_CAVALRY = 8;
    public const int MOVE_COST_BUSH_SPEAR = 6;
    public const int MOVE_COST_BUSH_BOW = 7;
    public const int MOVE_COST_BUSH_ARQUEBUS = 7;
    // 森
    public const int MOVE_COST_FOREST_NOTHING = 6;
    /// <summary>
    /// In forest, cavalry pays 7, the same as bow and arquebus, while spear pays 6.
    /// </summary>
    public const int MOVE_COST_FOREST_CAVALRY = 7;
    public const int MOVE_COST_FOREST_SPEAR = 6;
    public const int MOVE_COST_FOREST_BOW = 7;
    public const int MOVE_COST_FOREST_ARQUEBUS = 7;
    // 道
    public const int MOVE_COST_ROAD_NOTHING = 3;
    /// <summary>
    /// Roads are the cheapest terrain for every type, and cheapest of all for cavalry at 2.
    /// </summary>
    public const int MOVE_COST_ROAD_CAVALRY = 2;
    public const int MOVE_COST_ROAD_SPEAR = 3;
    public const int MOVE_COST_ROAD_BOW = 3;
    public const int MOVE_COST_ROAD_ARQUEBUS = 3;
    // 河川
    public const int MOVE_COST_RIVER_NOTHING = 8;
    /// <summary>
    /// Rivers are the dearest terrain; cavalry pays 10, so crossing one costs it more than three
    /// road hexes at 2 each.
    /// </summary>
    public const int MOVE_COST_RIVER_CAVALRY = 10;
    public const int MOVE_COST_RIVER_SPEAR = 8;
    public const int MOVE_COST_RIVER_BOW = 8;
    public const int MOVE_COST_RIVER_ARQUEBUS = 8;


    // 兵科毎の攻撃射程
    public const int ATTACK_RANGE_NOTHING = 1;
    /// <summary>
    /// Cavalry, spear and the no-type case reach only the adjacent hex.
    /// </summary>
    public const int ATTACK_RANGE_CAVALRY = 1;
    public const int ATTACK_RANGE_SPEAR = 1;
    /// <summary>
    /// Bow reaches 3 hexes and arquebus 4; these counts are measured on the hex grid, not in world
    /// units.
    /// </summary>
    public const int ATTACK_RANGE_BOW = 3;
    public const int ATTACK_RANGE_ARQUEBUS = 4;


    // 兵科毎の攻撃エフェクト
    public const int EFFECT_ATTACK_NOTHING = 0;
    /// <summary>
    /// Cavalry and spear share the close-combat effect, while each ranged type has its own.
    /// </summary>
    public const int EFFECT_ATTACK_CLOSE = 1;
    public const int EFFECT_ATTACK_BOW = 2;
    public const int EFFECT_ATTACK_ARQUEBUS = 3;


    /// <summary>
    /// Kept well away from the attack effect codes 0 to 3 so the two can never be mixed up.
    /// </summary>
    public const int EFFECT_TOBEATTACK = 50;



    // 行軍方針： 通常
    public const string ACTION_POLICY_DEFAULT = "Nomal";
    // 行軍方針： 機動強調
    public const string ACTION_POLICY_EMPHASIS_MOVE = "EmphasisMove";
    // 行軍方針： 強行軍
    public const string ACTION_POLICY_FULL_FORCE_MOVE = "FullForceMove";
    // 行軍方針： 攻撃強調
    public const string ACTION_POLICY_EMPHASIS_ATTACK = "EmphasisAttack";
    // 行軍方針： 守備強調
    public const string ACTION_POLICY_EMPHASIS_DEFENCE = "EmphasisDifence";


    // 攻撃時の行動に対する補正
    // 攻撃時の行動：　なし
    public const int ACTION_ATTACK_TYPE_NORMAL = 0;
    // 攻撃時の行動：　総攻撃
    public const int ACTION_ATTACK_TYPE_ALLOUT = 1;
    // 攻撃時の行動：　突撃
    public const int ACTION_ATTACK_TYPE_CHARGE = 2;

    /// <summary>
    /// Display names that pair with ACTION_ATTACK_TYPE_NORMAL, ALLOUT and CHARGE, which are 0, 1 and
    /// 2.
    /// </summary>
    public const string ACTION_ATTACK_TYPE_NAME_NORMAL = "通常攻撃";
    public const string ACTION_ATTACK_TYPE_NAME_ALLOUT = "総攻撃";
    public const string ACTION_ATTACK_TYPE_NAME_CHARGE = "突撃";




    // 身を守る性質
    // 身を守る性質 平地
    public const int PROTECTIVE_EFFECT_PLAIN = 0;
    // 身を守る性質　草地
    public const int PROTECTIVE_EFFECT_GRASS = 0;
    // 身を守る性質　荒野
    public const int PROTECTIVE_EFFECT_WASTELAND = -1;
    // 身を守る性質　茂み
    public const int PROTECTIVE_EFFECT_BUSH = 1;
    // 身を守る性質　森
    public const int PROTECTIVE_EFFECT_FOREST = 3;
    // 身を守る性質　道
    public const int PROTECTIVE_EFFECT_ROAD = 0;
    // 身を守る性質　河川
    public const int PROTECTIVE_EFFECT_RIVER = -3;
    // 身を守る性質　池
    public const int PROTECTIVE_EFFECT_POND = -3;


    // シフト値： 視線のシフト値
    public const float SIGHT_SHIFT = 1.0f;
    // 攻撃可能判定： 攻撃不能
    public const int CAN_ATTACK_NOT = -1;
    // 攻撃可能判定： 射線がとおる
    public const int CAN_ATTACK_SIGHT_PASSES = 0;
    // 攻撃可能判定： 射線が部分的に遮蔽
    public const int CAN_ATTACK_SIGHT_PARTIAL_SHIELDED = 10;
    // 攻撃可能判定： 射線が構造物で遮蔽
    public const int CAN_ATTACK_SIGHT_STRUCTURE_SHIELDED = 20;
    // 攻撃可能判定： 射線が（非構造物で）完全に遮蔽
    public const int CAN_ATTACK_SIGHT_COMPLETE_SHIELDED = 90;



    // 任務種別　： 未定義
    public const int UNIT_MISSION_TYPE_NONE = 0;
    // 任務種別　： 待機
    public const int UNIT_MISSION_TYPE_STANDBY = 1;
    // 任務種別　： 攻撃
    public const int UNIT_MISSION_TYPE_ATTACK = 2;
    // 任務種別　： 移動
    public const int UNIT_MISSION_TYPE_MOVE = 3;
    // 任務種別　： 防衛
    public const int UNIT_MISSION_TYPE_PROTECT = 4;
    // 任務名称　： 待機
    public const string UNIT_MISSION_NAME_STANDBY = "待機";
    // 任務名称　： 攻撃
    public const string UNIT_MISSION_NAME_ATTACK = "攻撃";
    // 任務名称　： 移動
    public const string UNIT_MISSION_NAME_MOVE = "移動";
    // 任務名称　： 防衛
    public const string UNIT_MISSION_NAME_PROTECT = "守る";


    // 任務対象の種別 未定義
    public const int UNIT_MISSION_TARGET_TYPE_NONE = 0;
    // 任務対象の種別 ユニット
    public const int UNIT_MISSION_TARGET_TYPE_UNIT = 1;
    // 任務対象の種別 構造物
    public const int UNIT_MISSION_TARGET_TYPE_STRUCTURE = 2;

    // 勝利条件の種別
    // 殲滅戦　ユニット
    public const int VICTORY_CONDITION_TYPE_UNIT_ANNIHILATE = 1;
    // 破壊戦　構造物
    public const int VICTORY_CONDITION_TYPE_STRUCTURE_DESTROY=2;
    // 到達戦　遺跡
    public const int VICTORY_CONDITION_TYPE_ARRIVAL=3;


}
