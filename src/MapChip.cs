/*
 * Represents one cell of the hex field. SetMapModel copies the cell's grid position, altitude,
 * terrain code and natural-object number, places the object, colours it by altitude and sizes its
 * collider; GetSaveMapModel writes the same values back out. Start appends a selection material,
 * and Update puts the orange or transparent texture on it every frame, so Start must run before
 * the first Update. GetFieldKind reduces the two codes to one index shared by the name and
 * protective-effect tables.
 */
using UnityEngine;
using MapEditor;

/// <summary>
/// 六角形のマス一つ。位置・標高・地形、移動／攻撃探索の作業値、選択表示を持つ。
/// </summary>
public class MapChip : MonoBehaviour
{
    /// <summary>
    /// Cell data is set only by SetMapModel, and GetSaveMapModel returns it unchanged.
    /// </summary>
    private int _fieldPosX;
    private int _fieldPosZ;
    private int _altitude;
    private string _terrainType = "";
    private int _naturalObject;

    /// <summary>
    /// 移動探索で到達できたか（FieldManager.SearchCanMoveMap）
    /// </summary>
    public bool _workCanMove = false;

    /// <summary>
    /// 移動探索で到達した時の最大の残り行動力（未到達は -1）
    /// </summary>
    public int _workActionPoint = -1;

    /// <summary>
    /// 攻撃探索で攻撃できるか（FieldManager.SearchCanAttackMap）
    /// </summary>
    public bool _workCanAttack = false;

    /// <summary>
    /// 直近の攻撃探索で遮られた視線の数（0-3）
    /// </summary>
    private int _defilade = 0;

    /// <summary>
    /// マウスが上にある（そのフレームだけ）
    /// </summary>
    private bool _isSelect = false;

    /// <summary>
    /// 選択中として保持
    /// </summary>
    private bool _isHoldSelect = false;

    private Texture2D _textureNoSelect;
    private Texture2D _textureSelect;

    private const string TEXNAME_MAP_NO_SELECT = "Select/Transparent";
    private const string TEXNAME_MAP_SELECT = "Select/SelectOrange";

    // 地形の種類（名称・防御効果の添字）
    private const int FIELD_PLAIN = 0;
    private const int FIELD_GRASS = 1;
    private const int FIELD_WASTELAND = 2;
    private const int FIELD_BUSH = 3;
    private const int FIELD_FOREST = 4;
    private const int FIELD_ROAD = 5;
    private const int FIELD_RIVER = 6;
    private const int FIELD_POND = 7;

    /// <summary>
    /// Both this table and PROTECTIVE_EFFECTS are indexed by the FIELD_* constants, so their
    /// entries must stay in the same order as those constants. A new kind needs an entry in each.
    /// </summary>
    private static readonly string[] FIELD_NAMES = { "平地", "草地", "荒野", "茂み", "森", "道", "河川", "池" };

    private static readonly int[] PROTECTIVE_EFFECTS = {
        GameConst.PROTECTIVE_EFFECT_PLAIN,
        GameConst.PROTECTIVE_EFFECT_GRASS,
        GameConst.PROTECTIVE_EFFECT_WASTELAND,
        GameConst.PROTECTIVE_EFFECT_BUSH,
        GameConst.PROTECTIVE_EFFECT_FOREST,
        GameConst.PROTECTIVE_EFFECT_ROAD,
        GameConst.PROTECTIVE_EFFECT_RIVER,
        GameConst.PROTECTIVE_EFFECT_POND
    };

    /// <summary>
    /// Structure と同じく、選択表示用のマテリアルを2番目に足す
    /// </summary>
    void Start()
    {
        _textureNoSelect = Resources.Load<Texture2D>(GameConst.TEXTURE_PATH + TEXNAME_MAP_NO_SELECT);
        _textureSelect = Resources.Load<Texture2D>(GameConst.TEXTURE_PATH + TEXNAME_MAP_SELECT);

        Renderer renderer = GetComponent<Renderer>();
        var materialArray = renderer.materials;
        // The resize keeps the existing materials and adds one empty slot at the end. The array is
        // then assigned back because renderer.materials hands out a copy. Update depends on this
        // added material being at index 1.
        System.Array.Resize<Material>(ref materialArray, materialArray.Length + 1);
        materialArray[materialArray.Length - 1] = (Material)Resources.Load("Texture/Select");
        renderer.materials = materialArray;
    }

    /// <summary>
    /// マウスが上にあるか保持中なら選択のテクスチャを、そうでなければ透明を2番目のマテリアルに貼る
    /// </summary>
    void Update()
    {
        Texture2D texture;
        if (_isSelect || _isHoldSelect)
        {
            texture = _textureSelect;
        }
        else
        {
            texture = _textureNoSelect;
        }
        // The hover flag lasts one frame, so SetIsSelect(true) must be called again before each
        // Update to keep the highlight. The hold flag stays set until SetIsHoldSelect(false).
        _isSelect = false;

        GetComponent<Renderer>().materials[1].mainTexture = texture;
    }

    /// <summary>
    /// マスのモデルから位置・標高・地形を設定し、フィールド上に置いて標高の色と当たり判定を付ける。
    /// 当たり判定は標高0でも厚みが残るよう、地面の1段下から上面までの柱とする。
    /// </summary>
    public void SetMapModel(MapModel mm)
    {
        _fieldPosX = mm.fieldPosX;
        _fieldPosZ = mm.fieldPosZ;
        _altitude = mm.altitude;
        // Null becomes "", which matches no terrain branch in GetFieldKind. Such a cell counts as
        // plain unless its natural object falls in the forest range.
        _terrainType = mm.terrainType ?? "";
        _naturalObject = mm.naturalObject;

        transform.position = GetMyPoint();

        // The clamp keeps the colour index inside ALTITUDE_COLORS: altitude -1 uses entry 0, and
        // any altitude past the last entry uses the last colour. The position and collider still
        // use the raw altitude.
        int colorIndex = Mathf.Clamp(_altitude, 0, GameConst.ALTITUDE_COLORS.Length - 1);
        GetComponent<Renderer>().material.color = GameUtility.GetAltitudeColorHex(colorIndex);

        // For altitude 2 (with H for ALTITUDE_HEIGHT), top = 2H and bottom = -H, so the box is
        // centred at y = H/2 and is 3H tall. At altitude 0 it is H tall, centred at -H/2.
        float top = _altitude * GameConst.ALTITUDE_HEIGHT;
        float bottom = -GameConst.ALTITUDE_HEIGHT;
        BoxCollider box = GetComponent<BoxCollider>();
        box.center = new Vector3(0f, (top + bottom) / 2f, 0f);
        box.size = new Vector3(GameConst.MAP_DISTANCE_X, top - bottom, GameConst.MAP_DISTANCE_Z);
    }

    /// <summary>
    /// 保存用のマスモデル
    /// </summary>
    public SaveMapModel GetSaveMapModel()
    {
        return new SaveMapModel
        {
            fieldPosX = _fieldPosX,
            fieldPosZ = _fieldPosZ,
            altitude = _altitude,
            terrainType = _terrainType,
            naturalObject = _naturalObject
        };
    }

    public int GetFieldPosX() { return _fieldPosX; }
    public int GetFieldPosZ() { return _fieldPosZ; }
    public int GetAltitude() { return _altitude; }
    public string GetTerrainType() { return _terrainType; }
    public int GetNaturalObject() { return _naturalObject; }
    public int GetDefilade() { return _defilade; }
    public void SetDefilade(int defilade) { _defilade = defilade; }

    /// <summary>
    /// フィールド上のマスの位置（地面の高さ）。奇数列は半マス南（-z）にずれる。
    /// </summary>
    public Vector3 GetMyPoint()
    {
        // Z falls as fieldPosZ grows. Columns for which GetMapStartUpPos returns false sit a
        // further half step lower, e.g. row 3 is at MAP_START_Z - 3.5 × MAP_DISTANCE_Z.
        float z = GameConst.MAP_START_Z - _fieldPosZ * GameConst.MAP_DISTANCE_Z;
        if (!GameUtility.GetMapStartUpPos(_fieldPosX))
        {
            z -= GameConst.MAP_DISTANCE_Z / 2f;
        }
        return new Vector3(GameConst.MAP_START_X + _fieldPosX * GameConst.MAP_DISTANCE_X, GameConst.MAP_START_Y, z);
    }

    /// <summary>
    /// ユニットや構造物が立つマスの上面（標高 × 1段の高さ）
    /// </summary>
    public Vector3 GetPlacePoint()
    {
        // This height matches the top of the collider built in SetMapModel.
        return GetMyPoint() + new Vector3(0f, _altitude * GameConst.ALTITUDE_HEIGHT, 0f);
    }

    /// <summary>
    /// 地形の防御効果（GameConst.PROTECTIVE_EFFECT_*）
    /// </summary>
    public int GetProtectiveEffect()
    {
        // GetFieldKind only returns 0 to 7, so this index and the one in GetFieldName stay inside
        // the tables.
        return PROTECTIVE_EFFECTS[GetFieldKind()];
    }

    /// <summary>
    /// 地形の名称
    /// </summary>
    public string GetFieldName()
    {
        return FIELD_NAMES[GetFieldKind()];
    }

    public void SetIsSelect(bool isSelect) { _isSelect = isSelect; }
    public void SetIsHoldSelect(bool isHoldSelect) { _isHoldSelect = isHoldSelect; }

    /// <summary>
    /// 地形の種類。GameUtility.GetMoveCost と同じ範囲・同じ順で判定する。
    /// </summary>
    private int GetFieldKind()
    {
        // A natural object of 500-699 makes the cell forest whatever the terrain code, e.g. a
        // river cell with 550 counts as forest. Grass, wasteland and bush apply only on terrain
        // "0". Natural objects of 300-399 or 700 and above on "0", and unknown terrain codes, stay
        // plain.
        int result = FIELD_PLAIN;
        if (_naturalObject >= 500 && _naturalObject < 700)
        {
            result = FIELD_FOREST;
        }
        else if (_terrainType == "5")
        {
            result = FIELD_RIVER;
        }
        else if (_terrainType == "9")
        {
            result = FIELD_POND;
        }
        else if (_terrainType == "7")
        {
            result = FIELD_ROAD;
        }
        else if (_terrainType == "0")
        {
            if (_naturalObject >= 100 && _naturalObject < 200)
            {
                result = FIELD_GRASS;
            }
            else if (_naturalObject >= 200 && _naturalObject < 300)
            {
                result = FIELD_WASTELAND;
            }
            else if (_naturalObject >= 400 && _naturalObject < 500)
            {
                result = FIELD_BUSH;
            }
        }
        return result;
    }
}
