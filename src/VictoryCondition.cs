/*
 * Holds one victory condition for a state: identifiers, a type, a target and a board position set
 * by the constructor, plus a clear flag that callers set.
 */
using UnityEngine;

public class VictoryCondition
{
	public int _no = -1;
	public int _stateNo = -1;
	public int _type = -1;
	public int _target = -1;
	public int _targetNo = -1;
	public int _posX = -1;
	public int _posZ = -1;

	public bool _isClear = false;

	/// <summary>
	/// All fields stay public and writable; _isClear always starts false.
	/// </summary>
	public VictoryCondition(int no, int stateNo, int type, int target, int targetNo, int posX, int posZ)
	{
		_no = no;
		_stateNo = stateNo;
		_type = type;
		_target = target;
		_targetNo = targetNo;
		_posX = posX;
		_posZ = posZ;
		_isClear = false;

	}

	public void SetIsClear(bool isClear) { _isClear = isClear; }

	public bool IsClear() { return _isClear; }
}
