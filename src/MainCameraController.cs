/*
 * Moves the camera with the mouse: the wheel zooms along the view direction, left-drag pans, and
 * wheel-button drag orbits around a point hit by a ray from the screen center. LateUpdate runs the
 * mouse handling only when the pointer is off UI. SetMouseVariables holds the drag state that the
 * button branches set and that DragMouse reads each frame. Pan speed grows with the distance to
 * the rotation center and is recomputed after each zoom or reset, and panning is kept inside fixed
 * X, Y and Z bounds.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MainCameraController : MonoBehaviour
{
    //カメラの位置
    private Vector3 _initPosition = new Vector3(60, 125, -195);
    //カメラの向き
    private Quaternion _initRotation = Quaternion.Euler(40, 0, 0);

    //カメラ移動スピード
    private float _moveSpeed = 10f;
    //カメラ移動スピードの分母（この値を固定にすると全体的な移動スピードに影響するため別変数とした）
    private float MOVE_SPEED_DENOMINATOR = 150f;

    //視点移動スピード
    private float _rotateSpeed = 5f;

    //カメラの移動制限
    //X軸    
    private const float MIN_CAMERA_X = -800f;
    private const float MAX_CAMERA_X = 800f;
    //Z軸    
    private const float MIN_CAMERA_Z = -800f;
    private const float MAX_CAMERA_Z = 800f;
    //Y軸    
    private const float MIN_CAMERA_Y = -800f;
    private const float MAX_CAMERA_Y = 1000f;


    //カメラの回転の中心
    private Vector3 _rotateCenter = new Vector3(0,0,0);
    /// <summary>
    /// This is the resting rotation center; it is the origin, so ReSettingMoveSpeed measures from
    /// the origin whenever no wheel drag is active.
    /// </summary>
    private Vector3 ROTATE_CENTER_INIT = new Vector3(0,0,0);

    //マウス管理用
    private Vector3 _preMousePos;
    private bool _isMouseLeftButtonDown;
    private bool _isMouseWheelButtonDown;

    // 拡大縮小スピード
    private const float WHEEL_SPEED = 30f;


    // Start is called before the first frame update
    void Start()
    {
        //カメラの位置と向きを初期化
        PositionReset();

        // Clears both drag flags so no pan or orbit starts until a button is pressed.
        SetMouseVariables(false, Vector3.zero, false, ROTATE_CENTER_INIT);

        //カメラの位置が変わったため移動スピードも再計算
        ReSettingMoveSpeed();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        //カーソルがUIの上にはない場合動作
        if(!EventSystem.current.IsPointerOverGameObject())
        {
            MouseAction();
        }

        // Release is checked even when the pointer is over UI, so a drag that ends over a UI
        // element still stops.
        if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(2))
        {
            SetMouseVariables(false, Vector3.zero, false, ROTATE_CENTER_INIT);

        }
    }

    //マウス処理
    private void MouseAction()
    {
        //スクロールホイールの動き取得
        float wheelDelta = Input.GetAxis("Mouse ScrollWheel");

        //スクロールホイールの前後で場合分け
        if (IsChangeScale(this.transform.position, wheelDelta))
        {
            // A positive delta moves along the forward axis; example: a delta of 0.1 moves 0.1 ×
            // 30 = 3 units forward.
            this.transform.position += this.transform.forward * wheelDelta * WHEEL_SPEED;
            //カメラの位置が変わったため移動スピードも再計算
            ReSettingMoveSpeed();
        }
        // 左クリックを押した時
        if (Input.GetMouseButtonDown(0))
        {
            SetMouseVariables(true, Input.mousePosition, false, ROTATE_CENTER_INIT);
        }
        // 左クリックを離した時
        else if (Input.GetMouseButtonUp(0))
        {
            SetMouseVariables(false, Vector3.zero, false, ROTATE_CENTER_INIT);
        }
        // スクロールホイールをクリックした時
        else if (Input.GetMouseButtonDown(2))
        {
            Vector3 targetPoint = GetHitTargetPoint();

            // Vector3.zero stands for no ray hit, so a hit exactly at the origin is also replaced
            // by the field center.
            if(targetPoint == Vector3.zero){
                //フィールドの中心位置を回転中心とする
                targetPoint = GameObject.Find("FieldManager").GetComponent<FieldManager>().GetFieldCenterPosition();
            }

            SetMouseVariables(false, Vector3.zero, true, targetPoint);
        }
        // スクロールホイールのクリックを離した時
        else if (Input.GetMouseButtonUp(2))
        {
            SetMouseVariables(false, Vector3.zero, false, ROTATE_CENTER_INIT);
        }

        // Runs every frame the pointer is off UI, so a held drag keeps following the mouse.
        DragMouse(Input.mousePosition);
    }

    public void SetMouseVariables(bool isMouseLeftButtonDown, Vector3 preMousePos, bool isMouseWheelButtonDown, Vector3 rotateCenter){
        _isMouseLeftButtonDown = isMouseLeftButtonDown;
        _preMousePos = preMousePos;
        _isMouseWheelButtonDown = isMouseWheelButtonDown;
        _rotateCenter = rotateCenter;
    }

    /**
     *  カメラの移動制限
     *  X -800 ~ 800 , Y -800 ~ 1000, Z -800 ~ 800 
     **/
    private bool IsChangeScale(Vector3 position, float delta){
        // Zoom is refused only when the camera is already past a Y bound and the delta would carry
        // it further. Example: at Y -805 a delta of +0.1 is refused, and at Y 1005 a delta of -0.1
        // is refused.
        bool flag = true;
        if(position.y < MIN_CAMERA_Y && delta > 0){
            flag = false;
        }
        if(position.y > MAX_CAMERA_Y && delta < 0){
            flag = false;
        }
        return flag;
    }

    /** 
     *  カメラの移動
     *  左クリックを押した際にマウスを動かす方向に移動させる
     **/
    private void DragMouse(Vector3 mousePos)
    {
        if (_isMouseLeftButtonDown)
        {
            DragMouseLeftButton(mousePos);
        }
        else if (_isMouseWheelButtonDown)
        {
            DragMouseWheelButton();
        }
    }
    private void DragMouseLeftButton(Vector3 mousePos){
        float x = mousePos.x - _preMousePos.x;
        float y = mousePos.y - _preMousePos.y;
        Vector3 movement = new Vector3(x, y, 0);

        // Tiny deltas are skipped and _preMousePos is left as it was, so slow motion adds up until
        // it passes the threshold.
        if (movement.magnitude >= 0.00001f)
        {
            if (Input.GetMouseButton(0))
            {
                Vector3 preCameraPos = this.transform.position;

                // カメラの移動
                this.transform.Translate(-movement * Time.deltaTime * _moveSpeed); // *時間で移動スピード速く

                //座標範囲内に入っていない場合は元に座標に戻す
                if (!IsWithinXYZRange(this.transform.position) && IsWithinXYZRange(preCameraPos))
                {
                    // A move that leaves the range is undone as a whole rather than clamped, so the
                    // camera stops at the last valid spot. From outside the range it pans freely.
                    this.transform.position = preCameraPos;
                }
            }

            // 前フレームの位置情報を更新
            _preMousePos = mousePos;
        }
    }
    private bool IsWithinXYZRange(Vector3 position){
        
        bool flag = true;
        //座標X
        if(position.x < MIN_CAMERA_X || position.x > MAX_CAMERA_X){
            flag = false;
        }
        //座標Y
        if(position.y < MIN_CAMERA_Y || position.y > MAX_CAMERA_Y){
            flag = false;
        }
        //座標Z
        if(position.z < MIN_CAMERA_Z || position.z > MAX_CAMERA_Z){
            flag = false;
        }
        return flag;
    }

    private void DragMouseWheelButton(){
        float rotX = Input.GetAxis("Mouse X") * _rotateSpeed;
        float rotY = Input.GetAxis("Mouse Y") * _rotateSpeed;
        var movement = new Vector3(rotX, rotY, 0);

        //対象を軸上に回転
        this.transform.RotateAround(GetRotateCenter(), new Vector3(0f, 1f, 0f), movement.x);

        float rX = movement.y;
        // The tilt direction about world X is reversed when the camera's Z is at or below the
        // center's Z.
        if(this.transform.position.z <= GetRotateCenter().z){
             rX = -movement.y;
        }
        this.transform.RotateAround(GetRotateCenter(), new Vector3(1f, 0f, 0f), rX);

        // Zeroing the Z angle after both RotateAround calls removes any roll they introduce.
        this.transform.rotation = Quaternion.Euler(this.transform.eulerAngles.x, this.transform.eulerAngles.y, 0f);
    }

    /*
     * カメラの位置と向きをデフォルトの位置に戻す
     */
    public void PositionReset()
    {
        // カメラの向きを戻す
        this.transform.position = _initPosition;
        this.transform.rotation = _initRotation;
        // Speed is recomputed right after the position changes, using whatever rotation center is
        // stored at that moment.
        ReSettingMoveSpeed();
        _isMouseLeftButtonDown = false;
        _isMouseWheelButtonDown = false;
    }

    /*
     * カメラの初期ポジションをセットする
     */
    public void SetInitPosition(Vector3 position)
    {
        _initPosition = position;
    }

    /*
     * カメラの初期ポジションをマップサイズから設定してセットする
     */
    public void SetDefaultPositionByMapSize(int maxPosX, int maxPosZ)
    {
        // The starting values are overwritten below. Example: maxPosX 100 and maxPosZ 100 give x
        // 217.5, y 435 × 0.18 + 110 = 188.3, and z -282.75 - 100 = -382.75.
        Vector3 cp = new Vector3(60, 125, -195);
        // カメラ初期位置
        cp.x = (maxPosX * 4.35f) * 1 / 2;
        cp.y = (maxPosZ * 4.35f) * 0.18f + 110;
        cp.z = - (maxPosX * 4.35f) * 0.65f - 100 ;

        SetInitPosition(cp);
        // PositionReset applies the new initial position at once.
        PositionReset();
    }

    /**
     *  カメラの回転中心位置を取得する
     **/
    private Vector3 GetRotateCenter(){
        return _rotateCenter;
    }

    /**
     *  レイを飛ばして当たった先の位置を取得する
     **/
    private Vector3 GetHitTargetPoint(){
        Vector3 hitPoint = Vector3.zero;

        // Viewport point (0.5, 0.5) is the center of the main camera's view.
        Ray ray = Camera.main.ViewportPointToRay(new Vector2(0.5f, 0.5f));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit)) { 
            hitPoint = hit.point;
        } 

        return hitPoint;
    }

    /*
     * カメラの位置と対象物の距離から移動スピードを再計算する
     * （カメラの位置が離れているほど2点間の移動スピードが大きくなる）
     */
    private void ReSettingMoveSpeed()
    {
        // Example: 300 units from the center gives a speed of 300 / 150 = 2.
        float distance = Vector3.Distance(this.transform.position, GetRotateCenter());
        _moveSpeed = distance / MOVE_SPEED_DENOMINATOR;
    }

    public void SetPosition(Vector3 pos){
        this.transform.position = pos;
    }

}
