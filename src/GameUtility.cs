/*
 * Static helpers for a Unity hex-map game. They cover coroutine delays, a ground raycast,
 * conversions between canvas and world points, hex neighbour and distance math on a grid whose
 * even and odd x columns are offset, and conversions between direction codes, angles and
 * rotations. They also give terrain movement costs, rich-text colour tags and unit prefab loading.
 * GetAroundPos drives the grid math: its fixed neighbour order defines the direction indices 0-5
 * that GetToMapDirectionByVector2, GetToMapDirectionByMapChip, GetPosToDirection and
 * AddAroundPosNoDuplicate rely on. World directions are measured from +Z, with clockwise angles
 * positive, by GetAngleWithNorthAsZero and GetCardinalDirection, and GetHexSidePriority builds on
 * both. The only shared state is the global UnityEngine.Random generator, which the random helpers
 * reseed for every other Random user.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no fields. Every member is static and reads only its arguments, GameConst values and
/// engine-wide services such as Camera.main, Physics, Resources and the global Random generator.
/// </summary>
public static class GameUtility
{
    /// <summary>
    /// Delayed method
    /// 指定時間後にメソッドを実行
    /// Guidance18
    /// 初出:Assets/Resouces/Scripts/Guidance18_DelayMethod"
    /// </summary>
    /// <returns></returns>
    /// <param name="delay">Delay.</param>
    /// <param name="action">Action.</param>
    public static IEnumerator DelayMethod(float delay, System.Action action) {
        // Must be run through StartCoroutine on an active MonoBehaviour. WaitForSeconds uses
        // scaled time, so a Time.timeScale of 0 holds the action back indefinitely, and stopping
        // or destroying the host cancels it.
        yield return new WaitForSeconds(delay);
        // The action runs once, after the wait. The iterator body does not run until the coroutine
        // is started, so a null action throws NullReferenceException only here, not when
        // DelayMethod is called.
        action();
    }

    /// <summary>
    /// Unit作成2フェーズ(plueCube) 手札からUnitへ UIMenuController Line277に使用
    /// </summary>
    /// <returns>The method2.</returns>
    /// <param name="delay">Delay.</param>
    /// <param name="myUnit">My unit.</param>
    /// <param name="action">Action.</param>
    public static IEnumerator DelayMethod2<Unit>(float delay, Unit myUnit, System.Action<Unit> action) {
        // Unit here is the method's own type parameter, so any type can be passed. myUnit is
        // captured when the coroutine is created and handed to action after the wait.
        yield return new WaitForSeconds(delay);
        action(myUnit);
    }

    /// <summary>
    /// Unit作成2フェーズ(手札へ)
    /// SpecialCommandHandsdModal Line191
    /// </summary>
    /// <returns>The method3.</returns>
    /// <param name="delay">Delay.</param>
    /// <param name="action">Action.</param>
    /// <param name="target">Target.</param>
    public static IEnumerator DelayMethod3(float delay, System.Action<Vector3> action, Vector3 target) {
        // target is a Vector3 struct, so the value delivered after the wait is the one passed in,
        // even if the caller's variable changes meanwhile.
        yield return new WaitForSeconds(delay);
        action(target);
    }

    /// <summary>
    /// 地面にいるかどうかを判断する。
    /// </summary>
    /// <returns><c>true</c>, if on ground was ised, <c>false</c> otherwise.</returns>
    /// <param name="ray">Ray.</param>
    public static bool IsOnGround(Ray ray) {
        bool isGround = false;
        RaycastHit hit = new RaycastHit();
        int layer = LayerMask.NameToLayer("Map"); // Layer取得
        // The shift turns the layer index into a bitmask with only that bit set, for example layer
        // 8 becomes 256, so the ray ignores colliders on every other layer.
        int layerMask = 1 << layer;
        // The ray has no length limit and reports only the nearest collider on the Map layer. If
        // that collider lacks the Ground tag the result is false, even when a Ground collider lies
        // further along the ray.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) {
            if (hit.collider.CompareTag("Ground")) isGround = true;
        }
        return isGround;
    }

    public static Vector3 GetDifferenceVector(Vector3 from, Vector3 to) {
        // Subtracts component by component, the same as to - from, so the vector points from the
        // first argument to the second.
        return new Vector3(to.x - from.x, to.y - from.y, to.z - from.z);
    }

    /// <summary>
    /// 戦場の定位をAngleYから求める
    /// x,z回転軸は0で固定している
    /// </summary>
    /// <returns>The angle by int.</returns>
    /// <param name="direction">Direction.</param>
    public static Vector3 GetAngleByInt(int direction) {
        Vector3 angle = Vector3.zero;
        // Directions 0-5 step the Y angle by 60 degrees. 4 and 5 are written as -120 and -60,
        // which face the same way as the 240 and 300 used by GetFloatYByCardinalDirection. Any
        // other value gives zero rotation.
        switch (direction) {
            case 0:
                angle = new Vector3(0f, 0f, 0f);
                break;
            case 1:
                angle = new Vector3(0f, 60f, 0f);
                break;
            case 2:
                angle = new Vector3(0f, 120f, 0f);
                break;
            case 3:
                angle = new Vector3(0f, 180f, 0f);
                break;
            case 4:
                angle = new Vector3(0f, -120f, 0f);
                break;
            case 5:
                angle = new Vector3(0f, -60, 0f);
                break;
            default:
                angle = new Vector3(0f, 0f, 0f);
                break;
        }
        return angle;
    }

    /// <summary>
    /// Canvas座標系からpos(ポジション)に変更
    /// </summary>
    /// <returns>The vector3 to vector2.</returns>
    /// <param name="canvas">Canvas.</param>
    /// <param name="position">Position.</param>
    public static Vector2 GetVector3ToVector2(Canvas canvas, Vector3 position) {
        Vector2 pos = Vector2.zero;
        // position is a world point. It is projected to a screen point with Camera.main and then
        // mapped into the canvas rectangle's local space, so the result is measured from the
        // canvas pivot, not from the screen corner.
        Camera cam = Camera.main;
        RectTransform canvasRect = canvas.GetComponent<RectTransform>();
        Vector3 ss = RectTransformUtility.WorldToScreenPoint(Camera.main, position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, ss, cam, out pos);
        return pos;
    }

    public static Vector3 GetVector2ToVector3(Canvas canvas, Vector2 position) {
        // Although its type is Vector2, position is read as a screen point.
        // ScreenPointToWorldPointInRectangle casts it through Camera.main onto the plane of the
        // canvas rectangle and writes the world point to pos.
        Vector3 pos = Vector3.zero;
        Camera cam = Camera.main;
        RectTransform canvasRect = canvas.GetComponent<RectTransform>();
        RectTransformUtility.ScreenPointToWorldPointInRectangle(canvasRect, position, Camera.main, out pos);
        return pos;
    }

    /// <summary>
    /// 高度別の基本色を戻す
    /// GameConst.ALTITUDE_COLORS
    /// 高度エディタ色はEditorTag.ALTITUDE_EDIT_COLORSで実装する
    /// </summary>
    /// <returns>The altitude color hex.</returns>
    /// <param name="altitude">Altitude.</param>
    public static Color GetAltitudeColorHex(int altitude) {
        // altitude is used directly as the table index, so it must be a valid index into
        // GameConst.ALTITUDE_COLORS. The entries are read without a leading '#', which is added
        // here so ColorUtility can parse them.
        int index = altitude;
        string hexColor = "#" + GameConst.ALTITUDE_COLORS[index];
        Color color = new Color();
        // The bool result of TryParseHtmlString is ignored, so a malformed entry silently yields
        // whatever colour the call leaves in its out argument.
        ColorUtility.TryParseHtmlString(hexColor, out color);
        return color;
    }

    /// <summary>
    /// Option.text ≒ （key）Change.text
    /// まず、key > Change.Text > Option.text > Option.Index
    /// の順で変換する
    /// </summary>
    /// <returns>The option index by text.</returns>
    /// <param name="dd">Dd.</param>
    /// <param name="data">Data.</param>
    /// <param name="key">Key.</param>
    public static int GetOptionIndexByText(Dropdown dd, Dictionary<string, string> data, string key) {
        // Resolves key to its display text first, then looks that text up among the dropdown
        // labels. Example: data {a: Red} with options [Blue, Red] and key a gives changeText Red
        // and index 1.
        string changeText = "";
        // The dictionary is scanned linearly instead of indexed. Keys are unique, so the result
        // matches a direct lookup. A missing key leaves changeText empty.
        foreach (KeyValuePair<string, string> item in data) {
            if (item.Key.Equals(key)) {
                changeText = item.Value;
                break;
            }
        }
        // -1 means no option text matched, and the first match wins. When the key was missing, the
        // empty string can still match an option whose text is empty, so an unknown key may return
        // that option's index.
        int index = -1;
        for (int i = 0; i < dd.options.Count; i++) {
            if (dd.options[i].text.Equals(changeText)) {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// キーよりテキストを戻す
    /// </summary>
    /// <returns>The option text by key.</returns>
    /// <param name="data">Data.</param>
    /// <param name="key">Key.</param>
    public static string GetOptionTextByKey(Dictionary<string, string> data, string key) {
        // Returns the value stored under key, or an empty string when the key is absent, so
        // callers cannot tell a missing key from a stored empty value.
        string changeText = "";
        foreach (KeyValuePair<string, string> item in data) {
            if (item.Key.Equals(key)) {
                changeText = item.Value;
                break;
            }
        }
        return changeText;
    }

    /// <summary>
    /// Xが偶数ならばtrue
    /// 奇数ならばfalse
    /// 0の場合はtrueとして偶数判定をしておく
    /// </summary>
    /// <returns><c>true</c>, if start up position was gotten, <c>false</c> otherwise.</returns>
    /// <param name="x">The x coordinate.</param>
    public static bool GetMapStartUpPos(int x) {
        bool isEven = false;

        // The C# remainder keeps the sign, so -3 % 2 is -1 and odd negatives also give false,
        // while 0 and even negatives give true.
        if (x % 2 == 0) {
            isEven = true;
        }

        return isEven;
    }

    /// <summary>
    /// 補助線の配置値 色は青色青色
    /// </summary>
    /// <returns>The line.</returns>
    /// <param name="g">The green component.</param>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    public static void DrawLine(GameObject g, Vector3 start, Vector3 end) {
        // Reuses a LineRenderer already on g or adds one. The component stays on g afterwards, so
        // a later call redraws the same line instead of adding a second.
        LineRenderer lineRenderer = g.GetComponent<LineRenderer>();
        if (lineRenderer == null) {
            lineRenderer = g.AddComponent<LineRenderer>();
        }
        Vector3[] pos = new Vector3[2] { start, end };
        lineRenderer.startWidth = 0.05f; // 開始位置
        lineRenderer.endWidth = 0.05f; // 終了位置
        // Only the end colour is set. The start colour is left as the renderer already had it.
        lineRenderer.endColor = Color.blue; // 終了色
        // A newly added LineRenderer has two positions by default, which this two-point array
        // fills.
        lineRenderer.SetPositions(pos);
    }

    /// <summary>
    /// 自作から引用
    /// </summary>
    /// <returns>The distance point on line.</returns>
    /// <param name="p">P.</param>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    public static float GetDistancePointOnLine(Vector3 p, Vector3 from, Vector3 to) {
        // Works only in the XZ plane and ignores y. It returns the distance from p to the segment
        // between from and to, not to the infinite line through them.
        float dis = -1f;
        float l_x = to.x - from.x;
        float l_z = to.z - from.z;
        float l = l_x * l_x;
        float l2 = l_z * l_z;
        // ll is the squared segment length and wrk is the dot product of (p - from) with (to -
        // from). wrk / ll is how far along the segment p projects: 0 at from and 1 at to.
        float ll = l + l2;
        float wrk = -(l_x * (from.x - p.x) + l_z * (from.z - p.z));
        // A projection at or before the start uses the distance to from, and one past the end uses
        // the distance to to. Between them the cross product gives the perpendicular distance.
        // Example: p (1,0,1) on from (0,0,0) to (2,0,0) gives ll 4, wrk 2, n -2 and a distance of
        // 1.
        if (wrk <= 0) {
            // When from and to coincide, ll and wrk are both 0, so this branch is taken and the
            // division by ll is never reached.
            dis = (from.x - p.x) * (from.x - p.x) + ((from.z - p.z) * (from.z - p.z));
        } else if (wrk > ll) {
            dis = (to.x - p.x) * (to.x - p.x) + (to.z - p.z) * (to.z - p.z);
        } else {
            float n = l_x * (from.z - p.z) - l_z * (from.x - p.x);
            dis = n * n / ll;
        }
        // Every branch stores a squared distance, so this single square root turns it into a
        // length. The initial -1 is always overwritten.
        return Mathf.Sqrt(dis);
    }

    /// <summary>
    /// MapChipから距離を求める
    /// 距離は0から始まり、自分から隣が1となる
    /// </summary>
    /// <returns>The map distance.</returns>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    public static int GetMapDistance(MapChip from, MapChip to) {
        // Reads the field grid coordinates from each MapChip and passes them to the integer
        // overload. Both chips must be non-null.
        return GetMapDistance(from.GetFieldPosX(), from.GetFieldPosZ(), to.GetFieldPosX(), to.GetFieldPosZ());
    }

    /// <summary>
    /// 距離を求める
    /// </summary>
    /// <returns>The distance.</returns>
    /// <param name="fromX">From x.</param>
    /// <param name="fromZ">From z.</param>
    /// <param name="toX">To x.</param>
    /// <param name="toZ">To z.</param>
    public static int GetMapDistance(int fromX, int fromZ, int toX, int toZ) {
        // Counts the hex steps between two cells on the column-offset grid laid out by
        // GetAroundPos. From an even column a sideways step reaches z - 1 or z; from an odd column
        // it reaches z or z + 1. Crossing dx columns covers some z drift at no cost, and every z
        // step beyond that adds one.
        int distance = -1;
        int distanceX = Mathf.Abs(fromX - toX);
        int distanceZ = Mathf.Abs(fromZ - toZ);//z差
        // A positive value means the target lies at lower z. That is the side an even column
        // reaches for free when it steps sideways.
        int parityCheck = fromZ - toZ;
        // With an even column difference the free drift is dx/2 in either direction. Example:
        // (0,0) to (2,3) has dx 2 and dz 3, so the distance is 2 + 3 - 1 = 4.
        if (distanceX % 2 == 0) {
            if (distanceZ <= distanceX / 2) {
                distance = distanceX;
            } else {
                distance = distanceX + distanceZ - distanceX / 2;
            }
        } else if (fromX % 2 == 0) {
            if (parityCheck > 0) {
                if (distanceZ <= Mathf.CeilToInt(distanceX / 2f)) {
                    distance = distanceX;
                } else {
                    distance = distanceX + distanceZ - Mathf.CeilToInt(distanceX / 2f);//距離は修正値がかかる
                }
            } else {
                if (distanceZ <= Mathf.FloorToInt(distanceX / 2f)) {
                    distance = distanceX;
                } else {
                    distance = distanceX + distanceZ - Mathf.FloorToInt(distanceX / 2f);//距離は修正値がかかる
                }
            }
        } else {
            // From an odd column the sideways neighbours sit at z and z + 1, so the rounding
            // swaps. Example: (1,0) to (2,1) has parityCheck -1, ceil(1/2) is 1 and dz is 1, so
            // the distance is 1.
            if (parityCheck > 0) {
                if (distanceZ <= Mathf.FloorToInt(distanceX / 2f)) {
                    distance = distanceX;
                } else {
                    distance = distanceX + distanceZ - Mathf.FloorToInt(distanceX / 2f);//距離は修正値がかかる
                }
            } else {
                if (distanceZ <= Mathf.CeilToInt(distanceX / 2f)) {
                    distance = distanceX;
                } else {
                    distance = distanceX + distanceZ - Mathf.CeilToInt(distanceX / 2f);//距離は修正値がかかる
                }
            }
        }

        // Every branch assigns distance, so -1 is never returned. Equal cells give 0, and two
        // cells in the same column give dz.
        return distance;
    }

    /// <summary>
    /// QuaternionをCardinalから返す
    /// </summary>
    /// <returns>The quaternion by cardinal directions.</returns>
    /// <param name="cardinal">Cardinal.</param>
    public static Quaternion GetQuaternionByCardinalDirections(int cardinal) {
        // Codes 0-5 become Y rotations in 60-degree steps. Any other value stays at identity
        // unless it matches one of the GameConst border codes checked next.
        Quaternion q = Quaternion.Euler(0, 0, 0);
        if (cardinal == 0) {
            q = Quaternion.Euler(0, 0, 0); // cardinal0
        } else if (cardinal == 1) {
            q = Quaternion.Euler(0, 60f, 0); // cardinal1
        } else if (cardinal == 2) {
            q = Quaternion.Euler(0, 120f, 0); // cardinal2
        } else if (cardinal == 3) {
            q = Quaternion.Euler(0, 180f, 0); // cardinal3
        } else if (cardinal == 4) {
            q = Quaternion.Euler(0, 240f, 0); // cardinal4
        } else if (cardinal == 5) {
            q = Quaternion.Euler(0, 300f, 0); // cardinal5
        }

        // Each border code turns to the odd multiple of 30 degrees between its two neighbouring
        // sectors. These match the codes GetCardinalDirection returns for angles within half a
        // degree of 30, 90, 150, -150, -90 and -30.
        if (cardinal == GameConst.CARDINAL_DIRECTION_NNE) {
            q = Quaternion.Euler(0, 30, 0);
        } else if (cardinal == GameConst.CARDINAL_DIRECTION_E) {
            q = Quaternion.Euler(0, 90, 0);
        } else if (cardinal == GameConst.CARDINAL_DIRECTION_SSE) {
            q = Quaternion.Euler(0, 150, 0);
        } else if (cardinal == GameConst.CARDINAL_DIRECTION_SSW) {
            q = Quaternion.Euler(0, 210, 0);
        } else if (cardinal == GameConst.CARDINAL_DIRECTION_W) {
            q = Quaternion.Euler(0, 270, 0);
        } else if (cardinal == GameConst.CARDINAL_DIRECTION_NNW) {
            q = Quaternion.Euler(0, 330, 0);
        }
        return q;
    }

    /// <summary>
    /// AngleY表を戻します
    /// </summary>
    /// <returns>The angle y.</returns>
    /// <param name="cardinal">Cardinal.</param>
    public static float GetFloatYByCardinalDirection(int cardinal) {
        // Only codes 0-5 are mapped, in 60-degree steps from 0 to 300. Any other value returns 0.
        float angle = 0f;
        if (cardinal == 0) {
            angle = 0f; // cardinal0
        } else if (cardinal == 1) {
            angle = 60f; // cardinal1
        } else if (cardinal == 2) {
            angle = 120f; // cardinal2
        } else if (cardinal == 3) {
            angle = 180f; // cardinal3
        } else if (cardinal == 4) {
            angle = 240f; // cardinal4
        } else if (cardinal == 5) {
            angle = 300f; // cardinal5
        }
        return angle;
    }

    /// <summary>
    /// QuaternionをCardinalから返す
    /// </summary>
    /// <returns>The quaternion by cardinal directions.</returns>
    /// <param name="cardinal">Cardinal.</param>
    public static Vector3 GetVector3ByCardinalDirections(int cardinal) {
        // Builds the same rotations as the first half of GetQuaternionByCardinalDirections but
        // returns eulerAngles, which Unity reports in the 0-360 range. Codes 4 and 5 therefore
        // come back near 240 and 300, not as the -120 and -60 of GetAngleByInt. Codes outside 0-5
        // give a zero vector.
        Quaternion q = Quaternion.Euler(0, 0, 0);
        if (cardinal == 0) {
            q = Quaternion.Euler(0, 0, 0); // cardinal0
        } else if (cardinal == 1) {
            q = Quaternion.Euler(0, 60f, 0); // cardinal1
        } else if (cardinal == 2) {
            q = Quaternion.Euler(0, 120f, 0); // cardinal2
        } else if (cardinal == 3) {
            q = Quaternion.Euler(0, 180f, 0); // cardinal3
        } else if (cardinal == 4) {
            q = Quaternion.Euler(0, 240f, 0); // cardinal4
        } else if (cardinal == 5) {
            q = Quaternion.Euler(0, 300f, 0); // cardinal5
        }
        return q.eulerAngles;
    }

    /// <summary>
    /// ランダムの配列を作る
    /// 必要に応じてseedを指定する
    /// </summary>
    /// <returns>The array random int.</returns>
    /// <param name="num">Number.</param>
    /// <param name="min">Minimum.</param>
    /// <param name="max">Max.</param>
    /// <param name="seed">Seed.</param>
    public static int[] GetArrayRandomInt(int num, int min, int max, int seed) {
        // num sets the array length. A negative num makes the allocation throw OverflowException.
        // A num of 0 returns an empty array, but the generator is still reseeded.
        int[] array = new int[num];
        // A seed of 0 means the clock supplies the seed. Only the millisecond part of the current
        // time is used, so there are at most 1000 starting states. Any other seed makes the whole
        // array repeatable.
        if (seed == 0) {
            Random.InitState(System.DateTime.Now.Millisecond);
        } else {
            Random.InitState(seed);
        }
        
        for (int i = 0; i < array.Length; i++) {
            // For each element the code draws a new seed in 0-9999, reseeds the global generator
            // with it, then draws the element from [min, max). For ints, Random.Range excludes
            // max. The generator stays in this reseeded state for every other UnityEngine.Random
            // caller.
            seed = Random.Range(0, 10000);
            Random.InitState(seed);
            array[i] = Random.Range(min, max);
        }
        return array;
    }

    /// <summary>
    /// プロトタイプ方式ランダム値を返す （Int限定）
    /// </summary>
    /// <returns>The random int.</returns>
    /// <param name="min">Minimum.</param>
    /// <param name="max">Max.</param>
    public static int GetRandomInt(int min, int max) {
        // max is raised by one so both ends can be returned: GetRandomInt(0, 1) gives 0 or 1.
        // Passing int.MaxValue as max wraps to int.MinValue under the default unchecked
        // arithmetic.
        return Random.Range(min, max + 1);
    }

    /// <summary>
    /// 指定されたシードを含めてランダムを返す
    /// </summary>
    /// <returns>The random int.</returns>
    /// <param name="min">If set to <c>true</c> minimum.</param>
    /// <param name="max">If set to <c>true</c> max.</param>
    /// <param name="seed">If set to <c>true</c> seed.</param>
    public static int GetRandomInt(int min, int max, int seed) {
        // Reseeds the shared generator from the clock's millisecond plus seed before drawing.
        // Calls in the same millisecond with the same seed return the same number, and later
        // Random use continues from this seed. Both ends are inclusive.
        Random.InitState(System.DateTime.Now.Millisecond + seed);
        return Random.Range(min, max + 1);
    }

    /// <summary>
    /// Stringから色を生成する
    /// </summary>
    /// <returns>The color by RG.</returns>
    /// <param name="rgb">Rgb.</param>
    public static Color GetColorByRGB(string rgb) {
        Color color = new Color();
        // rgb must be in a form TryParseHtmlString accepts, such as #RRGGBB or a colour name.
        // Unlike GetAltitudeColorHex, no '#' is added here, and a failed parse is not reported.
        ColorUtility.TryParseHtmlString(rgb, out color);
        return color;
    }

    /// <summary>
    /// 自信のパネルの周囲を配列に戻す
    /// </summary>
    /// <returns>The around position.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="z">The z coordinate.</param>
    public static List<Vector2Int> GetAroundPos(int x, int z) {
        List<Vector2Int> pos = new List<Vector2Int>();
        // 奇数の倍数ならば偶数行数は異なるが
        // 行数をプラスマイナスすれば一致するので偶数行傾向で作っていく
        int size = 6; // 配列サイズ
        // Index i of the result is direction i. 0 is (x, z - 1) and 3 is (x, z + 1); 1 and 2 are
        // in column x + 1, and 4 and 5 in column x - 1. Example: (2,3) gives (2,2), (3,2), (3,3),
        // (2,4), (1,3), (1,2), and (3,3) gives (3,2), (4,3), (4,4), (3,4), (2,4), (2,3).
        int[] ax = { x, (x + 1), (x + 1), x, (x - 1), (x - 1) };
        int[] ay = null;

        // Even and odd columns differ only in the z of the four sideways neighbours. A negative
        // odd x has remainder -1 and so takes the odd layout. Cells outside the map, including
        // negative coordinates, are not filtered out.
        if (x % 2 == 0) {
            ay = new int[] { (z - 1), (z - 1), z, (z + 1), z, (z - 1) };
        } else {
            ay = new int[] { (z - 1), z, (z + 1), (z + 1), (z + 1), z };
        }
        for (int i = 0; i < size; i++) {
            pos.Add(new Vector2Int(ax[i], ay[i]));
        }
        return pos;
    }

    /// <summary>
    /// 周囲のポジションを重複なしで再帰的に取得
    /// </summary>
    /// <returns>The count.</returns>
    /// <param name="around">Around.</param>
    public static List<Vector2Int> AddAroundPosNoDuplicate(int x, int y, int count, List<Vector2Int> pos) {
        // p is the caller's own list, not a copy, so results accumulate in pos and the returned
        // list is that same object. A null pos throws at Contains.
        List<Vector2Int> p = pos;
        // count acts as a radius. 1 gives the six neighbours; 2 gives the 19 cells within two
        // steps, including the centre, because the centre neighbours each ring cell. A count of 0
        // or less still adds the ring. Every neighbour is recursed even if already listed, so the
        // number of calls grows about six-fold per extra count.
        foreach (Vector2Int i in GetAroundPos(x, y)) {
            if (!p.Contains(i)) p.Add(i);

            // Each neighbour recurses with one less count, and recursion stops once it reaches 0.
            if (count > 1) {
                AddAroundPosNoDuplicate(i.x, i.y, count - 1, p);
            }
        }
        return p;
    }

    /// <summary>
    /// 方向はXZの位置関係で求められる
    /// </summary>
    /// <returns>The to map direction by vector2.</returns>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    public static int GetToMapDirectionByVector2(Vector2Int from, Vector2Int to) {
        // Returns the GetAroundPos index whose cell equals to, which is the direction from from to
        // an adjacent cell. The y of each Vector2Int is the field z. A cell that is not adjacent,
        // including to equal to from, leaves GameConst.DIRECTION_NOT.
        int dir = GameConst.DIRECTION_NOT;
        // 周囲の座標から取得
        List<Vector2Int> around = GetAroundPos(from.x, from.y);
        // The six neighbours are distinct cells, so at most one index matches and the loop needs
        // no early exit.
        for (int i = 0; i < around.Count; i++) {
            if (around[i].x == to.x) {
                if (around[i].y == to.y) {
                    dir = i;
                }
            }
        }
        return dir;
    }

    /// <summary>
    /// 本当は要らないのだが、constructionAgentの求め方から求める。
    /// GetToCardinalDirectionでは小数との比較を行えないため
    /// 向きベクトルから方向を取得します
    /// </summary>
    /// <returns>The map direction by vector3.</returns>
    /// <param name="me">Me.</param>
    /// <param name="target">Target.</param>
    public static int GetToMapDirectionByVector3(Vector3 from, Vector3 to) {
        int dir = GameConst.DIRECTION_NOT; // エラーコードとして-1を返す
        // Unlike GetCardinalDirection, this splits the XZ plane into six 60-degree sectors with no
        // border codes. |z / x| >= √3 means the vector is within 30 degrees of the z axis, giving
        // 0 for +z or 3 for -z. Otherwise the signs of x and z choose 1, 2, 4 or 5.
        Vector3 vec = to - from;
        float div = 0;
        // A zero x would make the division undefined, so z alone decides. Equal points give a zero
        // vector and land on 3.
        if (vec.x == 0) {
            // XがＹの必要がある
            if (vec.z > 0) {
                dir = 0;
            } else {
                dir = 3;
            }
        } else {
            // XがＹの必要がある
            // z =（1/√3）× x に Dirが求める直線の角度
            div = vec.z / vec.x;
            // Example: vec (1, 0, 1) has div 1 < 1.732 with x and z non-negative, so 1. vec (1, 0,
            // 2) has div 2 >= 1.732 with z positive, so 0. Along +x the result is 1, and along -x
            // it is 5. For finite input one branch always matches.
            if (vec.z >= 0 && Mathf.Abs(div) >= Mathf.Sqrt(3)) {
                dir = 0;
            } else if (vec.x >= 0 && vec.z >= 0 && Mathf.Abs(div) < Mathf.Sqrt(3)) {
                dir = 1;
            } else if (vec.x >= 0 && vec.z < 0 && Mathf.Abs(div) < Mathf.Sqrt(3)) {
                dir = 2;
            } else if (vec.z < 0 && Mathf.Abs(div) >= Mathf.Sqrt(3)) {
                dir = 3;
            } else if (vec.x < 0 && vec.z < 0 && Mathf.Abs(div) < Mathf.Sqrt(3)) {
                dir = 4;
            } else if (vec.x < 0 && vec.z >= 0 && Mathf.Abs(div) < Mathf.Sqrt(3)) {
                dir = 5;
            }
        }
        return dir;
    }

    /// <summary>
    /// 方向はMaoChip(MapSoul0-5)のchildにTag(MapSoul)を追加する
    /// その値を取得し、0-5の値を取得する
    /// </summary>
    /// <returns>The to map direction by vector2.</returns>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    public static int GetToMapDirectionByMapChip(MapChip from, MapChip to) {
        // Uses the same neighbour search as GetToMapDirectionByVector2, with each chip's field x
        // and z. Chips that are not adjacent, or identical, give GameConst.DIRECTION_NOT.
        int dir = GameConst.DIRECTION_NOT;
        // 周囲の座標から取得
        List<Vector2Int> around = GetAroundPos(from.GetFieldPosX(), from.GetFieldPosZ());
        for (int i = 0; i < around.Count; i++) {
            if (around[i].x == to.GetFieldPosX()) {
                if (around[i].y == to.GetFieldPosZ()) {
                    dir = i;
                }
            }
        }
        return dir;
    }

    /// <summary>
    /// 種類と場所でいくつのコストがかかるか求める
    /// Normal3,infant3,Cavalry4,Monster(不使用),UI確認上のコストとする
    /// </summary>
    /// <returns>The move cost.</returns>
    /// <param name="branchOfArmy">Branch of army.</param>
    /// <param name="map">Map.</param>
    public static int GetMoveCost(int branchOfArmy, MapChip map) {
        // Any cell with altitude 0 or below costs 4, whatever its terrain or the branch. Above
        // that, the plain cost for the branch is set first. It is then replaced by the first
        // matching terrain rule, in this order: natural object 500-699; terrain 5, 9, 7; then
        // terrain 0 with natural object 100-199, 200-299 or 400-499.
        int cost = 4;
        if (map.GetAltitude() > 0) {
            // 0山型or山丘 1丘型　2高原 3川
            switch (branchOfArmy) {
                case GameConst.BRANCH_OF_ARMY_NOTHING:
                    cost = GameConst.MOVE_COST_PLAIN_NOTHING;
                    break;
                case GameConst.BRANCH_OF_ARMY_CAVALRY:
                    cost = GameConst.MOVE_COST_PLAIN_CAVALRY;
                    break;
                case GameConst.BRANCH_OF_ARMY_SPEAR:
                    cost = GameConst.MOVE_COST_PLAIN_SPEAR;
                    break;
                case GameConst.BRANCH_OF_ARMY_BOW:
                    cost = GameConst.MOVE_COST_PLAIN_BOW;
                    break;
                case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                    cost = GameConst.MOVE_COST_PLAIN_ARQUEBUS;
                    break;
                // Branches not listed use the NOTHING cost, here and in every rule below.
                default:
                    cost = GameConst.MOVE_COST_PLAIN_NOTHING;
                    break;
            }

            // The natural-object test runs before any terrain test, so an object in 500-699 sets
            // the MOVE_COST_FOREST values even on terrain 5, 9 or 7. Terrain 0 with an object in
            // 300-399 or below 100 keeps the plain cost. So does any terrain type not listed.
            if (map.GetNaturalObject() >= 500 && map.GetNaturalObject() < 700) {
                // Natural 500系 高原型1:山1.5 飛び道具、騎兵コスト増加
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        cost = GameConst.MOVE_COST_FOREST_NOTHING;
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        cost = GameConst.MOVE_COST_FOREST_CAVALRY;
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        cost = GameConst.MOVE_COST_FOREST_SPEAR;
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        cost = GameConst.MOVE_COST_FOREST_BOW;
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        cost = GameConst.MOVE_COST_FOREST_ARQUEBUS;
                        break;
                    default:
                        cost = GameConst.MOVE_COST_FOREST_NOTHING;
                        break;
                }
            } else if (map.GetTerrainType().Equals("5")) {
                // 高原型1:山1.5 飛び道具、騎兵コスト増加
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        cost = GameConst.MOVE_COST_RIVER_NOTHING;
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        cost = GameConst.MOVE_COST_RIVER_CAVALRY;
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        cost = GameConst.MOVE_COST_RIVER_SPEAR;
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        cost = GameConst.MOVE_COST_RIVER_BOW;
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        cost = GameConst.MOVE_COST_RIVER_ARQUEBUS;
                        break;
                    default:
                        cost = GameConst.MOVE_COST_RIVER_NOTHING;
                        break;
                }
            } else if (map.GetTerrainType().Equals("9")) {
                // 高原型2:1.5 drop,no change
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        // Terrain 9 uses literal costs instead of GameConst values: 10 for cavalry
                        // and 8 for every other branch, the default included.
                        cost = 8;
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        cost = 10;
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        cost = 8;
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        cost = 8;
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        cost = 8;
                        break;
                    default:
                        cost = 8;
                        break;
                }
            } else if (map.GetTerrainType().Equals("7")) {
                // 高原型2  1:2.5 pike:1.5
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        cost = GameConst.MOVE_COST_ROAD_NOTHING;
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        cost = GameConst.MOVE_COST_ROAD_CAVALRY;
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        cost = GameConst.MOVE_COST_ROAD_SPEAR;
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        cost = GameConst.MOVE_COST_ROAD_BOW;
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        cost = GameConst.MOVE_COST_ROAD_ARQUEBUS;
                        break;
                    default:
                        cost = GameConst.MOVE_COST_ROAD_NOTHING;
                        break;
                }
            } else if (map.GetTerrainType().Equals("0")
              && map.GetNaturalObject() >= 100 && map.GetNaturalObject() < 200) {
                // 1丘 高原型1 tall:1.5　pike high bow 1
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        cost = GameConst.MOVE_COST_GRASS_NOTHING;
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        cost = GameConst.MOVE_COST_GRASS_CAVALRY;
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        cost = GameConst.MOVE_COST_GRASS_SPEAR;
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        cost = GameConst.MOVE_COST_GRASS_BOW;
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        cost = GameConst.MOVE_COST_GRASS_ARQUEBUS;
                        break;
                    default:
                        cost = GameConst.MOVE_COST_GRASS_NOTHING;
                        break;
                }
            } else if (map.GetTerrainType().Equals("0")
              && map.GetNaturalObject() >= 200 && map.GetNaturalObject() < 300) {
                // 2丘 高原型2　tall:2.5　pike high bow 1:5
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        cost = GameConst.MOVE_COST_WASTELAND_NOTHING;
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        cost = GameConst.MOVE_COST_WASTELAND_CAVALRY;
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        cost = GameConst.MOVE_COST_WASTELAND_SPEAR;
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        cost = GameConst.MOVE_COST_WASTELAND_BOW;
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        cost = GameConst.MOVE_COST_WASTELAND_ARQUEBUS;
                        break;
                    default:
                        cost = GameConst.MOVE_COST_WASTELAND_NOTHING;
                        break;
                }
            } else if (map.GetTerrainType().Equals("0")
              && map.GetNaturalObject() >= 400 && map.GetNaturalObject() < 500) {
                // 1丘 高原型4　tall:1.5　pike high bow 1:5 cavalry:2.5
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        cost = GameConst.MOVE_COST_BUSH_NOTHING;
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        cost = GameConst.MOVE_COST_BUSH_CAVALRY;
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        cost = GameConst.MOVE_COST_BUSH_SPEAR;
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        cost = GameConst.MOVE_COST_BUSH_BOW;
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        cost = GameConst.MOVE_COST_BUSH_ARQUEBUS;
                        break;
                    default:
                        cost = GameConst.MOVE_COST_BUSH_NOTHING;
                        break;
                }
            }
        }

        // map must be non-null. Only its altitude, natural object and terrain type are read.
        return cost;
    }

    /// <summary>
    /// StringをFontTag付きで戻す
    /// </summary>
    /// <returns>The string with color tag.</returns>
    /// <param name="str">String.</param>
    /// <param name="color">Color.</param>
    public static string GetStringWithColorTag(string str, Color color) {
        // ToHtmlStringRGB gives six hex digits with no alpha and no '#', so Color.red produces
        // <color=#FF0000>text</color>. str is inserted as is, so any rich-text tags inside it stay
        // active.
        string hexColor = ColorUtility.ToHtmlStringRGB(color);
        return "<color=#" + hexColor + ">" + str + "</color>";
    }

    /// <summary>
    /// 明るくしたらどうなるねん
    /// </summary>
    /// <returns>The string with light color tag.</returns>
    /// <param name="str">String.</param>
    /// <param name="color">Color.</param>
    public static string GetStringWithLightColorTag(string str, Color color) {
        // 0.49019608 is 125/255, so each channel rises by 125 steps on the 0-255 scale, capped at
        // 1. Example: (1, 0, 0) becomes (1, 0.49, 0.49), written as #FF7D7D, and white stays
        // white. Alpha is dropped, as in GetStringWithColorTag.
        float brightRed = color.r + 0.49019608f;
        float brightGreen = color.g + 0.49019608f;
        float brightBlue = color.b + 0.49019608f;
        if (brightRed > 1.0f) {
            brightRed = 1.0f;
        }
        if (brightGreen > 1.0f) {
            brightGreen = 1.0f;
        }
        if (brightBlue > 1.0f) {
            brightBlue = 1.0f;
        }

        string hexColor = ColorUtility.ToHtmlStringRGB(new Color(brightRed, brightGreen, brightBlue));
        return "<color=#" + hexColor + ">" + str + "</color>";
    }

    /// <summary>
    /// 兵種objectを戻します
    /// </summary>
    /// <returns>The branch of army object.</returns>
    /// <param name="branchOfArmy">Branch of army.</param>
    public static GameObject GetBranchOfArmyObject(int branchOfArmy) {
        // Returns the prefab asset from a Resources folder, not a scene instance, so callers must
        // Instantiate it. Any branch not listed, NOTHING included, gets the spear prefab. A
        // missing asset gives null.
        GameObject modelObj = null;
        if (branchOfArmy == GameConst.BRANCH_OF_ARMY_SPEAR) {
            modelObj = (GameObject)Resources.Load("Prefabs/Unit/UnitSpearSoldier001");
        } else if (branchOfArmy == GameConst.BRANCH_OF_ARMY_CAVALRY) {
            modelObj = (GameObject)Resources.Load("Prefabs/Unit/UnitCavalrySoldier001");
        } else if (branchOfArmy == GameConst.BRANCH_OF_ARMY_BOW) {
            modelObj = (GameObject)Resources.Load("Prefabs/Unit/UnitBowSoldier001");
        } else if (branchOfArmy == GameConst.BRANCH_OF_ARMY_ARQUEBUS) {
            modelObj = (GameObject)Resources.Load("Prefabs/Unit/UnitArquebusSoldier001");
        } else {
            modelObj = (GameObject)Resources.Load("Prefabs/Unit/UnitSpearSoldier001"); // LowType
        }
        return modelObj;
    }

    /// <summary>
    /// 攻撃の呼称
    /// </summary>
    /// <returns>The attack type name.</returns>
    /// <param name="attackType">Attack type.</param>
    public static string GetAttackTypeName(int attackType) {
        string str;
        // Unknown attack types get the same label as ACTION_ATTACK_TYPE_NORMAL, so the result is
        // never null.
        switch (attackType) {
            case GameConst.ACTION_ATTACK_TYPE_NORMAL:
                str = "通常攻撃";
                break;
            case GameConst.ACTION_ATTACK_TYPE_ALLOUT:
                str = "総攻撃";
                break;
            case GameConst.ACTION_ATTACK_TYPE_CHARGE:
                str = "突撃";
                break;
            default:
                str = "通常攻撃";
                break;
        }
        return str;
    }

    /// <summary>
    /// マップ位置から正面を向いたの時の対面位置を戻す
    /// </summary>
    /// <returns>The opposite side.</returns>
    /// <param name="direction">Direction.</param>
    public static int GetOppositeSide(int direction) {
        // Adds GameConst.DIRECTION_BACK to direction using the single wrap in
        // GetCardinalByDirection, so direction should be 0-5.
        return GetCardinalByDirection(direction, GameConst.DIRECTION_BACK);
    }

    /// <summary>
    /// Cardinal値をAngleYに変換
    /// </summary>
    /// <returns>The cardinal by direction.</returns>
    /// <param name="front">正面を向いた方向 通常は0</param>
    /// <param name="direction">方向</param>
    public static int GetCardinalByDirection(int front, int direction) {
        // Only one wrap is applied, so the result is 0-5 only when the sum is 0-11, which holds
        // when both arguments are 0-5. Example: front 4 and direction 3 give 7, wrapped to 1.
        // Negative sums are returned unchanged.
        int cardinal = front + direction;
        if (cardinal >= 6) {
            cardinal -= 6;
        }
        return cardinal;
    }

    /// <summary>
    /// 進入コストから戻す
    /// </summary>
    /// <returns>The move cost.</returns>
    /// <param name="isEnemy">If set to <c>true</c> is enemy.</param>
    /// <param name="direction">Direction.</param>
    public static int[] GetMoveCostAroundHexSide(int faceToDirection, int modelNo, int branchOfArmy, bool isHex) {

        int[] costs = new int[6];
        // Structure costs are indexed relative to the facing, index 0 being the side in
        // faceToDirection.
        int[] costStructures = GetMoveCostAroundHexSideByStructure(modelNo, branchOfArmy, isHex);

        for (int i = 0; i < 6; i++) {
            // Relative side i lands on absolute side (faceToDirection + i) mod 6. Example: facing
            // 2, structure side 0 goes to costs[2] and side 5 to costs[1]. A faceToDirection
            // outside 0-5 can push an index outside the six-element array and throw
            // IndexOutOfRangeException.
            int direct = GetCardinalByDirection(faceToDirection, i);
            costs[direct] = costStructures[i];
        }

        return costs;
    }

    /// <summary>
    /// 兵種別の移動値配列を戻す
    /// </summary>
    /// <returns>The move cost around hex side by structure.</returns>
    /// <param name="modelNo">Model no.</param>
    /// <param name="branchOfArmy">Branch of army.</param>
    /// <param name="isHex">If set to <c>true</c> is hex.</param>
    public static int[] GetMoveCostAroundHexSideByStructure(int modelNo, int branchOfArmy, bool isHex) {
        int[] costs = new int[6];
        // Only model numbers 600-799 get a branch lookup. Every other model returns six zeros, the
        // default int values.
        if (modelNo >= 600 && modelNo < 800) {
            costs = GetMoveCostHexSideByBranchOfArmy(modelNo, branchOfArmy, isHex);
        }
        return costs;
    }

    /// <summary>
    /// 兵種別の移動値配列を戻す
    /// </summary>
    /// <returns>The move cost hex side by branch of army.</returns>
    /// <param name="modelNo">Model no.</param>
    /// <param name="branchOfArmy">Branch of army.</param>
    /// <param name="isHex">If set to <c>true</c> is hex.</param>
    public static int[] GetMoveCostHexSideByBranchOfArmy(int modelNo, int branchOfArmy, bool isHex) {
        // Returns a fixed pattern whatever the arguments: -1 on relative side 0 and 0 on the other
        // five. After rotation by GetMoveCostAroundHexSide, only the faced side differs.
        return new int[6] { -1, 0, 0, 0, 0, 0 };

    }
    /// <summary>
    /// Side costs keyed by model number, then by branch. NOTHING and SPEAR always share values, as
    /// do CAVALRY, BOW, ARQUEBUS and unknown branches. Every 10 in the first group appears as -1 in
    /// the second.
    /// </summary>
    public static int[] Bak_GetMoveCostHexSideByBranchOfArmy(int modelNo, int branchOfArmy, bool isHex) {
        int[] costs;
        // Only 702 depends on isHex: true marks only side 0, false marks sides 0 and 1. A model
        // not listed gets -1 on all six sides, unlike the all-zero default of
        // GetMoveCostAroundHexSideByStructure.
        switch (modelNo) {
            case 701:
                // 堀袋
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        costs = new int[6] { 10, 0, 0, 0, 0, 0 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        costs = new int[6] { 10, 0, 0, 0, 0, 0 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        costs = new int[6] { -1, 0, 0, 0, 0, 0 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        costs = new int[6] { -1, 0, 0, 0, 0, 0 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        costs = new int[6] { -1, 0, 0, 0, 0, 0 };
                        break;
                    default:
                        costs = new int[6] { -1, 0, 0, 0, 0, 0 };
                        break;
                }
                break;
            case 702:
                // 土塁袋
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        if (isHex) {
                            costs = new int[6] { 10, 0, 0, 0, 0, 0 };
                        } else {
                            costs = new int[6] { 10, 10, 0, 0, 0, 0 };
                        }
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        if (isHex) {
                            costs = new int[6] { 10, 0, 0, 0, 0, 0 };
                        } else {
                            costs = new int[6] { 10, 10, 0, 0, 0, 0 };
                        }
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        if (isHex) {
                            costs = new int[6] { -1, 0, 0, 0, 0, 0 };
                        } else {
                            costs = new int[6] { -1, -1, 0, 0, 0, 0 };
                        }
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        if (isHex) {
                            costs = new int[6] { -1, 0, 0, 0, 0, 0 };
                        } else {
                            costs = new int[6] { -1, -1, 0, 0, 0, 0 };
                        }
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        if (isHex) {
                            costs = new int[6] { -1, 0, 0, 0, 0, 0 };
                        } else {
                            costs = new int[6] { -1, -1, 0, 0, 0, 0 };
                        }
                        break;
                    default:
                        if (isHex) {
                            costs = new int[6] { -1, 0, 0, 0, 0, 0 };
                        } else {
                            costs = new int[6] { -1, -1, 0, 0, 0, 0 };
                        }
                        break;
                }
                break;
            case 703:
                // 柵袋
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        costs = new int[6] { 10, 10, 0, 0, 0, 10 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        costs = new int[6] { 10, 10, 0, 0, 0, 10 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        costs = new int[6] { -1, -1, 0, 0, 0, -1 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        costs = new int[6] { -1, -1, 0, 0, 0, -1 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        costs = new int[6] { -1, -1, 0, 0, 0, -1 };
                        break;
                    default:
                        costs = new int[6] { -1, -1, 0, 0, 0, -1 };
                        break;
                }
                break;

            // 602 leaves side 0 at 0 and marks sides 1 and 5, the two sides next to it.
            case 602:
                // 壁柱
                switch (branchOfArmy) {
                    case GameConst.BRANCH_OF_ARMY_NOTHING:
                        costs = new int[6] { 0, 10, 0, 0, 0, 10 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_SPEAR:
                        costs = new int[6] { 0, 10, 0, 0, 0, 10 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_CAVALRY:
                        costs = new int[6] { 0, -1, 0, 0, 0, -1 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_BOW:
                        costs = new int[6] { 0, -1, 0, 0, 0, -1 };
                        break;
                    case GameConst.BRANCH_OF_ARMY_ARQUEBUS:
                        costs = new int[6] { 0, -1, 0, 0, 0, -1 };
                        break;
                    default:
                        costs = new int[6] { 0, -1, 0, 0, 0, -1 };
                        break;
                }
                break;

            default:
                costs = new int[6] { -1, -1, -1, -1, -1, -1 };
                break;
        }
        return costs;
    }

    /// <summary>
    /// Directionから角度を求める
    /// </summary>
    /// <returns>The angle from cardinal.</returns>
    /// <param name="direction">Direction.</param>
    public static float GetAngleFromCardinal(int direction) {
        // The int product becomes a float. 0-5 give 0-300; larger or negative values are not
        // wrapped, so 6 gives 360 and -1 gives -60.
        return direction * 60;
    }

    /// <summary>
    /// 方向をCardinalDirection表で確認
    /// </summary>
    /// <returns>The cardinal direction.</returns>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    public static int GetCardinalDirection(Vector3 from, Vector3 to) {
        // Maps the XZ direction from from to to onto codes. Angles within 0.5 degrees of 30, 90,
        // 150, -150, -90 or -30 give the GameConst border codes. The 59-degree gaps between them
        // give sectors 0-5, with 0 centred on +z and counting clockwise. Example: (1, 0, 1) is 45
        // degrees, sector 1; (1, 0, 0) is exactly 90, CARDINAL_DIRECTION_E.
        int direction = 0;
        from.y = 0;
        to.y = 0; // 発生元と対象位置が違うとエラーが出るのでY軸をスルーさせる

        // Coincident points give a zero vector, for which Vector3.Angle returns 0, so the
        // direction is 0.
        float angle = GetAngleWithNorthAsZero(from, to);
        if (angle > -29.5 && angle < 29.5) {
            direction = 0;
        } else if (angle >= 29.5 && angle <= 30.5) {
            direction = GameConst.CARDINAL_DIRECTION_NNE;
        } else if (angle > 30.5 && angle < 89.5) {
            direction = 1;
        } else if (angle >= 89.5 && angle <= 90.5) {
            direction = GameConst.CARDINAL_DIRECTION_E;
        } else if (angle > 90.5 && angle < 149.5) {
            direction = 2;
        } else if (angle >= 149.5 && angle <= 150.5) {
            direction = GameConst.CARDINAL_DIRECTION_SSE;
        } else if (angle > 150.5 || angle < -150.5) {
            // Both 180 and angles below -150.5 land here, since GetAngleWithNorthAsZero returns
            // values from just above -180 up to 180.
            direction = 3;
        } else if (angle >= -150.5 && angle <= -149.5) {
            direction = GameConst.CARDINAL_DIRECTION_SSW;
        } else if (angle > -150.5 && angle < -90.5) {// -90度付近は-540=>180へと補正を指定しないと誤判定する
            direction = 4;
        } else if (angle >= -90.5 && angle <= -89.5) {
            direction = GameConst.CARDINAL_DIRECTION_W;
        } else if (angle > -89.5 && angle < -30.5) {
            direction = 5;
        } else if (angle >= -30.5 && angle <= -29.5) {
            direction = GameConst.CARDINAL_DIRECTION_NNW;
        }
        return direction;
    }

    /// <summary>
    /// meから見てtargetが北方向を０として左回りなら-値右回りなら＋値の角度を戻す
    /// </summary>
    /// <returns>The angle with noth as zero.</returns>
    /// <param name="me">Me.</param>
    /// <param name="target">Target.</param>
    public static float GetAngleWithNorthAsZero(Vector3 me, Vector3 target) {

        // Vector3.Angle gives an unsigned 0-180 against +Z, and a negative x offset flips the
        // sign. East is +90, west is -90 and due south is +180; -180 is never produced. Example:
        // me at the origin and target (-1, 0, 1) gives 45, turned into -45.
        Vector3 north = new Vector3(0, 0, 1);

        // 高さは無視する
        me.y = 0;
        target.y = 0;

        // x方向が同じくしておく
        float vecX = target.x - me.x;

        // 差分を求める
        Vector3 vec = target - me;

        // meから見てtargetがどのくらい回転しているか求める
        // 北を0として0-180,-180-0の値を戻す
        float angle = Vector3.Angle(north, vec);

        // X方向が負なら負の方向に回転しているとする
        if (vecX < 0) {
            // A target with x offset 0 keeps a non-negative angle, so due north gives 0 and due
            // south gives 180.
            angle = -angle;
        }
        return angle;
    }

    /// <summary>
    /// HexSideの優先度をとりだす
    /// </summary>
    /// <returns>HexSidePriority.</returns>
    /// <param name="me">Me.</param>
    /// <param name="target">Target.</param>
    public static List<int> GetHexSidePriority(Vector3 me, Vector3 target) {
        // Orders the six sides of the hex at target. The side facing me comes first, then its two
        // neighbouring sides alternate outward, nearer first, ending with the opposite side. Both
        // toward and angle are measured from target toward me.
        List<int> priority = new List<int>();
        // 対象から見て求める
        int toward = GetCardinalDirection(target, me);
        // y is cleared only on these copies. The caller's vectors are unchanged because Vector3 is
        // a struct.
        me.y = 0;
        target.y = 0;
        // meから見てtargetがどのくらい回転しているか求める
        float angle = GetAngleWithNorthAsZero(target, me);
        // The random value breaks ties on the two-digit border codes and at exact sector angles.
        int rnd = GetRandomInt(0, 1);

        // Sector codes use the angle to choose which neighbouring side comes second; rnd decides
        // only at exactly 60, 120, 180, -120 or -60. Border codes let rnd pick between the
        // orderings of the two sectors they separate. A toward value that matches no case leaves
        // the list empty. rnd is drawn on every call, so the global generator advances even when
        // no tie occurs.
        switch (toward) {
            case 0:
                // Example: target at the origin and me at (1, 0, 2) gives about 26.6 degrees,
                // sector 0 with a positive angle, so the first list. An angle of exactly 0 takes
                // the second list without using rnd.
                if (angle > 0) {
                    priority = new List<int> { 0, 1, 5, 2, 4, 3 };
                } else {
                    priority = new List<int> { 0, 5, 1, 4, 2, 3 };
                }
                break;
            case GameConst.CARDINAL_DIRECTION_NNE:
                if (rnd == 0) {
                    priority = new List<int> { 0, 1, 5, 2, 4, 3 };
                } else {
                    priority = new List<int> { 1, 0, 2, 5, 3, 4 };
                }
                break;
            case 1:
                if (angle < 60f || (angle == 60f && rnd == 0)) {
                    priority = new List<int> { 1, 0, 2, 5, 3, 4 };
                }
                if (angle > 60f || (angle == 60f && rnd == 1)) {
                    priority = new List<int> { 1, 2, 0, 3, 5, 4 };
                }
                break;
            case GameConst.CARDINAL_DIRECTION_E:
                if (rnd == 0) {
                    priority = new List<int> { 1, 2, 0, 3, 5, 4 };
                } else {
                    priority = new List<int> { 2, 1, 3, 0, 4, 5 };
                }
                break;
            case 2:
                if (angle < 120f || (angle == 120f && rnd == 0)) {
                    priority = new List<int> { 2, 1, 3, 0, 4, 5 };
                }
                if (angle > 120f || (angle == 120f && rnd == 1)) {
                    priority = new List<int> { 2, 3, 1, 4, 0, 5 };
                }
                break;
            case GameConst.CARDINAL_DIRECTION_SSE:
                if (rnd == 0) {
                    priority = new List<int> { 2, 3, 1, 4, 0, 5 };
                } else {
                    priority = new List<int> { 3, 2, 4, 1, 5, 0 };
                }
                break;
            case 3:
                // Sector 3 spans ±180. Positive angles (east of south) take one ordering, negative
                // angles (west of south) the other, and exactly 180 is the tie settled by rnd.
                if ((angle > 0 && angle < 180) || (angle == 180f && rnd == 0)) {
                    priority = new List<int> { 3, 2, 4, 1, 5, 0 };
                }
                if (angle < 0 || (angle == 180f && rnd == 1)) {
                    priority = new List<int> { 3, 4, 2, 5, 1, 0 };
                }
                break;
            case GameConst.CARDINAL_DIRECTION_SSW:
                if (rnd == 0) {
                    priority = new List<int> { 3, 4, 2, 5, 1, 0 };
                } else {
                    priority = new List<int> { 4, 3, 5, 2, 0, 1 };
                }
                break;
            case 4:
                if (angle < -120f || (angle == -120f && rnd == 0)) {
                    priority = new List<int> { 4, 3, 5, 2, 0, 1 };
                }
                if (angle > -120f || (angle == -120f && rnd == 1)) {
                    priority = new List<int> { 4, 5, 3, 0, 2, 1 };
                }
                break;
            case GameConst.CARDINAL_DIRECTION_W:
                if (rnd == 0) {
                    priority = new List<int> { 4, 5, 3, 0, 2, 1 };
                } else {
                    priority = new List<int> { 5, 4, 0, 3, 1, 2 };
                }
                break;
            case 5:
                if (angle < -60f || (angle == -60f && rnd == 0)) {
                    priority = new List<int> { 5, 4, 0, 3, 1, 2 };
                }
                if (angle > -60f || (angle == -60f && rnd == 1)) {
                    priority = new List<int> { 5, 0, 4, 1, 3, 2 };
                }
                break;
            case GameConst.CARDINAL_DIRECTION_NNW:
                if (rnd == 0) {
                    priority = new List<int> { 5, 0, 4, 1, 3, 2 };
                } else {
                    priority = new List<int> { 0, 5, 1, 4, 2, 3 };
                }
                break;
        }
        return priority;
    }

    /// <summary>
    /// AuraoundHexSideのシフトうを求める
    /// </summary>
    /// <returns>The shift hex side by direction.</returns>
    /// <param name="direction">Direction.</param>
    public static Vector3 GetShiftHexSideByDirection(int direction) {
        // AuraoundHexSideは中心値から距離2.525の距離にいる計算となる
        // 降幅2.525　半径３　高さ2.925
        float x = 0;
        // Offsets from the hex centre to each side marker in the XZ plane. y is always 0, and
        // codes outside 0-5 give the zero vector. Sides 0 and 3 lie 2.525 from the centre on the z
        // axis. Sides 1 (+x, -z), 2 (+x, +z), 4 (-x, +z) and 5 (-x, -z) combine the x and z values
        // worked out below and lie about 5.50 from the centre.
        float y = 0;
        float z = 0;

        // 2.525 * cos(30) + => 2.18646801185 x
        // 2.525 / sin(30) => 5.05 z
        // 通常5.05の値だが円として計算することで値が増えてくる 

        switch (direction) {
            case 0:
                // 0である正方向は上BLUE
                z = 2.525f;
                break;
            case 1:
                // 1であるのでRED
                x = 2.525f * Mathf.Cos(30f * Mathf.Deg2Rad);
                z = -(2.525f / Mathf.Sin(30f * Mathf.Deg2Rad)); // arccos(2.525 / ((2√3)/3))
                break;
            case 2:
                // 2であるのでCYAN
                x = 2.525f * Mathf.Cos(30f * Mathf.Deg2Rad);
                z = 2.525f / Mathf.Sin(30f * Mathf.Deg2Rad);
                break;
            case 3:
                // 3であるので下方向からはGREEN
                z = -2.525f;
                break;
            case 4:
                // 4であるのでYELLOW
                x = -2.525f * Mathf.Cos(30f * Mathf.Deg2Rad);
                z = 2.525f / Mathf.Sin(30f * Mathf.Deg2Rad);
                break;
            case 5:
                // 5であるのでMAGENTA
                x = -2.525f * Mathf.Cos(30f * Mathf.Deg2Rad);
                z = -(2.525f / Mathf.Sin(30f * Mathf.Deg2Rad));
                break;
            default:
                break;
        }
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// 該当位置を方向別に戻す
    /// </summary>
    /// <returns>The to around pos by vector2int.</returns>
    /// <param name="x">If set to <c>true</c> x.</param>
    /// <param name="z">If set to <c>true</c> z.</param>
    /// <param name="direction">Direction.</param>
    public static Vector2Int GetPosToDirection(int x, int z, int direction) {
        Vector2Int pos = new Vector2Int(-1, -1);
        // Returns the neighbour of (x, z) in the given direction, in GetAroundPos order, so
        // direction 0 is (x, z - 1). direction must be 0-5; any other value makes the list indexer
        // throw ArgumentOutOfRangeException.
        List<Vector2Int> arr = GetAroundPos(x, z);

        return arr[direction];
    }
}
