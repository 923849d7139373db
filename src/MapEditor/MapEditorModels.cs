using System.Collections.Generic;

namespace MapEditor
{
    /// <summary>
    /// 陣営の定義（シナリオファイル）
    /// </summary>
    [System.Serializable]
    public class StateModel
    {
        /// <summary>陣営No</summary>
        public int stateNo;
        /// <summary>陣営名</summary>
        public string stateName = "";
        /// <summary>陣営カラー（"#rrggbb"）</summary>
        public string stateColor = "";
        /// <summary>メモ</summary>
        public string note = "";
    }

    /// <summary>
    /// ユニットの定義（シナリオファイル）
    /// </summary>
    [System.Serializable]
    public class UnitModel
    {
        /// <summary>ユニットNo（シナリオ内で一意）</summary>
        public int no;
        /// <summary>ユニット名</summary>
        public string name = "";
        /// <summary>兵科（GameConst.BRANCH_OF_ARMY_*）</summary>
        public int branchOfArmy;
        /// <summary>行動力</summary>
        public int actionPoint;
        /// <summary>攻撃力</summary>
        public int attack;
        /// <summary>防御力</summary>
        public int defense;
        /// <summary>耐久力</summary>
        public int endurance;
        /// <summary>配置マスのX位置</summary>
        public int fieldPosX;
        /// <summary>配置マスのZ位置</summary>
        public int fieldPosZ;
        /// <summary>向き（0-5）</summary>
        public int direction;
        /// <summary>所属陣営No</summary>
        public int stateNo;
        /// <summary>ミッション（先頭から実行）</summary>
        public List<UnitMissionModel> unitMissions = new List<UnitMissionModel>();
        /// <summary>メモ</summary>
        public string note = "";
    }

    /// <summary>
    /// マス一つの定義（シナリオファイル）
    /// </summary>
    [System.Serializable]
    public class MapModel
    {
        /// <summary>X位置</summary>
        public int fieldPosX;
        /// <summary>Z位置</summary>
        public int fieldPosZ;
        /// <summary>標高</summary>
        public int altitude;
        /// <summary>地形種別（"0" 地面、"5" 河川、"7" 道、"9" 池）</summary>
        public string terrainType = "";
        /// <summary>自然物（100番台 草地、200番台 荒野、400番台 茂み、500-699 森）</summary>
        public int naturalObject;

        /// <summary>
        /// 保存用マスモデルの内容を写す
        /// </summary>
        /// <param name="smm">保存用マスモデル</param>
        public void SetMapDataFromSave(SaveMapModel smm)
        {
            fieldPosX = smm.fieldPosX;
            fieldPosZ = smm.fieldPosZ;
            altitude = smm.altitude;
            terrainType = smm.terrainType;
            naturalObject = smm.naturalObject;
        }
    }

    /// <summary>
    /// 構造物の定義（シナリオファイル）
    /// </summary>
    [System.Serializable]
    public class StructureModel
    {
        /// <summary>構造物No（シナリオ内で一意）</summary>
        public int no;
        /// <summary>モデルNo（5xx 拠点、6xx 壁、7xx 柵、8xx 旗）</summary>
        public int modelNo;
        /// <summary>構造物名</summary>
        public string structureName = "";
        /// <summary>X位置</summary>
        public int fieldPosX;
        /// <summary>Z位置</summary>
        public int fieldPosZ;
        /// <summary>向き（辺に建つ構造物はその辺）</summary>
        public int direction;
        /// <summary>大きさ（2以上で周囲のマスにも及ぶ）</summary>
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
    }
}
