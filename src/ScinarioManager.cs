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
        return _scinarioModel.states.Find(sm => sm.stateNo == stateNo);
    }

    /// <summary>
    /// ユニットNoのユニットを取得する（無ければnull）
    /// </summary>
    public UnitModel GetUnitByNo(int no)
    {
        return _scinarioModel.units.Find(um => um.no == no);
    }

    /// <summary>
    /// 構造物Noの構造物を取得する（無ければnull）
    /// </summary>
    public StructureModel GetStructureByNo(int no)
    {
        return _scinarioModel.structures.Find(sm => sm.no == no);
    }

    /// <summary>
    /// 勝利条件Noのメッセージを取得する（無ければ空文字）
    /// </summary>
    public string GetVictoryConditionMessage(int no)
    {
        foreach (VictoryConditionModel vcm in _scinarioModel.victoryConditions)
        {
            if (vcm.no == no)
            {
                return vcm.message;
            }
        }
        return "";
    }
}
