/*
 * Keeps one faction's number, name, color text and note, built from either scenario data or save
 * data, plus a destroyed flag. GetSaveStateModel copies the four fields out for saving and
 * SetSaveStateModel copies them back in. The destroyed flag is neither written to nor read from
 * the save model.
 */
using UnityEngine;
using MapEditor;

public class State
{
    //提携者番号
    private int _stateNo;
    //状態名（シナリオファイルから取得）
    private string _stateName = "";
    //状態カラー（シナリオファイルから取得）
    private string _stateColor = "";
    //メモ（シナリオファイルから取得）
    private string _note = "";
    //陣営が存在しているかどうか（敵の全滅時に移管するため移管フラグ用）
    private bool _isAltogetherDestroyed;

    /*
     * シナリオ設定モデルからの初期化
     */
    public State(StateModel sm){
        _stateNo = sm.stateNo;
        _stateName = sm.stateName;
        _stateColor = sm.stateColor;
        _note = sm.note;
        _isAltogetherDestroyed = false;
    }

    /*
     * ロード設定モデルからの初期化
     */    
    public State(SaveStateModel ssm){
        _stateNo = ssm.stateNo;
        _stateName = ssm.stateName;
        _stateColor = ssm.stateColor;
        _note = ssm.note;
        // A state built from save data is always created as not destroyed.
        _isAltogetherDestroyed = false;
    }

    public int GetStateNo(){
        return _stateNo;
    }

    public string GetStateName(){
        return _stateName;
    }

    /*
     * 陣営固有色を返却する
     */
    public Color GetColor(){
        // The color text is converted on every call instead of being kept.
        return GameUtility.GetColorByRGB(_stateColor);
    }

    /*
     * 陣営の全滅状態にする
     */
    public void AltogetherDestroyed(){
        // The flag is only set here; no member of this class clears it.
        _isAltogetherDestroyed = true;
    }

    /*
     * 陣営の全滅状態かどうか
     */
    public bool IsAltogetherDestroyed(){
        return _isAltogetherDestroyed;
    }

    /*
     * 陣営情報保存用のModelを返却する
     */
    public SaveStateModel GetSaveStateModel(){
        var stateModel = new SaveStateModel();
        stateModel.stateNo = _stateNo;
        stateModel.stateName = _stateName;
        stateModel.stateColor = _stateColor;
        stateModel.note = _note;
        return stateModel;
    }
    /*
     * 陣営情報保存用のModelを再セットする
     * ※ロード時用
     */
    public void SetSaveStateModel(SaveStateModel ssm){
        _stateNo = ssm.stateNo;
        _stateName = ssm.stateName;
        _stateColor = ssm.stateColor;
        _note = ssm.note;
    }
}
