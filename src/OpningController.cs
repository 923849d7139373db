/*
 * Builds the scenario selection screen. On Start it reads every .scsin file in Resources/Scinario,
 * keeps a ScinarioManager and file name for each file in matching order, and fills the scenario
 * dropdown with each scenario's name. Choosing a scenario refreshes the two faction labels, the
 * turn-order options and the victory-condition text. The start button loads MainScene and passes
 * the file name, the player factions and the first faction to GameController through static calls.
 * Dropdown positions are used directly as indexes into the two lists.
 */
using System.Collections.Generic;
using UnityEngine;
using MapEditor;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static DialogPanel;
using System.IO;

public class OpningController : MonoBehaviour
{
    //選択中のシナリオのインデックス
    private int _selectedScinarioIndex;
    //シナリオファイルの情報
    List<ScinarioManager> _snms = new List<ScinarioManager>();
    //シナリオファイルのパス情報
    List<string> _scinarioFileNames = new List<string>();

    // Start is called before the first frame update
    void Start()
    {
        //Panelを取得
        Transform scinarioPanel = GameObject.Find("OpningCanvas").transform.Find("OpningPanel").transform.Find("ScinarioPanel");

        _selectedScinarioIndex = 0;

        DropDownEx scinarioDropdown = scinarioPanel.transform.Find("ScinarioDropdown").GetComponent<DropDownEx>();

        //シナリオファイル一覧を取得し、ドロップダウンに格納する
        _snms = new List<ScinarioManager>();
        string path = Application.dataPath + "/Resources/Scinario";
        System.IO.DirectoryInfo iDirInfo = new System.IO.DirectoryInfo(path);
        // Only files ending in .scsin directly inside that folder are read, and GetFiles gives
        // them in no guaranteed order.
        System.IO.FileInfo[] fileInfo = iDirInfo.GetFiles("*.scsin");
        scinarioDropdown.ClearOptions();
        foreach (System.IO.FileInfo file in fileInfo)
        {
            // File name, manager and option are added in the same pass, so index i in
            // _scinarioFileNames and _snms refers to the same file.
            _scinarioFileNames.Add(file.Name);
            ScinarioManager snm = new ScinarioManager();
            ScinarioModel scinarioModel = snm.GetScinarioDataFromFile(file.FullName);
            _snms.Add(snm);
            scinarioDropdown.AddOption(file.Name, scinarioModel.scinarioName);
        }
        scinarioDropdown.ResetOptions();
        // Shows the first scenario's details; with no .scsin files, _snms is empty and this lookup
        // throws.
        SelectScinario(_selectedScinarioIndex);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //「ゲーム開始」ボタン押下処理
    public void OnClickGameStart(){
        Transform scinarioPanel = GameObject.Find("OpningCanvas").transform.Find("OpningPanel").transform.Find("ScinarioPanel");

        //メインシーンに遷移しゲーム開始
        SceneManager.LoadScene("MainScene");

        //GameControllerにゲーム開始情報を引き渡す
        List<StateModel> scinarioStates = _snms[_selectedScinarioIndex].GetStates();

        // The dropdown position is used as an index into the file-name list built in Start.
        var selectedScinarioNo = scinarioPanel.transform.Find("ScinarioDropdown").GetComponent<Dropdown>().value;
        GameController.SetScinarioFile(_scinarioFileNames[selectedScinarioNo]);

        var selectedState1 = scinarioPanel.transform.Find("State1Dropdown").GetComponent<Dropdown>().value;
        var selectedState2 = scinarioPanel.transform.Find("State2Dropdown").GetComponent<Dropdown>().value;

        //対戦プレイヤーの陣営をＧＣにセット
        GameController.ClearPlayerState ();
        //０が選択されている場合はプレイヤー陣営として追加
        if(selectedState1 == 0){
            // Value 0 marks a side as player-controlled and any other value leaves it out, so
            // both, one or neither side can be added.
            GameController.AddPlayerState(scinarioStates[0].stateNo);
        }
        if(selectedState2 == 0){
            GameController.AddPlayerState(scinarioStates[1].stateNo);
        }

        int beginStateNo = 0;
        var selectedBeginState = scinarioPanel.transform.Find("BattleOrderDropdown").GetComponent<Dropdown>().value;

        //先行プレイヤーの陣営をＧＣにセット
        GameController.SetStartPlayerState(1);

        // The turn-order options are the factions followed by the random entry. With two factions,
        // value 2 is random, and 0 or 1 picks that faction's stateNo.
        if(selectedBeginState >= 2){
            beginStateNo = GameUtility.GetRandomInt(1, 2);
        }else{
            beginStateNo = scinarioStates[selectedBeginState].stateNo;            
        }
        GameController.SetStartPlayerState(beginStateNo);
    }

    /*
     * シナリオファイルによって画面の情報の更新
     */
    private void SelectScinario(int scinarioIndex){
        //Panelを取得
        Transform scinarioPanel = GameObject.Find("OpningCanvas").transform.Find("OpningPanel").transform.Find("ScinarioPanel");

        //先攻・後攻のドロップダウンを初期化
        scinarioPanel.transform.Find("BattleOrderDropdown").GetComponent<Dropdown>().ClearOptions();

        //選択したシナリオを取得
        ScinarioManager snm = _snms[scinarioIndex];
        //シナリオファイルからステートデータを取得
        List<StateModel> states = snm.GetStates();
        //シナリオファイルから勝利条件情報を取得
        showVictoryCondition(snm);

        //画面左側の陣営情報を更新
        scinarioPanel.Find("State1Text").GetComponent<Text>().text = GameUtility.GetStringWithColorTag(states[0].stateName ,GameUtility.GetColorByRGB(states[0].stateColor));
        // Only the first two factions are shown, so states needs at least two entries.
        scinarioPanel.Find("State2Text").GetComponent<Text>().text = GameUtility.GetStringWithColorTag(states[1].stateName ,GameUtility.GetColorByRGB(states[1].stateColor));

        //シナリオファイルの情報をドロップダウンにセット
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData> ();
        foreach(StateModel state in states){
            options.Add(new Dropdown.OptionData(GameUtility.GetStringWithColorTag(state.stateName ,GameUtility.GetColorByRGB(state.stateColor))));
        }

        //ランダム追加
        options.Add(new Dropdown.OptionData("ランダム"));
        scinarioPanel.Find("BattleOrderDropdown").GetComponent<Dropdown>().AddOptions(options);
    }

    /*
     * 勝利条件を画面にセットする
     */
    private void showVictoryCondition(ScinarioManager scinarioManager){

        // The whole combined condition text goes into this single text element.
        GameObject.Find("OpningCanvas").gameObject.transform.Find("OpningPanel/ScinarioPanel/VictoryConditionScrollView")
        .gameObject.transform.Find("Viewport/Content/VictoryConditionItemPanel/VictoryConditionItemText ")
        .gameObject.GetComponent<Text>().text = GetVictoryConditionStr(scinarioManager);
    }

    /*
     * 勝利条件文取得
     */
    private string GetVictoryConditionStr(ScinarioManager scinarioManager){
        //陣営ごとに勝利条件文をつくる
        string defaultVCStr = "敵部隊の全滅";
        //region   プレイヤー陣営
        string player_victoryConditionText = "";
        //region   敵陣営
        string enemy_victoryConditionText = "";

        // Conditions for stateNo 1 and 2 are gathered separately, each on a new bulleted line;
        // other stateNo values are ignored.
        List<VictoryConditionModel> vcms = scinarioManager.GetVictoryConditionModels();
        foreach(VictoryConditionModel vcm in vcms){
            //state_noの振り分け
            if(vcm.stateNo == 1)player_victoryConditionText = player_victoryConditionText +  "\n" + "・" + GetVictoryConditionText(vcm, scinarioManager);
            if(vcm.stateNo == 2)enemy_victoryConditionText = enemy_victoryConditionText +  "\n" + "・" + GetVictoryConditionText(vcm, scinarioManager);
        }

        //デフォルト勝利条件のケース
        string vcStr = "";
        // With no conditions for either side, the default text is shown. Example: one condition
        // for side 1 gives side 1's colored name, a line break and the bulleted condition.
        if(player_victoryConditionText == "" && enemy_victoryConditionText == ""){
            vcStr = defaultVCStr;
        }else{

            //プレイヤー陣営が存在する場合
            if(player_victoryConditionText != ""){
                StateModel myState = scinarioManager.GetStateByNo(1);
                vcStr = GameUtility.GetStringWithColorTag(myState.stateName, GameUtility.GetColorByRGB(myState.stateColor)) + player_victoryConditionText;
            }

            //敵陣営が存在する場合
            if(enemy_victoryConditionText != ""){
                StateModel enemyState = scinarioManager.GetStateByNo(2);
                // When side 1 has none, vcStr starts empty, so the result begins with a line break
                // before side 2's name.
                vcStr = vcStr + "\n" + GameUtility.GetStringWithColorTag(enemyState.stateName, GameUtility.GetColorByRGB(enemyState.stateColor)) + enemy_victoryConditionText;
            }
        }
        return vcStr;
    }

    /*
     * 勝利条件文を取得する
     */
    private string GetVictoryConditionText(VictoryConditionModel vcm, ScinarioManager scinarioManager){

        //タイプによって場合分け
        string vcStr = "";
        //部隊の全滅
        if(vcm.type == GameConst.VICTORY_CONDITION_TYPE_UNIT_ANNIHILATE){
            //全て
            if(vcm.targetNo == 0){
                // targetNo 0 covers every enemy unit; a negative targetNo leaves the text empty.
                vcStr = "敵部隊全滅";
            }else if(vcm.targetNo > 0){
                vcStr = scinarioManager.GetUnitByNo(vcm.targetNo).name + "部隊の壊滅";
            }
        }else if(vcm.type == GameConst.VICTORY_CONDITION_TYPE_STRUCTURE_DESTROY){
            vcStr = scinarioManager.GetStructureByNo(vcm.targetNo).structureName + "の破壊";
        }else if(vcm.type == GameConst.VICTORY_CONDITION_TYPE_ARRIVAL){
            // Arrival names the target tile by its X and Z values; unknown types give an empty
            // string.
            vcStr = "目標地点（" + vcm.posX.ToString() + "," + vcm.posZ.ToString() + "）への到達";
        }
        return vcStr;
    }

    //シナリオ選択時処理
    public void OnSelectChangeScinarioDropdown(){
        //Panelを取得
        Transform scinarioPanel = GameObject.Find("OpningCanvas").transform.Find("OpningPanel").transform.Find("ScinarioPanel");

        //選択変更時にシナリオファイルによって画面の情報の更新
        int selectedScinarioNo = scinarioPanel.transform.Find("ScinarioDropdown").GetComponent<Dropdown>().value;
        // Stored so OnClickGameStart reads the states of this same scenario.
        _selectedScinarioIndex = selectedScinarioNo;
        SelectScinario(selectedScinarioNo);
    }
}
