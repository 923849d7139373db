/*
 * Builds in code the objects, names and components the scripts look up, then registers them with
 * Engine. Register sets Application.dataPath, adds prefab assets under resource paths such as
 * "Prefabs/Unit/...", and registers the two scene builders under the names LoadScene is given.
 * World creates a GameObject with the listed components, gives any renderer a new Standard
 * material and parents it locally. Make prepends RectTransform for UI pieces, and MakeText and
 * MakeButton build on Make. The scene builders wire button and dropdown listeners to the
 * controllers they create, and their names and nesting are the paths GameHost.FindPath and the
 * tests address.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Builds in code what Unity would load from the project's scenes and prefabs: only the objects,
/// names and components that the scripts look up or bind, as blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Registers the prefabs and both scenes with the engine stand-in.
    /// </summary>
    public static void Register(string dataPath)
    {
        // Set before anything else, so code reading Application.dataPath, such as the tests'
        // scenario file path, sees the folder passed to the host.
        Application.dataPath = dataPath;
        // Prefabs are registered before the scene builders are handed over.
        RegisterPrefabs();
        Engine.RegisterScene("OpningScene", BuildOpningScene);
        Engine.RegisterScene("MainScene", BuildMainScene);
    }

    private static void RegisterPrefabs()
    {
        // One material and two 1×1 textures are registered under the names the selection visuals
        // are loaded by.
        Engine.RegisterAsset("Texture/Select", new Material(Shader.Find("Standard")) { name = "Select" });
        Engine.RegisterAsset("Texture/Select/SelectOrange", new Texture2D(1, 1) { name = "SelectOrange" });
        Engine.RegisterAsset("Texture/Select/Transparent", new Texture2D(1, 1) { name = "Transparent" });

        // ユニット：旗の布とアニメーター
        foreach (string name in new[] { "UnitSpearSoldier001", "UnitCavalrySoldier001", "UnitBowSoldier001", "UnitArquebusSoldier001" })
        {
            // Each unit prefab gets an Animator and five cloth children with renderers, one named
            // for the commander and four for soldiers, and is registered under "Prefabs/Unit/"
            // plus its name.
            GameObject unit = World(name, null, typeof(Animator));
            foreach (string cloth in new[] { "Commander.Flag.Cloth", "Soldier.001.Flag.Cloth", "Soldier.002.Flag.Cloth", "Soldier.003.Flag.Cloth", "Soldier.004.Flag.Cloth" })
            {
                World(cloth, unit.transform, typeof(MeshRenderer));
            }
            Engine.RegisterAsset("Prefabs/Unit/" + name, unit);
        }

        foreach (string name in new[] { "EffectCloseAttack", "EffectBowAttack", "EffectArquebusAttack", "EffectToBeAttack" })
        {
            // Effect prefabs are bare objects with no components beyond a transform.
            Engine.RegisterAsset("Prefabs/Effects/" + name, World(name, null));
        }

        // マップチップ：Mapレイヤー、Groundタグ
        GameObject mapChip = World("MapChip", null, typeof(MeshRenderer), typeof(BoxCollider), typeof(MapChip));
        mapChip.layer = LayerMask.NameToLayer("Map");
        mapChip.tag = "Ground";
        Engine.RegisterAsset("Prefabs/Map/MapChip", mapChip);

        // 構造物：モデル番号ごと（5xx 拠点、6xx 壁、7xx 柵、8xx 旗）
        for (int modelNo = 500; modelNo < 900; modelNo++)
        {
            // Model numbers 500 to 899 each become a prefab named by the number, so an instance
            // appears as, for example, "501(Clone)". Each has a collider and a Body child with a
            // renderer.
            GameObject structure = World(modelNo.ToString(), null, typeof(BoxCollider));
            World("Body", structure.transform, typeof(MeshRenderer));
            if (modelNo >= 800)
            {
                // Only 800 and above get the Flag child whose renderer colour the tests read.
                World("Flag", structure.transform, typeof(MeshRenderer));
            }
            Engine.RegisterAsset("Prefabs/Structure/" + modelNo, structure);
        }

        // The unit status canvas nests frames with Image components around the name and branch
        // texts, so the frame's colour and its child text can be set separately.
        GameObject unitStatus = Make("UnitStatusCanvas", null, typeof(Canvas), typeof(UnitStatusCanvas));
        Transform unitPanel = Make("UnitStatusPanel", unitStatus.transform).transform;
        MakeText("UnitNameText", Make("UnitNameFrame", unitPanel, typeof(Image)).transform);
        MakeText("BranchOfArmyText", Make("BranchOfArmyFrame", unitPanel, typeof(Image)).transform);
        MakeText("ActionPointText", unitPanel);
        MakeText("EnduranceText", unitPanel);
        Make("EnduranceSlider", unitPanel, typeof(Slider));
        Engine.RegisterAsset("Prefabs/UI/UnitStatusCanvas", unitStatus);

        // Same layout as the unit canvas without branch and action point texts.
        GameObject structureStatus = Make("StructureStatusCanvas", null, typeof(Canvas), typeof(StructureStatusCanvas));
        Transform structurePanel = Make("StructureStatusPanel", structureStatus.transform).transform;
        MakeText("StructureNameText", Make("StructureNameFrame", structurePanel, typeof(Image)).transform);
        MakeText("EnduranceText", structurePanel);
        Make("EnduranceSlider", structurePanel, typeof(Slider));
        Engine.RegisterAsset("Prefabs/UI/StructureStatusCanvas", structureStatus);

        // The list item is itself a clickable Button holding three texts; the battle screen's unit
        // list is filled with copies of it.
        GameObject unitListItem = Make("UnitPanel", null, typeof(Image), typeof(Button), typeof(UnitPanel));
        MakeText("UnitNameText", unitListItem.transform);
        MakeText("ActionPointText", unitListItem.transform);
        MakeText("EnduranceText", unitListItem.transform);
        Engine.RegisterAsset("Prefabs/UI/UnitPanel", unitListItem);
    }

    /// <summary>
    /// オープニング画面
    /// </summary>
    private static void BuildOpningScene()
    {
        // The controller is created first so the dropdown and button built below can bind to it.
        OpningController controller = World("OpningController", null).AddComponent<OpningController>();

        GameObject canvas = Make("OpningCanvas", null, typeof(Canvas));
        Transform panel = Make("ScinarioPanel", Make("OpningPanel", canvas.transform).transform).transform;

        Dropdown scinario = Make("ScinarioDropdown", panel, typeof(Dropdown), typeof(DropDownEx)).GetComponent<Dropdown>();
        // The listener drops the index and calls the controller's handler whenever the scenario
        // dropdown's value changes.
        scinario.onValueChanged.AddListener(index => controller.OnSelectChangeScinarioDropdown());
        MakeText("State1Text", panel);
        MakeText("State2Text", panel);
        foreach (string name in new[] { "State1Dropdown", "State2Dropdown" })
        {
            Dropdown side = Make(name, panel, typeof(Dropdown)).GetComponent<Dropdown>();
            // Both side dropdowns get the same two options: index 0 is player and index 1 is
            // computer.
            side.AddOptions(new System.Collections.Generic.List<string> { "プレイヤー", "コンピューター" });
        }
        // The battle order dropdown is created with no options here.
        Make("BattleOrderDropdown", panel, typeof(Dropdown));
        Transform scroll = Make("VictoryConditionScrollView", panel, typeof(ScrollRect)).transform;
        Transform content = Make("Content", Make("Viewport", scroll).transform).transform;
        // The item text's name ends with a space, and paths to it must include that space.
        MakeText("VictoryConditionItemText ", Make("VictoryConditionItemPanel", content).transform);
        // Starting the game runs only through this button's listener.
        MakeButton("GameStartButton", panel, controller.OnClickGameStart);
    }

    /// <summary>
    /// 戦闘画面
    /// </summary>
    private static void BuildMainScene()
    {
        // The MainCamera tag is what Camera.main looks for, and GameHost projects tile positions
        // through it.
        GameObject camera = World("Main Camera", null, typeof(Camera), typeof(MainCameraController));
        camera.tag = "MainCamera";
        World("EventSystem", null, typeof(EventSystem));
        // Named "FieldManager" because GameHost.PointAtTile finds it by that name.
        FieldManager fieldManager = World("FieldManager", null).AddComponent<FieldManager>();

        GameObject cameraCanvas = Make("CameraCanvas", null, typeof(Canvas));
        GameObject maskCanvas = Make("MaskCanvas", null, typeof(Canvas));
        // Both canvases already exist, so the controller's fields can be set right after
        // AddComponent instead of being looked up.
        GameController gc = World("GameController", null).AddComponent<GameController>();
        gc._fieldManager = fieldManager;
        gc._cameraCanvas = cameraCanvas.GetComponent<Canvas>();
        gc._maskCanvas = maskCanvas;
        Transform root = cameraCanvas.transform;

        MakeButton("SystemMenuButton", root, gc.OnSystemMenuButtonClick);
        Transform menu = Make("SystemMenuPanel", root).transform;
        MakeButton("SystemSaveButton", menu, gc.OnSystemSaveButtonClick);
        MakeButton("SystemLoadButton", menu, gc.OnSystemLoadButtonClick);
        MakeButton("SystemGameEndButton", menu, gc.OnSystemGameEndButtonClick);
        MakeButton("ReturnToOpningButton", menu, gc.OnReturnToOpningButtonClick);

        // The state panel carries an Image whose colour the battle tests compare with the acting
        // side's colour.
        Transform stateInfo = Make("StateInfoPanel", root, typeof(Image)).transform;
        MakeText("NowActionStateText", stateInfo);
        // This chain gives the unit list path
        // CameraCanvas/StateInfoPanel/ActionUnitInfoPanel/Scroll View/Viewport/Content.
        Make("Content", Make("Viewport", Make("Scroll View", Make("ActionUnitInfoPanel", stateInfo).transform).transform).transform);

        Transform unitInfo = Make("UnitInfoPanel", root).transform;
        // The unit info panel and the field info panel reuse several text names; their parent
        // panels keep the paths distinct.
        MakeTexts(unitInfo, "UnitNameText", "BelongStateText", "BranchOfArmyNameText", "AttackDifenceText", "ActionPointText", "EnduranceText");
        Transform fieldInfo = Make("FieldInfoPanel", root).transform;
        MakeTexts(fieldInfo, "FieldText", "MapPositionText", "MapAltitudeText",
            "StructureText1", "StructureText2", "StructureText3", "StructureText4", "StructureText5", "StructureText6",
            "UnitNameText", "BelongStateText", "BranchOfArmyNameText", "AttackDifenceText", "EnduranceText");

        // The command panel's four buttons all call GameController handlers for the selected unit.
        Transform command = Make("CommandPanel", root).transform;
        MakeButton("MoveButton", command, gc.OnMoveButtonClick);
        MakeButton("AttackButton", command, gc.OnAttackButtonClick);
        MakeButton("AllOutAttackButton", command, gc.OnAllOutAttackButtonClick);
        MakeButton("ChargeButton", command, gc.OnChargeButtonClick);

        // The end-of-action button starts non-interactable; the battle test expects it to become
        // interactable only once the first side may act.
        MakeButton("StateActionEndButton", root, gc.OnStateActionEndButtonClick).interactable = false;
        // These labels are children named "Text", so their paths end in
        // ".../ConfirmTurnChangeButton/Text".
        MakeText("Text", MakeButton("ConfirmTurnChangeButton", root, gc.OnConfirmTurnChangeButtonButtonClick).transform).text = "終了確認切替\r\n現在：ON";
        MakeButton("ShowStatusButton", root, gc.OnShowStatusButtonClick);
        MakeText("Text", MakeButton("ShowFixedButton", root, gc.OnShowFixedButtonClick).transform).text = " 表示固定";
        MakeButton("CameraPositionResetButton", root, gc.OnCameraPositionResetButtonClick);
        MakeButton("TestButton", root, gc.OnTestButtonClick);
        MakeButton("Test2Button", root, gc.OnTest2ButtonClick);
        MakeText("MessageText", Make("MessagePanel", root).transform);

        // Created inactive, so its subtree stays out of ShownTexts until something activates it.
        Make("MaskPanel", root).SetActive(false);
        // Both dialogs get an OK button bound to their own DialogPanel; only the OK/Cancel one
        // gets a Cancel button. Both start inactive.
        foreach (string name in new[] { "DialogOkCancelPanel", "DialogOkPanel" })
        {
            GameObject dialog = Make(name, root, typeof(DialogPanel));
            DialogPanel dialogPanel = dialog.GetComponent<DialogPanel>();
            MakeText("MessageText", dialog.transform);
            MakeButton("OkButton", dialog.transform, dialogPanel.OnButtonOKClick);
            if (name == "DialogOkCancelPanel")
            {
                MakeButton("CancelButton", dialog.transform, dialogPanel.OnButtonCancelClick);
            }
            dialog.SetActive(false);
        }

        // The end and result dialogs sit under the mask canvas, which is deactivated last. Their
        // buttons and texts stay hidden until the canvas is shown, and "ReturnToOpningButton" and
        // "EndButton" exist in both places, told apart by parent.
        Transform endDialog = Make("SystemEndDialogPanel", maskCanvas.transform).transform;
        MakeText("MessageText", endDialog);
        MakeButton("EndButton", endDialog, gc.OnGameEndButtonClick);
        MakeButton("CancelButton", endDialog, gc.OnSystemCancelButtonClick);
        Transform resultDialog = Make("ResultDialogPanel", maskCanvas.transform).transform;
        MakeText("MessageText", resultDialog);
        MakeButton("ReturnToOpningButton", resultDialog, gc.OnReturnToOpningButtonClick);
        MakeButton("EndButton", resultDialog, gc.OnGameEndButtonClick);
        maskCanvas.SetActive(false);
    }

    private static GameObject World(string name, Transform parent, params Type[] components)
    {
        GameObject obj = new GameObject(name, components);
        // Every renderer gets its own new Standard material.
        Renderer renderer = obj.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
        }
        if (parent != null)
        {
            // SetParent with worldPositionStays false keeps the new object's local position at the
            // origin of its parent.
            obj.transform.SetParent(parent, false);
        }
        return obj;
    }

    /// <summary>
    /// UIの部品はRectTransformを持つ
    /// </summary>
    private static GameObject Make(string name, Transform parent, params Type[] components)
    {
        // RectTransform goes first in the list, so the object is created as a UI element before
        // its UI components are added.
        Type[] all = new Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        return World(name, parent, all);
    }

    private static Text MakeText(string name, Transform parent)
    {
        return Make(name, parent, typeof(Text)).GetComponent<Text>();
    }

    private static void MakeTexts(Transform parent, params string[] names)
    {
        foreach (string name in names)
        {
            MakeText(name, parent);
        }
    }

    private static Button MakeButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        // The button gets an Image alongside it, and the listener is attached before it is
        // returned. Callers can then set interactable or add a label child in the same expression.
        Button button = Make(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }
}
