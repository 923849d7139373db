/*
 * Plays a battle through GameHost commands and checks the screen: the unit list, the toggle
 * buttons, the system menu, camera moves and the floating status panels. Near fails with both
 * vectors in the message when two positions are 0.01 or more apart. Expected camera positions are
 * rebuilt from the camera's own forward and rotation, so they hold at whatever angle the view has.
 * _defaultCamera repeats the default placement for the 12 x 8 field, which the reset and
 * fixed-view tests expect. Txt and Tint read the string of a Text and the colour of an Image under
 * a transform.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>
/// The unit list, toggles, system menu, camera, status panels.
/// </summary>
public class ScreenTests
{
    /// <summary>
    /// Read anew on each use, so it always reflects the camera's current transform.
    /// </summary>
    private static Transform Cam => Camera.main.transform;

    private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", was " + actual);

    private static string Txt(Transform root, string path) => root.Find(path).GetComponent<Text>().text;

    private static Color Tint(Transform root, string path) => root.Find(path).GetComponent<Image>().color;

    // the default camera for the 12 x 8 field: SetDefaultPositionByMapSize(11, 7)
    private static readonly Vector3 _defaultCamera = new Vector3(11 * 4.35f / 2f, 7 * 4.35f * 0.18f + 110f, -(11 * 4.35f) * 0.65f - 100f);

    // ---------- Unit list ----------

    [Fact]
    public void UnitListEntrySelectsTheUnitAndMovesTheCameraToIt()
    {
        // Pressing the first list entry selects unit 1, shows its name, holds its tile selected,
        // and puts the camera 80 units back along its forward from the unit.
        GameHost host = Play.Battle();
        Unit unit = UnitNo(1);
        host.Execute("press " + Content + "/UnitPanel(Clone)");
        Assert.Same(unit, Play.Get<Unit>(Play.Controller(), "_selectedUnit"));
        Assert.Contains("東軍足軽隊", Play.Text("CameraCanvas/UnitInfoPanel/UnitNameText"));
        Assert.True(Play.Get<bool>(unit.GetOnMap(), "_isHoldSelect"));
        Near(unit.GetPosition() - Cam.forward * 80f, Cam.position);

        // "#2" picks the second UnitPanel(Clone) under Content, which is unit 2's entry; pressing
        // it moves the selection to unit 2.
        host.Execute("press " + Content + "/UnitPanel(Clone)#2");
        Assert.Same(UnitNo(2), Play.Get<Unit>(Play.Controller(), "_selectedUnit"));
        Assert.Contains(UnitNo(2).GetUnitName(), Play.Text("CameraCanvas/UnitInfoPanel/UnitNameText"));
    }

    [Fact]
    public void UnitListOnlyMovesTheCameraOnTheComputersTurnAndIgnoresDeadUnits()
    {
        GameHost host = Play.Battle("00_Default.scsin", 1, 1);
        GameController gc = Play.Controller();
        // A destroyed unit's entry is inert: the camera stays where it was and nothing becomes
        // selected.
        UnitNo(2).ReceiveDamage(1000);
        Vector3 before = Cam.position;
        host.Execute("press " + Content + "/UnitPanel(Clone)#2"); // the destroyed 東軍騎馬隊
        Assert.Equal(before, Cam.position);
        Assert.Null(Play.Get<Unit>(gc, "_selectedUnit"));

        Play.EndTurn(host);
        // After EndTurn the controller has selected unit 11 on its own.
        Unit acting = Play.Get<Unit>(gc, "_selectedUnit");
        Assert.Equal(11, acting.GetNo());
        // On this turn a list press only moves the camera to unit 13; the selection and the info
        // panel stay with the acting unit.
        host.Execute("press " + Content + "/UnitPanel(Clone)#3"); // 西軍槍隊 (13)
        Near(UnitNo(13).GetPosition() - Cam.forward * 80f, Cam.position);
        Assert.Same(acting, Play.Get<Unit>(gc, "_selectedUnit"));
        Assert.Contains("西軍足軽隊", Play.Text("CameraCanvas/UnitInfoPanel/UnitNameText"));
    }

    // ---------- Toggles ----------

    [Fact]
    public void TogglesSwitchConfirmationStatusPanelsFixedViewAndResetTheCamera()
    {
        GameHost host = Play.Battle();
        // Each press flips the confirmation setting, and the button text shows the current value.
        host.Execute("press CameraCanvas/ConfirmTurnChangeButton");
        Assert.Contains("現在：OFF", Play.Text("CameraCanvas/ConfirmTurnChangeButton/Text"));
        host.Execute("press CameraCanvas/ConfirmTurnChangeButton");
        Assert.Contains("現在：ON", Play.Text("CameraCanvas/ConfirmTurnChangeButton/Text"));

        // Counts the shown status canvas texts first, so the count after hiding and showing again
        // can be compared; hiding removes every one of them.
        int shown = GameHost.ShownTexts().Keys.Count(k => k.Contains("StatusCanvas(Clone)"));
        Assert.True(shown > 0);
        host.Execute("press CameraCanvas/ShowStatusButton");
        Assert.DoesNotContain(GameHost.ShownTexts().Keys, k => k.Contains("StatusCanvas(Clone)"));
        host.Execute("press CameraCanvas/ShowStatusButton");
        Assert.Equal(shown, GameHost.ShownTexts().Keys.Count(k => k.Contains("StatusCanvas(Clone)")));

        // The label swaps between the two strings, each with a leading space.
        host.Execute("press CameraCanvas/ShowFixedButton");
        Assert.Equal(" 固定解除", Play.Text("CameraCanvas/ShowFixedButton/Text"));
        host.Execute("press CameraCanvas/ShowFixedButton");
        Assert.Equal(" 表示固定", Play.Text("CameraCanvas/ShowFixedButton/Text"));

        // the command panel of a unit selected from the default view, then from a panned view
        Transform panel = GameHost.FindPath("CameraCanvas/CommandPanel");
        // The command panel's position depends on the view: selecting tile (9,2) again after the
        // pan puts the panel elsewhere.
        host.Execute("click 9 2");
        Vector3 fromDefault = panel.localPosition;
        host.Execute("click 5 6");
        host.Execute("drag 300 0");
        host.Execute("click 9 2");
        Assert.True(Active("CameraCanvas/CommandPanel"));
        Assert.NotEqual(fromDefault, panel.localPosition);
        // The reset restores the default position, a 40-degree pitch with no yaw or roll, and the
        // panel's placement from the default view.
        host.Execute("press CameraCanvas/CameraPositionResetButton");
        Near(_defaultCamera, Cam.position);
        Near(new Vector3(40f, 0f, 0f), Cam.eulerAngles);
        Near(fromDefault, panel.localPosition);
    }

    [Fact]
    public void FixedViewKeepsTheCameraWhileTheComputerActs()
    {
        // With the fixed view on, ten seconds of the computer's turn leave the camera at the
        // default, although the turn tests show the view following each acting unit.
        GameHost host = Play.Battle("00_Default.scsin", 1, 1);
        host.Execute("press CameraCanvas/ShowFixedButton");
        Play.EndTurn(host);
        host.Execute("wait 10");
        Near(_defaultCamera, Cam.position);
    }

    // ---------- System menu ----------

    [Fact]
    public void SystemMenuOpensClosesAndItsEndDialogHoldsThenResumesPlay()
    {
        GameHost host = Play.Battle();
        GameController gc = Play.Controller();
        host.Execute("press CameraCanvas/SystemMenuButton");
        Assert.True(Active("CameraCanvas/SystemMenuPanel"));
        host.Execute("press CameraCanvas/SystemMenuButton");
        Assert.False(Active("CameraCanvas/SystemMenuPanel"));

        host.Execute("press CameraCanvas/SystemMenuButton");
        // The end dialog hides the menu panel, leaves the result dialog closed and sets _mode to
        // 100.
        host.Execute("press CameraCanvas/SystemMenuPanel/SystemGameEndButton");
        Assert.True(Active("MaskCanvas/SystemEndDialogPanel"));
        Assert.False(Active("MaskCanvas/ResultDialogPanel"));
        Assert.False(Active("CameraCanvas/SystemMenuPanel"));
        Assert.Equal("終了しますか。", Play.Text("MaskCanvas/SystemEndDialogPanel/MessageText"));
        Assert.Equal(100, Play.Get<int>(gc, "_mode"));

        // Cancel hides the whole MaskCanvas, and play resumes: a click selects a unit and opens
        // its command panel.
        host.Execute("press MaskCanvas/SystemEndDialogPanel/CancelButton");
        Assert.False(Active("MaskCanvas"));
        host.Execute("click 9 2");
        Assert.True(Active("CameraCanvas/CommandPanel"));
        // the menu closed by the end dialog opens again at the next press
        host.Execute("press CameraCanvas/SystemMenuButton");
        Assert.True(Active("CameraCanvas/SystemMenuPanel"));
    }

    [Fact]
    public void SystemMenuEndQuitsAndReturnGoesToTheOpening()
    {
        GameHost host = Play.Battle();
        host.Execute("press CameraCanvas/SystemMenuButton");
        host.Execute("press CameraCanvas/SystemMenuPanel/SystemGameEndButton");
        host.Execute("press MaskCanvas/SystemEndDialogPanel/EndButton");
        // The quit is observed through Engine.quitRequested.
        Assert.True(Engine.quitRequested);

        // A fresh battle, since the previous one ended with the quit.
        host = Play.Battle();
        host.Execute("press CameraCanvas/SystemMenuButton");
        host.Execute("press CameraCanvas/SystemMenuPanel/ReturnToOpningButton");
        Assert.NotNull(GameHost.FindPath("OpningCanvas/OpningPanel/ScinarioPanel/GameStartButton"));
        // Returning to the opening leaves no GameController object in the scene and shows the
        // opening's start button.
        Assert.Null(GameObject.Find("GameController"));
    }

    // ---------- Camera ----------

    [Fact]
    public void CameraZoomsPansOrbitsAndCentresADoubleClickedTile()
    {
        GameHost host = Play.Battle();
        Vector3 start = Cam.position;
        host.Execute("wheel 1");
        // One unit of wheel moves the camera 30 along its forward.
        Near(start + Cam.forward * 30f, Cam.position); // WHEEL_SPEED 30 per unit of wheel

        // pan: each frame moves -(10 px step) * deltaTime * speed along the camera's right/up; the
        // speed, distance to the origin / 150, is worked out again every frame
        Vector3 expected = Cam.position;
        // Mirrors the 100 x 50 px drag as 10 frames of a 10 x 5 px step at deltaTime 0.02. At
        // distance 150 one step is (0.2, 0.1) along right and up; the distance is updated after
        // each step, as the game does.
        for (int i = 0; i < 10; i++)
        {
            expected -= (Cam.rotation * Vector3.right * 10f + Cam.rotation * Vector3.up * 5f) * 0.02f * expected.magnitude / 150f;
        }
        host.Execute("drag 100 50");
        Near(expected, Cam.position);

        // A double-click centres the tile: the camera ends 80 units back along its forward from
        // the tile's point.
        host.Execute("dblclick 6 4");
        Near(Play.Field().GetMapByPos(6, 4).GetMyPoint() - Cam.forward * 80f, Cam.position);

        // orbit round the point under the view centre (now tile (6,4)): Mouse X = 0.1 per pixel,
        // 5 degrees per unit
        Assert.True(Physics.Raycast(Camera.main.ViewportPointToRay(new Vector2(0.5f, 0.5f)), out RaycastHit hit));
        float distance = Vector3.Distance(Cam.position, hit.point);
        float yaw = Cam.eulerAngles.y;
        // 100 px at 0.1 per px is 10 units of Mouse X, at 5 degrees each: 50 degrees of yaw. The
        // distance to the centred point is kept, and the view centre still hits within 0.5 of it.
        host.Execute("orbit 100 0");
        Assert.Equal(distance, Vector3.Distance(Cam.position, hit.point), 2);
        Assert.Equal((yaw + 50f) % 360f, Cam.eulerAngles.y, 2);
        Assert.True(Physics.Raycast(Camera.main.ViewportPointToRay(new Vector2(0.5f, 0.5f)), out RaycastHit after));
        Near(hit.point, after.point, 0.5f);
        // A vertical orbit also keeps the distance to the point.
        host.Execute("orbit 0 40");
        Assert.Equal(distance, Vector3.Distance(Cam.position, hit.point), 2);
    }

    [Fact]
    public void CameraStaysWithinItsLimitsAndOrbitsTheFieldCentreWhenNothingIsUnderTheView()
    {
        GameHost host = Play.Battle();
        MainCameraController controller = Camera.main.GetComponent<MainCameraController>();

        // zoom is refused above y 1000 going out and below y -800 going in
        controller.SetPosition(new Vector3(0f, 1001f, 0f));
        // At y 1001, zooming out is refused but zooming in is allowed. At y -801, zooming in is
        // refused.
        host.Execute("wheel -1");
        Assert.Equal(1001f, Cam.position.y, 3);
        host.Execute("wheel 1");
        Assert.True(Cam.position.y < 1001f);
        controller.SetPosition(new Vector3(0f, -801f, 0f));
        host.Execute("wheel 1");
        Assert.Equal(-801f, Cam.position.y, 3);

        // a pan that would leave x <= 800 stops at the last step inside; a step of 10 px is at
        // most 10 * 0.02 * |(800, 100, 0)| / 150 here
        controller.PositionReset();
        controller.SetPosition(new Vector3(795f, 100f, 0f));
        host.Execute("drag -500 0");
        // |(800, 100, 0)| = 806.23, so one step is at most 0.2 * 806.23 / 150 = 1.075 and x must
        // end within [798.925, 800].
        Assert.InRange(Cam.position.x, 800f - 0.2f * new Vector3(800f, 100f, 0f).magnitude / 150f, 800f);
        // from outside the range a pan back toward it goes through
        controller.SetPosition(new Vector3(900f, 100f, 0f));
        // A pan back toward the range is not blocked when the camera starts outside it.
        host.Execute("drag 500 0");
        Assert.True(Cam.position.x < 900f);

        // looking at the sky: the orbit centre is the field centre
        controller.PositionReset();
        // Pitched up at -40 degrees, the view centre hits nothing, so the orbit turns about the
        // field centre: the distance to it stays the same and the yaw goes from 0 to 50.
        Cam.rotation = Quaternion.Euler(-40f, 0f, 0f);
        Vector3 centre = Play.Field().GetFieldCenterPosition();
        float distance = Vector3.Distance(Cam.position, centre);
        host.Execute("orbit 100 0");
        Assert.Equal(distance, Vector3.Distance(Cam.position, centre), 2);
        Assert.Equal(50f, Cam.eulerAngles.y, 2);
    }

    // ---------- Status panels ----------

    [Fact]
    public void StatusPanelsShowNameInSideColourBranchPointsEnduranceAndFaceTheCamera()
    {
        GameHost host = Play.Battle();
        string[] branches = { "なし", "騎馬", "槍兵", "弓兵", "鉄砲" };
        string[] frames = { "#646464", "#ff8064", "#32ff64", "#6480FF", "#ffff00" };
        // Side 1's name frames are red. Each of units 1 to 5 shows the branch text and frame
        // colour at index no - 1 of the two arrays.
        for (int no = 1; no <= 5; no++) // branches 0-4 in the default scenario
        {
            Unit unit = UnitNo(no);
            Transform panel = unit.transform.Find("UnitStatusCanvas(Clone)/UnitStatusPanel");
            Assert.Equal(unit.GetUnitName(), Txt(panel, "UnitNameFrame/UnitNameText"));
            Assert.Equal(new Color(1f, 0f, 0f), Tint(panel, "UnitNameFrame"));
            Assert.Equal(branches[no - 1], Txt(panel, "BranchOfArmyFrame/BranchOfArmyText"));
            Assert.Equal(GameUtility.GetColorByRGB(frames[no - 1]), Tint(panel, "BranchOfArmyFrame"));
        }

        Unit archer = UnitNo(14); // 西軍弓隊: 16 points, endurance 160
        // 16 - 5 = 11 points and 160 - 40 = 120 endurance; the slider is 120 / 160 = 0.75. Side
        // 2's frame is blue.
        archer.SpendActionPoint(5);
        archer.ReceiveDamage(40);
        Transform status = archer.transform.Find("UnitStatusCanvas(Clone)");
        Assert.Equal(new Color(0f, 0f, 1f), Tint(status, "UnitStatusPanel/UnitNameFrame"));
        Assert.Equal("行動：11 / 16", Txt(status, "UnitStatusPanel/ActionPointText"));
        Assert.Equal("耐久：120 / 160", Txt(status, "UnitStatusPanel/EnduranceText"));
        Assert.Equal(0.75f, status.Find("UnitStatusPanel/EnduranceSlider").GetComponent<Slider>().value, 3);

        Structure camp = Play.Field().GetStructureByNo(1); // 西軍本陣, endurance 300
        // 300 - 75 = 225 endurance; the slider is 225 / 300 = 0.75.
        camp.ReceiveDamage(75);
        Transform campStatus = camp.transform.Find("StructureStatusCanvas(Clone)");
        Assert.Equal("西軍本陣", Txt(campStatus, "StructureStatusPanel/StructureNameFrame/StructureNameText"));
        Assert.Equal(new Color(0f, 0f, 1f), Tint(campStatus, "StructureStatusPanel/StructureNameFrame"));
        Assert.Equal("耐久：225 / 300", Txt(campStatus, "StructureStatusPanel/EnduranceText"));
        Assert.Equal(0.75f, campStatus.Find("StructureStatusPanel/EnduranceSlider").GetComponent<Slider>().value, 3);

        // LookAt(camera) then turned 180 degrees: the panel's forward points away from the camera
        foreach (string move in new[] { "wait 0.1", "orbit 200 0" })
        {
            host.Execute(move);
            foreach (Transform canvas in new[] { status, campStatus })
            {
                Assert.Equal(1f, Vector3.Dot(canvas.forward, (canvas.position - Cam.position).normalized), 3);
            }
        }
    }
}
