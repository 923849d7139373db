/*
 * Holds one current ScinarioModel, set either by parsing a JSON file or by SetScinarioModel, and
 * serves its lists and lookups. Every getter reads that field, so one of the two setters must run
 * first or a null reference is thrown. The lookups scan in list order and return the first match,
 * so with duplicate numbers the earliest entry wins.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MapEditor;

/// <summary>
/// シナリオファイルを読み込み、その内容を提供する
/// </summary>
public class ScinarioManager
{
    /// <summary>
    /// 現在のシナリオ
    /// </summary>
    private ScinarioModel _scinarioModel;

    /// <summary>
    /// シナリオファイルを読み込み、現在のシナリオとする
    /// </summary>
    /// <param name="path">シナリオファイルのパス</param>
    /// <returns>読み込んだシナリオ</returns>
    public ScinarioModel GetScinarioDataFromFile(string path)
    {
        // If reading or parsing throws, the previous scenario stays current because the field is
        // assigned only after FromJson returns.
        string json = File.ReadAllText(path);
        _scinarioModel = JsonUtility.FromJson<ScinarioModel>(json);
        return _scinarioModel;
    }

    public void SetScinarioModel(ScinarioModel scinarioModel)
    {
        _scinarioModel = scinarioModel;
    }

    public ScinarioModel GetScinarioModel()
    {
        return _scinarioModel;
    }

    /// <summary>
    /// The model's own list is returned, so a caller's changes to it are seen by the lookups below.
    /// </summary>
    public List<StateModel> GetStates()
    {
        return _scinarioModel.states;
    }

    public List<UnitModel> GetUnits()
    {
        return _scinarioModel.units;
    }

    public List<StructureModel> GetStructures()
    {
        return _scinarioModel.structures;
    }

    public List<VictoryConditionModel> GetVictoryConditionModels()
    {
        return _scinarioModel.victoryConditions;
    }

    public int GetMaxAltitude()
    {
        return _scinarioModel.maxAltitude;
    }

    /// <summary>
    /// 陣営Noの陣営を取得する（無ければnull）
    /// </summary>
    public StateModel GetStateByNo(int stateNo)
    {
        StateModel result = null;
        foreach (StateModel sm in _scinarioModel.states)
        {
            if (sm.stateNo == stateNo)
            {
                result = sm;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// ユニットNoのユニットを取得する（無ければnull）
    /// </summary>
    public UnitModel GetUnitByNo(int no)
    {
        UnitModel result = null;
        foreach (UnitModel um in _scinarioModel.units)
        {
            if (um.no == no)
            {
                result = um;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// 構造物Noの構造物を取得する（無ければnull）
    /// </summary>
    public StructureModel GetStructureByNo(int no)
    {
        StructureModel result = null;
        foreach (StructureModel sm in _scinarioModel.structures)
        {
            if (sm.no == no)
            {
                result = sm;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// 勝利条件Noのメッセージを取得する（無ければ空文字）
    /// </summary>
    public string GetVictoryConditionMessage(int no)
    {
        // A missing number and a matching condition with an empty message both give "".
        string result = "";
        foreach (VictoryConditionModel vcm in _scinarioModel.victoryConditions)
        {
            if (vcm.no == no)
            {
                result = vcm.message;
                break;
            }
        }
        return result;
    }
}
