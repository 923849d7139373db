using System.Collections.Generic;
using UnityEngine;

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
/// 保存用のマス
/// </summary>
[System.Serializable]
public class SaveMapModel
{
    /// <summary>X位置</summary>
    public int fieldPosX;
    /// <summary>Z位置</summary>
    public int fieldPosZ;
    /// <summary>標高</summary>
    public int altitude;
    /// <summary>地形種別</summary>
    public string terrainType = "";
    /// <summary>自然物</summary>
    public int naturalObject;
}

/// <summary>
/// 保存用の陣営
/// </summary>
[System.Serializable]
public class SaveStateModel
{
    /// <summary>陣営No</summary>
    public int stateNo;
    /// <summary>陣営名</summary>
    public string stateName = "";
    /// <summary>陣営カラー</summary>
    public string stateColor = "";
    /// <summary>メモ</summary>
    public string note = "";
}

/// <summary>
/// 保存用の構造物（定義＋現在の耐久力と生存）
/// </summary>
[System.Serializable]
public class SaveStructureModel
{
    /// <summary>構造物No</summary>
    public int no;
    /// <summary>モデルNo</summary>
    public int modelNo;
    /// <summary>構造物名</summary>
    public string structureName = "";
    /// <summary>X位置</summary>
    public int fieldPosX;
    /// <summary>Z位置</summary>
    public int fieldPosZ;
    /// <summary>向き</summary>
    public int direction;
    /// <summary>大きさ</summary>
    public int scale;
    /// <summary>ユニットがマスに入れるか</summary>
    public bool isCanMove;
    /// <summary>防御力</summary>
    public int defense;
    /// <summary>耐久力</summary>
    public int endurance;
    /// <summary>所属陣営No</summary>
    public int stateNo;
    /// <summary>メモ</summary>
    public string note = "";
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
public class SaveUnitMissionModel
{
    /// <summary>ミッション種別</summary>
    public int missionType;
    /// <summary>有効か</summary>
    public bool isEffective;
    /// <summary>対象の種別</summary>
    public int targetType;
    /// <summary>対象のNo</summary>
    public int targetNo;
    /// <summary>対象マスのX位置</summary>
    public int targetPosX;
    /// <summary>対象マスのZ位置</summary>
    public int targetPosZ;
    /// <summary>命令に従う度合い</summary>
    public int obeyLevel;
    /// <summary>従う度合いの減衰</summary>
    public int decreaseObey;
    /// <summary>見つけた敵を攻撃するか</summary>
    public bool isAttackNearEnemy;
}
