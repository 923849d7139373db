/*
 * Shows a unit's name in its faction color, its branch of army as a colored label, its action
 * points and its endurance, and turns the panel toward the main camera every frame. Each setter
 * looks up its child elements by name on every call, so the child names under UnitStatusPanel must
 * match the ones used here.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitStatusCanvas : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Camera.main is looked up each frame, and FaceToCamera aims at the camera's position
        // only.
        FaceToCamera(Camera.main);
    }

    /*
     * ステートカラー適用部分の取得
     */
    private Transform GetMyPanelTF(){
        return this.gameObject.transform.Find("UnitStatusPanel").transform;
    }

    public void SetUnitName(string unitName, Color stateColor)
    {
        Image nameFrameImage = GetMyPanelTF().Find("UnitNameFrame").GetComponent<Image>();
        nameFrameImage.color = stateColor;
        nameFrameImage.transform.Find("UnitNameText").GetComponent<Text>().text = unitName;
    }

    /**
     *  兵科の描画
     **/
    public void SetBranchOfArmy(int branchOfArmy){
        Image image = GetMyPanelTF().Find("BranchOfArmyFrame").GetComponent<Image>();

        //枠色設定
        string hexColorStr;
        // Unlisted branch values fall back to the same gray and text as the nothing branch.
        switch(branchOfArmy){
            case GameConst.BRANCH_OF_ARMY_NOTHING: hexColorStr = "#646464";break;   //なし
            case GameConst.BRANCH_OF_ARMY_CAVALRY: hexColorStr = "#ff8064";break;   //騎兵
            case GameConst.BRANCH_OF_ARMY_SPEAR: hexColorStr = "#32ff64";break;   //槍兵
            case GameConst.BRANCH_OF_ARMY_BOW: hexColorStr = "#6480FF";break;   //弓兵
            case GameConst.BRANCH_OF_ARMY_ARQUEBUS: hexColorStr = "#ffff00";break;   //鉄砲
            default: hexColorStr = "#646464";break;  //その他はなし
        }
        // The hex text goes through GameUtility.GetColorByRGB, the same conversion used for
        // faction colors.
        image.color = GameUtility.GetColorByRGB(hexColorStr);

        //兵科テキスト適用
        var branchOfArmyText = image.transform.Find("BranchOfArmyText").GetComponent<Text>();
        string branchOfArmyStr;
        switch(branchOfArmy){
            case GameConst.BRANCH_OF_ARMY_NOTHING: branchOfArmyStr = "なし";break;     //なし
            case GameConst.BRANCH_OF_ARMY_CAVALRY: branchOfArmyStr = "騎馬";break;     //騎兵
            case GameConst.BRANCH_OF_ARMY_SPEAR: branchOfArmyStr = "槍兵";break;     //槍兵
            case GameConst.BRANCH_OF_ARMY_BOW: branchOfArmyStr = "弓兵";break;     //弓兵
            case GameConst.BRANCH_OF_ARMY_ARQUEBUS: branchOfArmyStr = "鉄砲";break;     //鉄砲
            default: branchOfArmyStr = "なし";break;    //その他はなし
        }
        branchOfArmyText.text = branchOfArmyStr;
    }

    /*
     * 現在行動力と最大行動力の変更
     */
    public void SetNowActionPoint(int nowActionPoint, int actionPoint){
        //対象項目のコンポーネントを取得
        Transform myTF = GetMyPanelTF();

        //行動力のテキスト更新
        myTF.Find("ActionPointText").GetComponent<Text>().text = "行動：" + nowActionPoint.ToString() + " / " + actionPoint.ToString();
    }

    /*
     * 現在HPと最大HPの変更
     */
    public void SetNowEndurance(int nowEndurance, int endurance){
        //対象項目のコンポーネントを取得
        Transform myTF = GetMyPanelTF();

        //HPのテキスト更新
        myTF.Find("EnduranceText").GetComponent<Text>().text = "耐久：" + nowEndurance.ToString() + " / " + endurance.ToString();

        //HPのスライダーを更新
        var hpSlider = myTF.Find("EnduranceSlider").GetComponent<Slider>();
        // Example: 45 of 60 gives a slider value of 0.75; casting before dividing keeps the
        // fraction.
        float changedValue = (float)nowEndurance / (float)endurance;
        hpSlider.value = changedValue;
    }

    /*
     * カメラを正面に向く
     */
    public void FaceToCamera(UnityEngine.Camera camera)
    {
		Transform camTr = camera.transform;
		// Aiming forward at the camera and then turning 180° about Y leaves the canvas's readable
		// side toward the viewer.
		transform.LookAt(camTr.position);
		transform.Rotate(new Vector3(0, -180, 0));
    }
}
