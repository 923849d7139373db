/*
 * Drives the game from typed text commands. The constructor resets the engine, registers the
 * code-built scenes under the data path, loads the opening scene and steps twice before taking a
 * snapshot of every shown text. Execute splits a line into a verb and the rest, then either moves
 * the pointer, sets mouse buttons or axes and steps frames on Engine, or calls a Button or
 * Dropdown directly. It then reports the texts that differ from the last snapshot. FindPath and
 * ShownTexts share one path scheme, slash-separated names from a scene root with #N for the N-th
 * active same-named sibling, so a key printed by show can be passed back to press or select.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the engine's part for the game: starts at the opening scene, runs frames and turns typed
/// commands into mouse input and button presses. Answers with the on-screen texts that changed.
/// </summary>
public class GameHost
{
    /// <summary>
    /// Path-to-text snapshot from the constructor or from the last command that reached
    /// ChangedTexts. ChangedTexts compares against it and then replaces it.
    /// </summary>
    private Dictionary<string, string> _shownTexts = new Dictionary<string, string>();

    public GameHost(string dataPath)
    {
        Engine.Reset();
        Scenes.Register(dataPath);
        SceneManager.LoadScene("OpningScene");
        // Two frames are run after the load request, so the baseline snapshot below is taken from
        // the stepped scene rather than straight after LoadScene.
        Engine.Step();
        Engine.Step();
        _shownTexts = ShownTexts();
    }

    /// <summary>
    /// The repository's Assets folder, found from the current folder or the program's folder.
    /// </summary>
    public static string FindAssets()
    {
        // The current directory is searched first, then the program's base directory, each
        // climbing parent by parent. The first ancestor holding Assets/Resources/Scinario wins. If
        // neither chain has one, the fallback is Assets under the current directory, whether or
        // not it exists.
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources", "Scinario")))
                {
                    return Path.Combine(dir.FullName, "Assets");
                }
            }
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
    }

    /// <summary>
    /// Runs one typed command; returns what it answers and the texts that changed.
    /// </summary>
    public string Execute(string line)
    {
        // Trimming first means an empty or all-space line gives the verb "". The limit of 2 keeps
        // the whole argument together, so "click 8 4" gives verb "click" and argument "8 4", which
        // Number splits later.
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        string answer = "";
        switch (words[0])
        {
            // A blank line answers nothing and leaves the snapshot as it was.
            case "": return "";
            // Engine.Run takes the seconds from the argument; "wait" with no number runs for 0.
            case "wait": Engine.Run(Number(arg, 0)); break;
            case "click": answer = ClickTile(arg, 1); break;
            case "dblclick": answer = ClickTile(arg, 2); break;
            // The frame is stepped even when PointAtTile answered "no tile", so hover always costs
            // one frame.
            case "hover": answer = PointAtTile(arg); Engine.Step(); break;
            case "press": answer = Press(arg); break;
            case "select": answer = Select(arg); break;
            // The pointer is put at the screen centre before the axis is set, so the scroll lands
            // over the world and not over UI.
            case "wheel":
                PointAtScreenCentre();
                Engine.SetAxis("Mouse ScrollWheel", Number(arg, 0));
                Engine.Step();
                break;
            // Button 0 drags and button 2 orbits; both use the same pixel movement.
            case "drag": Drag(0, arg); break;
            case "orbit": Drag(2, arg); break;
            // show and camera return early, like blank and unknown lines, so they skip
            // ChangedTexts and leave the snapshot untouched. The next command still reports
            // anything that changed before them.
            case "show": return ShowTexts(arg);
            case "camera":
                Transform cam = Camera.main.transform;
                return "camera: position " + cam.position + " rotation " + cam.eulerAngles + "\n";
            default: return "unknown command: " + words[0] + "\n";
        }
        // Any error answer comes first, then one "path: text" line for each new or changed text.
        return answer + ChangedTexts();
    }

    /// <summary>
    /// Takes the index-th space-separated token, parsed with the invariant culture so "2.5" reads
    /// the same in every locale. A missing token gives 0. A token that is not a number makes
    /// float.Parse throw FormatException.
    /// </summary>
    private static float Number(string text, int index)
    {
        string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return index < parts.Length ? float.Parse(parts[index], CultureInfo.InvariantCulture) : 0f;
    }

    /// <summary>
    /// The pointer on the top of tile X,Z; over no UI.
    /// </summary>
    private string PointAtTile(string arg)
    {
        GameObject field = GameObject.Find("FieldManager");
        // FieldManager is looked up by object name, so in the opening scene, which has none, every
        // tile command answers "no tile". Coordinates are truncated to int, so "hover 2.7 1"
        // points at (2,1).
        MapChip map = field == null ? null : field.GetComponent<FieldManager>().GetMapByPos((int)Number(arg, 0), (int)Number(arg, 1));
        if (map == null)
        {
            return "no tile at " + arg + "\n";
        }
        // The tile's place point is projected to screen space, and the pointer is marked as off
        // UI, so the game treats the following frames as pointing at that tile in the world.
        Engine.pointer = Camera.main.WorldToScreenPoint(map.GetPlacePoint());
        Engine.pointerOverUI = false;
        return "";
    }

    private void PointAtScreenCentre()
    {
        Engine.pointer = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        Engine.pointerOverUI = false;
    }

    private string ClickTile(string arg, int count)
    {
        string answer = PointAtTile(arg);
        if (answer != "")
        {
            return answer;
        }
        // One frame passes with the pointer already over the tile before the button goes down.
        Engine.Step();
        // Each click is one frame with button 0 down and one with it up; a count of 2 makes a
        // double click. The 0.3 s run afterwards lets the click's effects play out before texts
        // are compared.
        for (int i = 0; i < count; i++)
        {
            Engine.SetMouseButton(0, true);
            Engine.Step();
            Engine.SetMouseButton(0, false);
            Engine.Step();
        }
        Engine.Run(0.3f);
        return "";
    }

    /// <summary>
    /// Drags with a mouse button from the screen centre, moving 10 pixels a frame.
    /// </summary>
    private void Drag(int button, string arg)
    {
        // The argument is "dx dy" in pixels, applied from the screen centre.
        Vector3 move = new Vector3(Number(arg, 0), Number(arg, 1), 0f);
        PointAtScreenCentre();
        Engine.Step();
        Engine.SetMouseButton(button, true);
        Engine.Step();
        // The drag is split into steps of at most 10 pixels. "drag 25 0" gives ceil(2.5) = 3 steps
        // of about 8.33 px. A zero move still gets one step, which also keeps move / steps from
        // dividing by zero.
        int steps = Mathf.Max(1, Mathf.CeilToInt(move.magnitude / 10f));
        for (int i = 0; i < steps; i++)
        {
            Engine.pointer += move / steps;
            Engine.Step();
        }
        Engine.SetMouseButton(button, false);
        Engine.Step();
    }

    private string Press(string path)
    {
        Transform target = FindPath(path);
        Button button = target == null ? null : target.GetComponent<Button>();
        if (button == null)
        {
            return "no button " + path + "\n";
        }
        // Inactive and non-interactable buttons are refused with different messages; inactive is
        // checked through the whole hierarchy, not only the button's own flag.
        if (!button.gameObject.activeInHierarchy || !button.interactable)
        {
            return path + " is " + (button.gameObject.activeInHierarchy ? "not interactable" : "inactive") + "\n";
        }
        // onClick is invoked directly, without raycasts. The pointer is marked as over UI so the
        // frame stepped afterwards sees what a real button click would leave behind. Listener
        // exceptions go to Engine.Report, and that frame still runs.
        Engine.pointerOverUI = true;
        try
        {
            button.onClick.Invoke();
        }
        catch (Exception e)
        {
            Engine.Report(e);
        }
        Engine.Step();
        return "";
    }

    private string Select(string arg)
    {
        // Splitting at the last space lets the path itself hold spaces, such as "Scroll View". An
        // argument with no space finds no target and answers "no dropdown".
        int split = arg.LastIndexOf(' ');
        Transform target = split < 0 ? null : FindPath(arg.Substring(0, split));
        Dropdown dropdown = target == null ? null : target.GetComponent<Dropdown>();
        if (dropdown == null || !dropdown.gameObject.activeInHierarchy)
        {
            return "no dropdown " + arg + "\n";
        }
        try
        {
            // Setting value raises the Dropdown's onValueChanged when the index changes, which is
            // how the opening scene's listener is reached.
            dropdown.value = (int)Number(arg.Substring(split + 1), 0);
        }
        catch (Exception e)
        {
            Engine.Report(e);
        }
        Engine.Step();
        return "";
    }

    /// <summary>
    /// An object by its path from a root of the scene, inactive ones too. NAME#N is the N-th shown one
    /// of same-named siblings, counted as ShownTexts counts them; a plain NAME is the first shown one, else the first.
    /// </summary>
    public static Transform FindPath(string path)
    {
        // Roots are every scene object without a parent, inactive ones included. Each path segment
        // is then resolved among the children of the previous match, so one missing segment makes
        // the whole lookup null.
        List<Transform> siblings = new List<Transform>();
        foreach (GameObject obj in Engine.SceneObjects())
        {
            if (obj.transform.parent == null)
            {
                siblings.Add(obj.transform);
            }
        }
        Transform found = null;
        foreach (string part in path.Split('/'))
        {
            found = FindSibling(siblings, part);
            if (found == null)
            {
                return null;
            }
            siblings = new List<Transform>();
            foreach (Transform child in found)
            {
                siblings.Add(child);
            }
        }
        return found;
    }

    private static Transform FindSibling(List<Transform> siblings, string part)
    {
        int hash = part.LastIndexOf('#');
        int number = 1;
        string name = part;
        // hash > 0 keeps a leading '#' literal, and a non-numeric suffix such as "A#x" is also
        // taken as a plain name. "OkButton#2" looks for the second active sibling named OkButton.
        if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int n))
        {
            name = part.Substring(0, hash);
            number = n;
        }
        Transform first = null;
        foreach (Transform tr in siblings)
        {
            if (tr.name == name)
            {
                first = first ?? tr;
                // Only active siblings are counted, matching Collect, which skips inactive
                // children. With #0, or fewer active matches than N, the loop never returns.
                if (tr.gameObject.activeSelf && --number == 0)
                {
                    return tr;
                }
            }
        }
        // A plain name falls back to the first same-named sibling even if it is inactive. A
        // numbered one that ran out of active matches gives null.
        return name == part ? first : null;
    }

    /// <summary>
    /// Every text shown now, by path; same-named siblings are told apart by #N.
    /// </summary>
    public static Dictionary<string, string> ShownTexts()
    {
        Dictionary<string, string> texts = new Dictionary<string, string>();
        Dictionary<string, int> roots = new Dictionary<string, int>();
        foreach (GameObject obj in Engine.SceneObjects())
        {
            // Inactive roots are left out entirely, and root numbering counts active roots only,
            // as FindSibling does.
            if (obj.transform.parent == null && obj.activeSelf)
            {
                Collect(obj.transform, Unique(roots, obj.name), texts);
            }
        }
        return texts;
    }

    private static string Unique(Dictionary<string, int> seen, string name)
    {
        // Counts per name within one sibling set. Names A, A, B become "A", "A#2", "B"; the first
        // of a name never gets a suffix.
        seen[name] = seen.TryGetValue(name, out int count) ? count + 1 : 1;
        return seen[name] == 1 ? name : name + "#" + seen[name];
    }

    private static void Collect(Transform tr, string path, Dictionary<string, string> texts)
    {
        Text text = tr.GetComponent<Text>();
        if (text != null)
        {
            // A Dropdown on the same object overwrites its Text entry below.
            texts[path] = text.text;
        }
        Dropdown dropdown = tr.GetComponent<Dropdown>();
        if (dropdown != null)
        {
            List<string> options = new List<string>();
            for (int i = 0; i < dropdown.options.Count; i++)
            {
                // The selected option is written as "[i]" and the others as plain indices. Options
                // "a" and "b" with value 1 give "0 a | [1] b".
                options.Add((i == dropdown.value ? "[" + i + "] " : i + " ") + dropdown.options[i].text);
            }
            texts[path] = string.Join(" | ", options);
        }
        // A fresh counter per parent, so #N numbering restarts under each object. Inactive
        // children hide their whole subtree.
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (Transform child in tr)
        {
            if (child.gameObject.activeSelf)
            {
                Collect(child, path + "/" + Unique(seen, child.name), texts);
            }
        }
    }

    private string ShowTexts(string path)
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<string, string> pair in ShownTexts())
        {
            // Prefix match, so "CameraCanvas/Unit" also lists UnitInfoPanel entries, and an empty
            // argument lists every text.
            if (pair.Key.StartsWith(path))
            {
                sb.Append(pair.Key).Append(": ").Append(pair.Value).Append('\n');
            }
        }
        return sb.ToString();
    }

    private string ChangedTexts()
    {
        StringBuilder sb = new StringBuilder();
        Dictionary<string, string> now = ShownTexts();
        foreach (KeyValuePair<string, string> pair in now)
        {
            // Only new or changed keys are reported. Texts that disappeared, such as those of a
            // panel just hidden, produce no line.
            if (!_shownTexts.TryGetValue(pair.Key, out string before) || before != pair.Value)
            {
                sb.Append(pair.Key).Append(": ").Append(pair.Value).Append('\n');
            }
        }
        _shownTexts = now;
        return sb.ToString();
    }
}
