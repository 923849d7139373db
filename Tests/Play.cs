/*
 * Gives each test a GameHost over a throwaway copy of the game's Assets folder. It moves from the
 * opening to the battle scene by setting GameController's static scenario, player sides and first
 * side before loading MainScene. Battle combines Opening and Begin, while Flat, Tile, AddUnit and
 * AddStructure build a ScinarioModel in memory that Battle writes out as test.scsin. The
 * reflection helpers read, write and call members by name regardless of access. The assembly
 * attribute runs the tests one at a time, because they share GameController's static settings and
 * the loaded scene.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using MapEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers: the host on a copy of the repository's Assets, and reads of private state.
/// </summary>
public static class Play
{
    /// <summary>
    /// The host at the opening screen, on a fresh copy of the data folder.
    /// </summary>
    public static GameHost Opening()
    {
        // A new GUID folder per call keeps the copies apart, and the copy is itself named Assets.
        string data = Path.Combine(Path.GetTempPath(), "hexwar-" + Guid.NewGuid().ToString("N"), "Assets");
        Copy(GameHost.FindAssets(), data);
        // File.Delete does nothing when the file is absent, but the save folder must exist in the
        // copy or it throws.
        File.Delete(Path.Combine(data, "Resources", "Scinario", "save", "savedata.dat"));
        return new GameHost(data);
    }

    /// <summary>
    /// The battle screen of a scenario with the given computer sides, once the first side acts.
    /// </summary>
    public static GameHost Battle(string scinario = "00_Default.scsin", int startState = 1, params int[] playerStates)
    {
        return Begin(Opening(), scinario, startState, playerStates, 3.1f);
    }

    /// <summary>
    /// The same on a field of the test's own, written to the data folder as test.scsin.
    /// </summary>
    public static GameHost Battle(ScinarioModel model, int startState = 1, params int[] playerStates)
    {
        GameHost host = Opening();
        // JsonUtility writes the model's serialised fields, and the file name must match the one
        // passed to Begin.
        File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "Scinario", "test.scsin"), JsonUtility.ToJson(model));
        return Begin(host, "test.scsin", startState, playerStates, 3.1f);
    }

    /// <summary>
    /// Starts the battle screen from the opening and runs the given seconds.
    /// </summary>
    public static GameHost Begin(GameHost host, string scinario, int startState, int[] playerStates, float seconds)
    {
        GameController.SetScinarioFile(scinario);
        GameController.ClearPlayerState();
        // With no sides given, both 1 and 2 are added, so Battle() alone makes both sides players.
        foreach (int state in playerStates.Length == 0 ? new[] { 1, 2 } : playerStates)
        {
            GameController.AddPlayerState(state);
        }
        // All the static settings are made before MainScene is loaded.
        GameController.SetStartPlayerState(startState);
        SceneManager.LoadScene("MainScene");
        Engine.Run(seconds);
        host.Execute("show");
        return host;
    }

    /// <summary>
    /// A field of plain tiles at altitude 1 (so terrain costs apply) with sides 1 and 2.
    /// </summary>
    public static ScinarioModel Flat(int width, int height)
    {
        // Flat(3, 2) gives six tiles, (0,0) to (2,1), all on terrain "0".
        ScinarioModel m = new ScinarioModel { scinarioName = "試験", fieldWidth = width, fieldHeight = height, maxAltitude = 9 };
        for (int x = 0; x < width; x++)
        {
            for (int z = 0; z < height; z++)
            {
                m.maps.Add(new MapModel { fieldPosX = x, fieldPosZ = z, altitude = 1, terrainType = "0" });
            }
        }
        m.states.Add(new StateModel { stateNo = 1, stateName = "東軍", stateColor = "#ff0000" });
        m.states.Add(new StateModel { stateNo = 2, stateName = "西軍", stateColor = "#0000ff" });
        return m;
    }

    public static MapModel Tile(ScinarioModel m, int x, int z)
    {
        // Returns null when no tile has that position.
        return m.maps.Find(t => t.fieldPosX == x && t.fieldPosZ == z);
    }

    public static void AddUnit(ScinarioModel m, int no, int state, int branch, int x, int z, int ap = 16, int attack = 5, int defense = 3, int endurance = 1000)
    {
        m.units.Add(new UnitModel { no = no, name = "隊" + no, branchOfArmy = branch, actionPoint = ap, attack = attack, defense = defense, endurance = endurance, fieldPosX = x, fieldPosZ = z, direction = 0, stateNo = state });
    }

    public static void AddStructure(ScinarioModel m, int no, int modelNo, int state, int x, int z, int direction, bool isCanMove = true, int defense = 3, int endurance = 100)
    {
        m.structures.Add(new StructureModel { no = no, modelNo = modelNo, structureName = "陣" + no, fieldPosX = x, fieldPosZ = z, direction = direction, scale = 1, isCanMove = isCanMove, defense = defense, endurance = endurance, stateNo = state });
    }

    /// <summary>
    /// Ends the acting side's turn with 行動完了 and OK.
    /// </summary>
    public static void EndTurn(GameHost host)
    {
        host.Execute("press CameraCanvas/StateActionEndButton");
        host.Execute("press CameraCanvas/DialogOkCancelPanel/OkButton");
    }

    /// <summary>
    /// The text without its colour tags.
    /// </summary>
    public static string Plain(string text)
    {
        // Strips opening and closing colour tags alike, so "<color=#FF0000>東軍</color>の行動" becomes
        // "東軍の行動".
        return Regex.Replace(text, "</?color[^>]*>", "");
    }

    public const string Content = "CameraCanvas/StateInfoPanel/ActionUnitInfoPanel/Scroll View/Viewport/Content";

    public static Unit UnitNo(int no) => (Unit)Call(Controller(), "GetUnitByNo", no);

    public static bool Active(string path) => GameHost.FindPath(path).gameObject.activeInHierarchy;

    public static GameController Controller()
    {
        // GameObject.Find sees only active objects, so an inactive or missing controller gives a
        // NullReferenceException.
        return GameObject.Find("GameController").GetComponent<GameController>();
    }

    public static FieldManager Field()
    {
        return GameObject.Find("FieldManager").GetComponent<FieldManager>();
    }

    public static string Text(string path)
    {
        return GameHost.FindPath(path).GetComponent<UnityEngine.UI.Text>().text;
    }

    public static T Get<T>(object target, string field)
    {
        // The cast unboxes value types exactly, so Get<int> works on an int field while Get<long>
        // on the same field throws InvalidCastException.
        return (T)Find(target.GetType(), field).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        Find(target.GetType(), field).SetValue(target, value);
    }

    public static object Call(object target, string method, params object[] args)
    {
        // Looked up by name alone, so an overloaded method throws AmbiguousMatchException and a
        // missing one fails on Invoke of null.
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
    }

    private static FieldInfo Find(Type type, string field)
    {
        // Walks up the base types, because GetField does not return a base class's private fields
        // from a derived type.
        for (; type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                return info;
            }
        }
        throw new ArgumentException(field);
    }

    /// <summary>
    /// Copies files and then recurses into subfolders. File.Copy does not overwrite, which is not
    /// an issue since the target folder is new.
    /// </summary>
    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
        {
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }
        foreach (string dir in Directory.GetDirectories(from))
        {
            Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
