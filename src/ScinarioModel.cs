using System.Collections.Generic;
using MapEditor;

/// <summary>
/// シナリオファイル（*.scsin）の内容。JsonUtilityで読み込む。
/// </summary>
[System.Serializable]
public class ScinarioModel
{
    /// <summary>シナリオ名</summary>
    public string scinarioName = "";
    /// <summary>フィールドの横マス数</summary>
    public int fieldWidth;
    /// <summary>フィールドの縦マス数</summary>
    public int fieldHeight;
    /// <summary>最大標高</summary>
    public int maxAltitude;
    /// <summary>マス</summary>
    public List<MapModel> maps = new List<MapModel>();
    /// <summary>陣営</summary>
    public List<StateModel> states = new List<StateModel>();
    /// <summary>構造物</summary>
    public List<StructureModel> structures = new List<StructureModel>();
    /// <summary>ユニット</summary>
    public List<UnitModel> units = new List<UnitModel>();
    /// <summary>勝利条件</summary>
    public List<VictoryConditionModel> victoryConditions = new List<VictoryConditionModel>();
}

/// <summary>
/// ユニットのミッションの定義（シナリオファイル）
/// </summary>
[System.Serializable]
public class UnitMissionModel
{
    /// <summary>ミッションNo</summary>
    public int no;
    /// <summary>ミッション種別（1 待機、2 攻撃、3 移動、4 防衛）</summary>
    public int missionType;
    /// <summary>対象の種別（1 ユニット、2 構造物）</summary>
    public int targetType;
    /// <summary>対象のNo</summary>
    public int targetNo;
    /// <summary>対象マスのX位置（移動）</summary>
    public int targetPosX;
    /// <summary>対象マスのZ位置（移動）</summary>
    public int targetPosZ;
    /// <summary>命令に従う度合い</summary>
    public int obeyLevel;
    /// <summary>従う度合いの減衰</summary>
    public int decreaseObey;
    /// <summary>見つけた敵を攻撃するか</summary>
    public bool isAttackNearEnemy;
}

/// <summary>
/// 勝利条件の定義（シナリオファイル）
/// </summary>
[System.Serializable]
public class VictoryConditionModel
{
    /// <summary>勝利条件No</summary>
    public int no;
    /// <summary>勝利する陣営No</summary>
    public int stateNo;
    /// <summary>種別（1 ユニット撃破、2 構造物破壊、3 地点到達）</summary>
    public int type;
    /// <summary>対象の種別（1 ユニット、2 構造物）</summary>
    public int target;
    /// <summary>対象のNo</summary>
    public int targetNo;
    /// <summary>目標マスのX位置</summary>
    public int posX;
    /// <summary>目標マスのZ位置</summary>
    public int posZ;
    /// <summary>成立時のメッセージ</summary>
    public string message = "";
}
