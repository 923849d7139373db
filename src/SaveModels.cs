using System.Collections.Generic;
using UnityEngine;
using MapEditor;

/// <summary>
/// セーブデータ（Resources/Scinario/save/savedata.dat）の内容
/// </summary>
[System.Serializable]
public class SaveDataModel
{
    /// <summary>汎用制御モード</summary>
    public int mode;
    /// <summary>汎用制御レベル１</summary>
    public int modeLevel1;
    /// <summary>汎用制御レベル２</summary>
    public int modeLevel2;
    /// <summary>行動中の陣営No</summary>
    public int nowInActionStateNo;
    /// <summary>プレイヤー陣営の陣営No</summary>
    public List<int> playerStateNo = new List<int>();
    /// <summary>開始時の陣営No</summary>
    public int startActionStateNo;
    /// <summary>シナリオファイル名</summary>
    public string scinarioFileName = "";
    /// <summary>マス</summary>
    public List<SaveMapModel> maps = new List<SaveMapModel>();
    /// <summary>構造物</summary>
    public List<SaveStructureModel> structures = new List<SaveStructureModel>();
    /// <summary>陣営</summary>
    public List<SaveStateModel> states = new List<SaveStateModel>();
    /// <summary>ユニット</summary>
    public List<SaveUnitModel> units = new List<SaveUnitModel>();
}

/// <summary>
/// 保存用のマス（MapModel と同じ項目）
/// </summary>
[System.Serializable]
public class SaveMapModel : MapModel
{
}

/// <summary>
/// 保存用の陣営（StateModel と同じ項目）
/// </summary>
[System.Serializable]
public class SaveStateModel : StateModel
{
}

/// <summary>
/// 保存用の構造物（定義＋現在の耐久力と生存）
/// </summary>
[System.Serializable]
public class SaveStructureModel : StructureModel
{
    /// <summary>現在の耐久力</summary>
    public int nowEndurance;
    /// <summary>生存しているか</summary>
    public bool isAlive;
}

/// <summary>
/// 保存用のユニット（定義＋現在の状態）
/// </summary>
[System.Serializable]
public class SaveUnitModel
{
    /// <summary>ユニットNo</summary>
    public int no;
    /// <summary>ユニット名</summary>
    public string unitName = "";
    /// <summary>兵科</summary>
    public int branchOfArmy;
    /// <summary>行動力</summary>
    public int actionPoint;
    /// <summary>攻撃力</summary>
    public int attack;
    /// <summary>防御力</summary>
    public int defense;
    /// <summary>耐久力</summary>
    public int endurance;
    /// <summary>向き</summary>
    public int direction;
    /// <summary>所属陣営No</summary>
    public int stateNo;
    /// <summary>現在の行動力</summary>
    public int nowActionPoint;
    /// <summary>現在の耐久力</summary>
    public int nowEndurance;
    /// <summary>ミッション</summary>
    public List<SaveUnitMissionModel> unitMissions = new List<SaveUnitMissionModel>();
    /// <summary>生存しているか</summary>
    public bool isAlive;
    /// <summary>所属マス（JsonUtilityではinstanceIDのみ書かれ、読込時はnull）</summary>
    public MapChip map;
    /// <summary>位置</summary>
    public Vector3 position;
    /// <summary>アクション状態</summary>
    public int actionStatus;
    /// <summary>アクション状態・サブ</summary>
    public int actionStatusSub;
    /// <summary>所属マスのX位置</summary>
    public int fieldPosX;
    /// <summary>所属マスのZ位置</summary>
    public int fieldPosZ;
    /// <summary>メモ</summary>
    public string note = "";
}

/// <summary>
/// 保存用のユニットのミッション
/// </summary>
[System.Serializable]
public class SaveUnitMissionModel : UnitMissionModel
{
    /// <summary>有効か</summary>
    public bool isEffective;
}
