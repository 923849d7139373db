/*
 * Shows a structure's name in its faction color and its endurance as text and slider, on a panel
 * that turns to face the main camera every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class StructureStatusCanvas : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        //カメラの方向を向く
        Transform targetTf = UnityEngine.Camera.main.transform;
        // LookAt points the forward axis at the camera, and the 180° turn about Y then flips it so
        // the panel's front faces the viewer.
        this.transform.LookAt(targetTf);
        this.transform.Rotate(new Vector3(0,-180,0));
    }

    /*
     * ステートカラー適用部分の取得
     */
    private Transform GetMyPanelTF(){
        return this.gameObject.transform.Find("StructureStatusPanel").transform;
    }

    public void SetStructureName(string structureName, Color stateColor)
    {
        Image nameFrameImage = GetMyPanelTF().Find("StructureNameFrame").GetComponent<Image>();
        nameFrameImage.color = stateColor;
        nameFrameImage.transform.Find("StructureNameText").GetComponent<Text>().text = structureName;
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
        // The slider takes a ratio from 0 to 1. Casting both values to float first matters:
        // integer division would make 30 / 120 equal 0, while here it gives 0.25.
        float changedValue = (float)nowEndurance / (float)endurance;
        hpSlider.value = changedValue;
    }
}
