/*
 * Runs one placed map structure in Unity. SetStatus or SetSaveStructureModel loads its data, Start
 * adds a selection material to each child renderer, and Update sets that material's texture every
 * frame from the selection flags. Damage goes through ReceiveDamage, which lowers current
 * endurance, refreshes the child status canvas and, at zero, starts destruction. ToBeAttacked and
 * destruction show a timed effect and drive _status, which IsInAction reports. Facing is kept as
 * an offset 0–5, so move costs in the structure's own frame can be rotated into the board frame.
 */
using System.Collections.Generic;
using UnityEngine;
using MapEditor;
 
public class Structure : MonoBehaviour
{
	/// <summary>
	/// _no and _modelNo stay -1 until SetStatus or SetSaveStructureModel fills them.
	/// </summary>
	private int _no = -1;

	public int GetNo() { return _no; }
	private int _modelNo = -1;

	public int GetModelNo() { return _modelNo; }
	
	/// <summary>
	/// Stores the owning state. For model numbers 800–899 it also tints the child named Flag with
	/// the state's color, so such a model needs a direct child of that name with a Renderer.
	/// </summary>
	public void SetState(State state) { _state = state; 

		//旗国家の色を変えよう
		if (_modelNo >= 800 && _modelNo < 900)
		{
			Color color = state.GetColor();
			transform.gameObject.transform.Find("Flag").GetComponent<Renderer>().material.color = color;
		}
	}

	public State GetState() { return _state; }

	private string _structureName = "noname";

	public string GetStructureName() { return _structureName; }

	/// <summary>
	/// Board cell of the structure; GetOnPosition uses it as the centre cell.
	/// </summary>
	private int _fieldPosX = 0;
	private int _fieldPosZ = 0;

	public int GetFieldPosX() { return _fieldPosX; }

	public int GetFieldPosZ() { return _fieldPosZ; }

	/// <summary>
	/// Either one of the GameConst cardinal constants or a raw value. The direction helpers turn it
	/// into an offset 0–5, and a value of 6 or more also selects the non-out cost table in
	/// GetMoveCostAroundHexSides.
	/// </summary>
	private int _direction = 0;

	public int GetDirection() { return _direction; }

	private Vector3 _position = Vector3.zero;
	/// <summary>
	/// _scale sets both the footprint radius used in GetOnPosition and the size of the destruction
	/// effect.
	/// </summary>
	private int _scale = 1;

	public Vector3 GetPosition() { return _position; }
	public int GetScale() { return _scale; }

	/// <summary>
	/// 上に乗っているMapPoint側
	/// </summary>
	public List<Vector2Int> GetOnPosition()
	{
		var fieldPoints = new List<Vector2Int>();

		int _x = this._fieldPosX;
		int _z = this._fieldPosZ;

		// The centre cell always comes first. Only for scale above 1 is
		// GameUtility.AddAroundPosNoDuplicate asked to add surrounding cells, with radius argument
		// scale − 1; scale 1 or less yields just the centre.
		fieldPoints.Add(new Vector2Int(_x, _z));
		if (_scale>1)
		{
			GameUtility.AddAroundPosNoDuplicate(_x, _z, _scale - 1, fieldPoints);
		}
		return fieldPoints;
	}
	private bool _isCanMove = true;

	private int _defense = 0;

	public int GetDefense() { return _defense; }

	/// <summary>
	/// _endurance is the maximum and _nowEndurance the current value; both default to 10000 until
	/// set.
	/// </summary>
	private int _endurance = 10000;
	private int _nowEndurance = 10000;

	/// <summary>
	/// Sets a new maximum and refills current endurance to it, then updates the status canvas if
	/// one is attached.
	/// </summary>
	public void SetEndurance(int endurance)
	{
		_endurance = endurance;
		_nowEndurance = endurance;

		//redrawStructureStatusCanvas
		RefreshStatusCanvas();

	}
	public int GetEndurance()
	{
		return _endurance;
	}

	/// <summary>
	/// Stores the value as given with no clamping, and reaching zero here does not start
	/// destruction; only ReceiveDamage does that.
	/// </summary>
	public void SetNowEndurance(int nowEndurance)
	{
		_nowEndurance = nowEndurance;

		//redrawStructureStatusCanvas
		RefreshStatusCanvas();
	}
	public void ResetNowEndurance()
	{
		_nowEndurance = _endurance;

		//redrawStructureStatusCanvas
		RefreshStatusCanvas();
	}
	public int GetNowEndurance()
	{
		return _nowEndurance;
	}
	private int _stateNo = 0;

	private List<Vector3> _premises = new List<Vector3>();

	private string _note = "";

	public bool IsCanMove() { return _isCanMove; }

	/// <summary>
	/// Objects tied to this structure that DestroyBaseObjects removes. SetBaseObjects keeps the
	/// caller's list itself, not a copy.
	/// </summary>
	private List<GameObject> _baseObjects = new List<GameObject>();

	public void SetBaseObjects(List<GameObject> baseObjects)
	{
		_baseObjects = baseObjects;
	}

	public List<GameObject> GetBaseObjects()
	{
		return _baseObjects;
	}

	/// <summary>
	/// 移動コスト
	/// </summary>
	private int[] _moveCost = new int[6];
	private bool _isAttackTarget = true;

	/// <summary>
	/// 防御力
	/// </summary>
	private int[] _protectiveEffect = new int[2];
	private State _state;
	private bool _isHexSide = false;
	private bool _isAlive = true;
	/// <summary>
	/// Public, and cleared by Update in every frame where it was true.
	/// </summary>
	public bool _isSelect = false;
	/// <summary>
	/// マウスドラッグにより選択中
	/// </summary>
	private bool _isHoldSelect = false;



	/// <summary>
	/// Texture names appended to GameConst.TEXTURE_PATH when Update loads the highlight texture.
	/// </summary>
	private const string TEXNAME_MAP_NO_SELECT		= "Select/Transparent";
	private const string TEXNAME_MAP_SELECT			= "Select/SelectOrange";


	// Start is called before the first frame update
	void Start()
	{
		_status = STATUS_NORMAL;

		foreach (Transform child in this.transform)
		{
			Renderer renderer = child.gameObject.GetComponent<Renderer>();
			if (renderer != null)
			{
				var materialArray = renderer.materials;
				// renderer.materials returns a copy of the array, so the copy is grown and
				// assigned back. For a child that began with one material, the added one lands at
				// index 1, the slot Update writes to.
				System.Array.Resize<Material>(ref materialArray, materialArray.Length + 1);
				materialArray[materialArray.Length - 1] = (Material)Resources.Load("Texture/Select");
				renderer.materials = materialArray;
			}
		}

		Debug.Assert(_status == STATUS_NORMAL);

	}

	// Update is called once per frame
	void Update()
	{
		// The texture is loaded through Resources on every frame in either branch and applied to
		// each direct child that has a Renderer.
		if (_isSelect || _isHoldSelect)
		{
			Texture2D texTarget = Resources.Load<Texture2D>(GameConst.TEXTURE_PATH + TEXNAME_MAP_SELECT);

			foreach (Transform child in this.transform)
			{
				Renderer renderer = child.GetComponent<Renderer>();
				if (renderer != null)
				{
					renderer.materials[1].mainTexture = texTarget;

				}
			}
			// Because of this reset, the highlight lasts only while SetIsSelect(true) is called
			// every frame. _isHoldSelect stays set until SetIsHoldSelect(false).
			_isSelect = false;
		}
		else
		{
			Texture2D texture = Resources.Load<Texture2D>(GameConst.TEXTURE_PATH + TEXNAME_MAP_NO_SELECT);
			foreach (Transform child in this.transform)
			{
				Renderer renderer = child.GetComponent<Renderer>();
				if (renderer != null)
				{
					renderer.materials[1].mainTexture = texture;
				}
			}
		}
	}


	public void SetStatus(StructureModel sm ,Vector3 position)
	{
		_no = sm.no;
		_modelNo = sm.modelNo;
		_structureName = sm.structureName;

		_fieldPosX = sm.fieldPosX;
		_fieldPosZ = sm.fieldPosZ;

		// Needs a scene object named FieldManager that carries a FieldManager component.
		var mapListManager = GameObject.Find("FieldManager").GetComponent<FieldManager>();
		var board = mapListManager.GetMapByPos(sm.fieldPosX, sm.fieldPosZ);

		_direction = sm.direction;
		_scale = sm.scale;
		_isCanMove = sm.isCanMove;
		_defense = sm.defense;
		_endurance = sm.endurance;
		// Current endurance starts full.
		_nowEndurance = sm.endurance;
		_stateNo = sm.stateNo;
		_note = sm.note;

		_position = position;


		// Model number bands decide targeting and placement. 600–699 are hex-side attack targets,
		// and 700–799 are hex-side and cannot be attacked. Every other number, including 500–599
		// and 800–899, is an attack target that is not hex-side.
		if (_modelNo >= 500 && _modelNo < 600)
		{
			_isAttackTarget = true;
			_isHexSide = false;
		}
		else if (_modelNo >= 600 && _modelNo < 700)
		{
			_isAttackTarget = true;
			_isHexSide = true;
		}
		else if (_modelNo >= 700 && _modelNo < 800)
		{
			_isAttackTarget = false;
			_isHexSide = true;
		}
		else if (_modelNo >= 800 && _modelNo < 900)
		{
			_isAttackTarget = true;
			_isHexSide = false;
		}
		else
		{
			_isAttackTarget = true;
			_isHexSide = false;
		}

		_isAlive = true;
		_status = STATUS_NORMAL;

	}

	public bool IsHexSide() { return _isHexSide; }

	/// <summary>
	/// Keeps the caller's array, not a copy; the same holds for SetProtectiveEffects.
	/// </summary>
	public void SetMoveCosts(int[] costs)
	{
		_moveCost = costs;
	}

	public void SetProtectiveEffects(int[] effects)
	{
		_protectiveEffect = effects;
	}

	/// <summary>
	/// 移動コストの確認
	/// </summary>
	/// <param name="direction"></param>
	/// <returns>今いるマスに応じた移動コスト</returns>
	public int GetMoveCostHexSide(int direction, int branchOfArmy)
	{
		// direction is an index 0–5 in the board frame.
		return GetMoveCostAroundHexSides(branchOfArmy)[direction];
	}
	/// <summary>
	/// 移動コストの確認(全目線)
	/// </summary>
	/// <returns>今いるマスに応じた移動コスト</returns>
	public int[] GetMoveCostAroundHexSides(int branchOfArmy)
	{
		int[] costs = new int[6];

		// isOut is false only when _direction is 6 or more; it picks which cost table GameUtility
		// returns.
		bool isOut = true;
		if (_direction >= 6)
			isOut = false;

		int[] moveCosts = GameUtility.GetMoveCostAroundHexSideByStructure(_modelNo, branchOfArmy , isOut);
		for (int i = 0; i < 6; i++)
		{
			// Rotates local side i into the board frame. Example: with offset 2, local cost 0 goes
			// to global index 2, and local 5 goes to (2+5)−6 = 1.
			var no = GetDirectionLocalToGlobal(i);
			costs[no] = moveCosts[i];
		}

		return costs;
	}

	/// <summary>
	/// 構造物側から見た方向
	/// </summary>
	/// <param name="globalDirection"></param>
	/// <returns></returns>
	public int GetDirectionGlobalToLocal(int globalDirection)
	{
		// Inverse of GetDirectionLocalToGlobal. Example with offset 2: global 1 gives 1+6−2 = 5,
		// matching local 5 → global 1.
		int localDirection;
		switch (_direction)
		{
			case GameConst.CARDINAL_DIRECTION_NNE:
				localDirection = 0;
				break;
			case GameConst.CARDINAL_DIRECTION_E:
				localDirection = 1;
				break;
			case GameConst.CARDINAL_DIRECTION_SSE:
				localDirection = 2;
				break;
			case GameConst.CARDINAL_DIRECTION_SSW:
				localDirection = 3;
				break;
			case GameConst.CARDINAL_DIRECTION_W:
				localDirection = 4;
				break;
			case GameConst.CARDINAL_DIRECTION_NNW:
				localDirection = 5;
				break;
			default:
				localDirection = _direction;
				break;
		}

		// Subtracts the offset that GetDirectionLocalToGlobal adds; the +6 keeps the sum at 0 or
		// above, and a single -6 wraps it back below 6.
		int ans = globalDirection + 6;
		ans -= localDirection;

		if (ans >= 6)
		{
			ans -= 6;
		}

		return ans;
	}

	/// <summary>
	/// 方向
	/// </summary>
	/// <param name="localDirection"></param>
	public int GetDirectionLocalToGlobal(int localDirection)
	{

		int globalDirection;
		// Maps the six cardinal constants to offsets 0–5; any other value is used as the offset
		// directly.
		switch (_direction)
		{
			case GameConst.CARDINAL_DIRECTION_NNE:
				globalDirection = 0;
				break;
			case GameConst.CARDINAL_DIRECTION_E:
				globalDirection = 1;
				break;
			case GameConst.CARDINAL_DIRECTION_SSE:
				globalDirection = 2;
				break;
			case GameConst.CARDINAL_DIRECTION_SSW:
				globalDirection = 3;
				break;
			case GameConst.CARDINAL_DIRECTION_W:
				globalDirection = 4;
				break;
			case GameConst.CARDINAL_DIRECTION_NNW:
				globalDirection = 5;
				break;
			default:
				globalDirection = _direction;
				break;
		}

		int ans = globalDirection;
		ans += localDirection;

		// A single wrap is enough when the offset and localDirection are both 0–5, since their sum
		// is at most 10.
		if (ans >= 6)
		{
			ans -= 6;
		}

		return ans;
	}

	/// <summary>
	/// 破壊
	/// </summary>
	private void destruction()
	{
		// Marks the structure as collapsing and not alive, then plays the hit effect at its
		// position, sized by _scale.
		_status = STATUS_WAY_TO_COLLAPSE;
		_isAlive = false;

		var e = ShowEffectToBeAttack(GetPosition(), _scale);

		// After 3 s the effect and this GameObject are destroyed. STATUS_DESTRUCTION, which
		// IsInAction treats as not in action, is set just before.
		StartCoroutine(GameUtility.DelayMethod(3.0f, () =>
		{
			_status = STATUS_DESTRUCTION;

			Destroy(e);
			Destroy(this.gameObject);


		}));
	}
	#region ステータス関連


	/// <summary>
	/// 損害を受ける
	/// </summary>
	/// <param name="damage"></param>
	/// <returns></returns>
	public int ReceiveDamage(int damage)
	{

		// Destruction fires once endurance reaches zero. Calling again after destruction starts a
		// second destroy coroutine.
		_nowEndurance -= damage;

		if (_nowEndurance <= 0)
		{
			_nowEndurance = 0;
			destruction();
		}

		// The refresh also runs on the destroying hit, so the canvas shows 0.
		RefreshStatusCanvas();

		return _nowEndurance;

	}

	/// <summary>
	/// 攻撃されたとき
	/// </summary>
	/// <param name="map"></param>
	public void ToBeAttacked(MapChip map)
	{
		// Marks the structure busy and plays a unit-size effect at map.GetMyPoint(). IsInAction
		// reports true until the delayed reset.
		_status = STATUS_TO_BE_ATTACKED;

		var e = ShowEffectToBeAttack(map.GetMyPoint(), 1);

		StartCoroutine(GameUtility.DelayMethod(2.5f, () =>
		{
			Destroy(e);
			// Resets to normal after 2.5 s unless destruction has started meanwhile.
			if (_status == STATUS_TO_BE_ATTACKED)
			{
				_status = STATUS_NORMAL;
			}

		}));


	}
	/// <summary>
	/// 攻撃された時のエフェクト
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="scale"></param>
	GameObject ShowEffectToBeAttack(Vector3 pos, int scale)
	{
		// The added vector is zero, so the effect spawns exactly at pos. The scale is written onto
		// the loaded prefab before Instantiate, so the clone starts with that scale and is rotated
		// −90° about X.
		Vector3 efPos = pos + new Vector3(0.0f, 0.0f, 0.0f);
		GameObject effect = (GameObject)Resources.Load("Prefabs/Effects/EffectToBeAttack");
		effect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * scale;

		return Instantiate(effect, efPos, Quaternion.Euler(-90f, 0f, 0f));
	}
	/// <summary>
	/// アライブにセットする
	/// </summary>
	/// <param name="isAlive"></param>
	public void SetAlive(bool isAlive)
	{
		// Only sets the flag; _status and endurance are left as they are.
		_isAlive = isAlive;
	}

	/// <summary>
	/// 生きてるか施設
	/// </summary>
	/// <returns></returns>
	public bool IsAlive()
	{
		return _isAlive;
	}

	public bool IsAttackTarget() { return _isAttackTarget; }

	/// <summary>
	/// 動き中か
	/// </summary>
	/// <returns></returns>
	public bool IsInAction()
	{
		// True only for the attacked and collapsing states; STATUS_NORMAL and STATUS_DESTRUCTION
		// both return false.
		switch (_status)
		{
			case STATUS_TO_BE_ATTACKED:
			case STATUS_WAY_TO_COLLAPSE:
				return true;
		}
		return false;
	}

	public void SetIsSelect(bool isSelect)
	{
		_isSelect = isSelect;
	}
	public void SetIsHoldSelect(bool isHoldSelect)
	{
		_isHoldSelect = isHoldSelect;
	}

	public bool GetIsHoldSelect() { return _isHoldSelect; }

	/// <summary>
	/// 状態
	/// </summary>
	private int _status;
	public int GetStatus() { return _status; }
	/// <summary>
	/// 通常状態
	/// </summary>
	public const int STATUS_NORMAL = 0;
	/// <summary>
	/// 攻撃状態
	/// </summary>
	public const int STATUS_TO_BE_ATTACKED = 25;
	/// <summary>
	/// 破壊状態
	/// </summary>
	public const int STATUS_WAY_TO_COLLAPSE = 91;
	/// <summary>
	/// 破壊状態
	/// </summary>
	public const int STATUS_DESTRUCTION = 99;
	#endregion　ステータス関連

	/// <summary>
	/// ステータスキャンバスの取得
	/// </summary>
	/// <returns></returns>
	StructureStatusCanvas GetStructureStatusCanvas()
	{
		StructureStatusCanvas ssc = null;

		// Searches only direct children, by the name Unity gives an instantiated copy. When none
		// is attached it returns null, which makes RefreshStatusCanvas and StatusCanvasShowChange
		// do nothing.
		var tra = base.gameObject.transform.Find("StructureStatusCanvas(Clone)");

		if (tra != null)
		{
			ssc = tra.GetComponent<StructureStatusCanvas>();
		}

		return ssc;
	}

	private void RefreshStatusCanvas()
	{
		var ssc = GetStructureStatusCanvas();
		if (ssc != null)
		{
			ssc.SetNowEndurance(_nowEndurance, _endurance);
		}
	}

	/// <summary>
	/// 情報表示のオブジェ
	/// </summary>
	public void StatusCanvasShowChange()
	{
		var ssc = GetStructureStatusCanvas();
		if (ssc != null)
		{
			if (ssc.gameObject.activeSelf == true)
			{
				ssc.gameObject.SetActive(false);
			}
			else
			{
				ssc.gameObject.SetActive(true);
			}
		}

	}


	/// <summary>
	/// 破壊時にそれらを破壊するための関数
	/// </summary>
	public void DestroyBaseObjects()
	{
		// Destroys each object in the list but leaves the list holding the destroyed references.
		foreach (var obj in _baseObjects)
		{
			Destroy(obj);
		}
	}

	public SaveStructureModel GetSaveStructureModel()
	{
		// Records the SetStatus fields plus current endurance and the alive flag; position, state
		// and selection are not included.
		var ssm = new SaveStructureModel
		{
			no = this._no,
			modelNo = this._modelNo,
			structureName = this._structureName,

			fieldPosX = this._fieldPosX,
			fieldPosZ = this._fieldPosZ,
			direction = this._direction,
			scale = this._scale,
			isCanMove = this._isCanMove,
			defense = this._defense,

			endurance = this._endurance,
			stateNo = this._stateNo,
			note = this._note,

			//SaveModel独自
			nowEndurance = this._nowEndurance,
			isAlive = this._isAlive
		};

		return ssm;
	}

	public void SetSaveStructureModel(SaveStructureModel ssm)
	{
		// Restores the saved fields, including current endurance. It leaves _isAlive, _position,
		// _status, _state and the attack and hex-side flags as they were.
		this._no = ssm.no;
		this._modelNo = ssm.modelNo;
		this._structureName = ssm.structureName;

		this._fieldPosX = ssm.fieldPosX;
		this._fieldPosZ = ssm.fieldPosZ;
		this._direction = ssm.direction;
		this._scale = ssm.scale;
		this._isCanMove = ssm.isCanMove;
		this._defense = ssm.defense;

		this._endurance = ssm.endurance;
		this._stateNo = ssm.stateNo;
		this._note = ssm.note;

		this._nowEndurance = ssm.nowEndurance;

	}
}
