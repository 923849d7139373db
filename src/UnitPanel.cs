using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Holds the unit number a UI panel represents; -1 until set.
/// </summary>
public class UnitPanel : MonoBehaviour
{
    //パネルに紐づく対象のユニット番号
    private int _unitNo = -1;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /*
     * 引数のユニットNoをセットする
     */
    public void SetUnitNo(int unitNo){
        _unitNo = unitNo;
    }

    /*
     * ユニットNoを返却する
     */
    public int GetUnitNo(){
        return _unitNo;
    }
}
