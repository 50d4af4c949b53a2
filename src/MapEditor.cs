/*
 * Runs an in-scene level editor for ball maps. Each frame, Update sends input either to placing
 * one held ball or to selection and shortcut keys, and the UI button handlers edit the GameMap
 * that the editor creates or loads. Every edit that changes balls first pushes a map snapshot onto
 * a capped undo list, sets the dirty flag that Update mirrors onto the dirty sign, and refreshes
 * the colour-count label against the level table. Creating or loading a map goes through a name
 * prompt whose text must parse as a ushort level ID that exists in the static level data.
 * Selection lives on each Ball's mSelected flag, which delete and change-colour then read, and the
 * box-selection state is shared by Update and OnRenderObject.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine.EventSystems;
using StaticData;
using StaticData.Data;

public class MapEditor : MonoBehaviour {
    /// <summary>
    /// Null means no map is open; in that state Update only reacts to the Open shortcut and every
    /// button handler returns early.
    /// </summary>
    private GameMap mMap;
    /// <summary>
    /// Set by every edit and by creating a map, and cleared by saving and loading; Update copies it
    /// onto m_DirtySign.
    /// </summary>
    private bool mDirty;

    public GameObject m_DirtySign;

    public Text m_CurMapName;
    public Text m_CurColorCount;      // 当前颜色数量

    /// <summary>
    /// The dropdown's value is cast straight to EBallType, so the option order built in Start must
    /// match the enum order.
    /// </summary>
    public Dropdown m_BallTypeDropdown;
    public Dropdown m_ColorTypeDropdown;

    /// <summary>
    /// Becomes true only once a held mouse drag moves more than 5 pixels; OnRenderObject draws the
    /// rectangle only while it is true.
    /// </summary>
    private bool mBoxSelecting;
    /// <summary>
    /// Kept in screen pixels, the same space as Input.mousePosition, so the box test and the drawn
    /// rectangle compare like with like.
    /// </summary>
    private Vector3 mMouseDownPos = Vector3.zero;
    private bool mMouseDown;

    public GameObject m_ShiftToUnselectTip;

    /// <summary>
    /// Non-null means placement mode: Update then skips selection and shortcuts until the ball is
    /// dropped or cancelled.
    /// </summary>
    private GameObject mHoldingNewBall;

    // 当前关卡数据
    private ushort mCurLevelID;
    /// <summary>
    /// UpdateColorCount reads this, so the create and load callbacks assign it before calling
    /// CreateEmptyMap.
    /// </summary>
    private LevelData mCurLevelData;      // 当前关卡数据表数据

    private Material mat;

    // 操作快照
    private List<MapSnapshot> mSnapshotList = new List<MapSnapshot>();

    // Use this for initialization
    void Start() {
        // Loaded before anything else because the create and load prompts look up mLevelDataMap.
        StaticDataMgr.mInstance.LoadData();
        m_CurMapName.text = "未打开关卡";
        m_CurColorCount.text = string.Empty;
        m_ShiftToUnselectTip.SetActive(false);

        // Options are added in the order that lets (EBallType)value select the matching ball type.
        m_BallTypeDropdown.ClearOptions();
        List<Dropdown.OptionData> optData = new List<Dropdown.OptionData>();
        optData.Add(new Dropdown.OptionData("彩球"));
        optData.Add(new Dropdown.OptionData("冰球"));
        optData.Add(new Dropdown.OptionData("石头"));
        optData.Add(new Dropdown.OptionData("炸弹"));
        optData.Add(new Dropdown.OptionData("冰炸弹"));
        optData.Add(new Dropdown.OptionData("分裂"));
        optData.Add(new Dropdown.OptionData("变色"));
        m_BallTypeDropdown.AddOptions(optData);

        m_ColorTypeDropdown.ClearOptions();
        List<Dropdown.OptionData> optData2 = new List<Dropdown.OptionData>();
        // The loop index is both the option index and the EColorType value, so
        // (EColorType)m_ColorTypeDropdown.value maps back to the shown colour.
        for (int i = 0; i < 11; ++i) {
            string name = ((EColorType)i).ToString();
            Sprite sprite = Ball.GetBallSprite((EColorType)i);
            optData2.Add(new Dropdown.OptionData(name, sprite));
        }
        m_ColorTypeDropdown.AddOptions(optData2);
    }

    // Update is called once per frame
    void Update() {
        // SetActive is called only when the state differs, not every frame.
        if (m_DirtySign.activeInHierarchy != mDirty) {
            m_DirtySign.SetActive(mDirty);
        }

        if (mMap != null) {
            if (mHoldingNewBall != null) {
                // 手上拿着新球， 更新位置，鼠标放开时确定放在哪里
                UpdateInputForSingleCreation();
            } else {
                // 当前有选择的相关操作
                UpdateInputForSelection();

                // 快捷键
                UpdateForShortcutKey();
            }
        } else {
            if (Input.GetButtonUp("Open")) {
                OnLoadMapBtn();
            }
        }
    }

    private void UpdateInputForSelection() {
        // Presses over UI elements are ignored, so clicking an editor button does not also start a
        // selection.
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()) {
            mMouseDown = true;
            mMouseDownPos = Input.mousePosition;
            mBoxSelecting = false;   //(可能会在框选的过程中释放按钮，有可能造成框选解除的bug， 若一定时间不移动， 说明是单点选中 马上进行重置）
        } else if (Input.GetMouseButtonUp(0) && mMouseDown) {
            mMouseDown = false;

            // Only balls strictly inside the rectangle change; with Shift held they are
            // deselected, otherwise selected, and balls outside keep their state, so repeated
            // boxes add to the selection. For example, a press at (100,100) released at (40,200)
            // tests x in 40..100 and y in 100..200.
            if (mBoxSelecting) {
                foreach (KeyValuePair<string, Ball> kvp in mMap.mBallDic) {
                    // 判断此球的屏幕坐标是否在范围内
                    Vector3 ballScreenPos = Camera.main.WorldToScreenPoint(kvp.Value.transform.position);
                    if (ballScreenPos.x > Mathf.Min(mMouseDownPos.x, Input.mousePosition.x) &&
                        ballScreenPos.x < Mathf.Max(mMouseDownPos.x, Input.mousePosition.x) &&
                        ballScreenPos.y > Mathf.Min(mMouseDownPos.y, Input.mousePosition.y) &&
                        ballScreenPos.y < Mathf.Max(mMouseDownPos.y, Input.mousePosition.y)) {
                        if (Input.GetButton("Shift")) {
                            kvp.Value.mSelected = false;
                        } else {
                            kvp.Value.mSelected = true;
                        }
                    }
                }
            } else {
                // 单击
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // A short press without dragging counts as a click and toggles the one ball hit
                // within 100 units, so clicking a selected ball deselects it.
                if (Physics.Raycast(ray, out hit, 100)) {
                    Ball ballObj = hit.collider.gameObject.GetComponent<Ball>();
                    if (ballObj != null) {
                        ballObj.mSelected = !ballObj.mSelected;
                    }
                }
            }

            mBoxSelecting = false;
            m_ShiftToUnselectTip.SetActive(false);
        } else if (mMouseDown) {
            // The 5-pixel threshold keeps small hand jitter during a click from turning into a box
            // selection.
            if ((Input.mousePosition - mMouseDownPos).magnitude > 5 && !mBoxSelecting) {
                mBoxSelecting = true;
                m_ShiftToUnselectTip.SetActive(true);
            }
        }
    }

    private void UpdateInputForSingleCreation() {
        // 位置
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // ScreenToWorldPoint is given the mouse position with z of 0, so the depth is overwritten
        // with a fixed value for the held ball.
        pos.z = -0.1f;
        mHoldingNewBall.transform.position = pos;

        // 确定位置且不在已有球上
        if (Input.GetMouseButtonDown(0)) {
            Vector3 temppos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The ball is placed only when the point maps to a slot id and that slot has no ball;
            // otherwise the click still drops the held ball without adding anything.
            string ballid = mMap.GetBallIDByPosition(temppos);
            if (ballid != string.Empty && mMap.GetBall(ballid) == null) {
                // 记录快照
                SaveSnapshot();

                // The slot id is "layer_phase_index"; int.Parse throws if GetBallIDByPosition
                // ever returns another shape.
                string[] split = ballid.Split("_".ToCharArray());
                int layer = int.Parse(split[0]);
                int phase = int.Parse(split[1]);
                int index = int.Parse(split[2]);

                // The type comes from the held ball, which was set from the dropdowns when it was
                // picked up, not from the dropdowns' current values.
                EBallType balltype = mHoldingNewBall.GetComponent<Ball>().mBallType;
                EColorType colortype = mHoldingNewBall.GetComponent<Ball>().mColorType;

                mMap.CreateANewBall(balltype, colortype, layer, phase, index);
                UpdateColorCount();
            }

            GameObject.Destroy(mHoldingNewBall);
            mHoldingNewBall = null;
            mDirty = true;
        }

        // 鼠标退出，组织刷新
        if (Input.GetMouseButtonUp(1)) {
            GameObject.Destroy(mHoldingNewBall);
            mHoldingNewBall = null;
        }
    }

    private void UpdateForShortcutKey() {
        // 创建新球中不允许使用快捷键
        if (mHoldingNewBall != null) {
            return;
        }

        // Returns while the prompt is shown, so keys pressed while it is open don't also fire
        // shortcuts.
        if (EditorInput.IsVisible()) {
            return;
        }

        // The else-if chain fires at most one shortcut per frame, and the first matching button
        // wins.
        if (Input.GetButtonUp("Add")) {
            OnCreateOneBtn();
        } else if (Input.GetButtonUp("Delete")) {
            OnDeleteBalls();
        } else if (Input.GetButtonUp("Undo")) {
            RestoreSnapshot();
        } else if (Input.GetButtonUp("ChangeColor")) {
            OnChangeColorBtn();
        } else if (Input.GetButtonUp("AddLayer")) {
            OnCreateBallLayerBtn();
        } else if (Input.GetButtonUp("Save")) {
            OnSaveMapBtn();
        } else if (Input.GetButtonUp("Open")) {
            OnLoadMapBtn();
        } else if (Input.GetButtonUp("InputCmd")) {
            InputCmd();
        } else if (Input.GetKeyUp(KeyCode.Escape)) {
            OnSelectNoneBtn();
        }
    }

    void OnRenderObject() {
        if (!mBoxSelecting) {
            return;
        }

        var p1 = Vector3.zero;
        // Positions are divided by the screen size because GL.LoadOrtho maps 0..1 to the viewport;
        // on a screen 1920 pixels wide, x 480 becomes 0.25.
        p1.x = Mathf.Min(mMouseDownPos.x, Input.mousePosition.x) / Screen.width;
        p1.y = Mathf.Min(mMouseDownPos.y, Input.mousePosition.y) / Screen.height;

        var p2 = Vector3.zero;
        p2.x = Mathf.Max(mMouseDownPos.x, Input.mousePosition.x) / Screen.width;
        p2.y = Mathf.Max(mMouseDownPos.y, Input.mousePosition.y) / Screen.height;

        // The material is built once and reused on later frames; HideAndDontSave keeps it out of
        // the hierarchy and out of scene saving and unloading.
        if (!mat) {
            // Unity has a built-in shader that is useful for drawing
            // simple colored things.
            var shader = Shader.Find("Hidden/Internal-Colored");
            mat = new Material(shader);
            mat.hideFlags = HideFlags.HideAndDontSave;

            // Draw by inverting the destination color
            mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusDstColor);
            mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);

            // Turn backface culling off
            mat.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);

            // Turn off depth writes
            mat.SetInt("_ZWrite", 0);
            mat.SetInt("_ZTest", (int)UnityEngine.Rendering.CompareFunction.Always);
        }

        GL.PushMatrix();
        GL.LoadOrtho();
        mat.SetPass(0);
        // GL.LINES takes vertex pairs, so the four pairs draw the four sides of the rectangle.
        GL.Begin(GL.LINES);
        GL.Vertex3(p1.x, p1.y, 0.0f);
        GL.Vertex3(p1.x, p2.y, 0.0f);

        GL.Vertex3(p1.x, p2.y, 0.0f);
        GL.Vertex3(p2.x, p2.y, 0.0f);

        GL.Vertex3(p2.x, p2.y, 0.0f);
        GL.Vertex3(p2.x, p1.y, 0.0f);

        GL.Vertex3(p2.x, p1.y, 0.0f);
        GL.Vertex3(p1.x, p1.y, 0.0f);

        GL.End();
        GL.PopMatrix();
    }

    void CreateEmptyMap(string mapName) {
        // Any existing GameMap object is destroyed first; Destroy takes effect at the end of the
        // frame, so the old and new objects can exist together briefly.
        GameObject confirm = GameObject.Find("GameMap");
        if (confirm != null) {
            GameObject.Destroy(confirm);
        }

        GameObject gmObj = new GameObject("GameMap");
        gmObj.transform.position = Vector3.zero;
        mMap = gmObj.AddComponent<GameMap>();
        mMap.InitEmptyMap(mapName, Vector3.zero);

        UpdateColorCount();

        mDirty = true;

        // Clearing the snapshots keeps undo from restoring data from a previously opened map.
        mSnapshotList.Clear();
    }

    public void OnCreateMapBtn() {
        // The callback validates in order: non-empty, parses as ushort, has a level table entry,
        // and has no existing map file; the first failure logs and aborts.
        EditorInput.Show("输入关卡名称：", (mapName) => {
            // name必须是数字，tw使用的
            if (mapName == string.Empty) {
                Debug.LogError("Name can't be null");
                return;
            }

            if (!ushort.TryParse(mapName, out mCurLevelID)) {
                Debug.LogError("Map name must be equal with map id. Number only");
                return;
            }

            if (!StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(mCurLevelID)) {
                Debug.LogError("No map id of " + mapName + " in Level.Xml. Add to Level.Xml first");
                return;
            }

            // The path is relative to the process working directory, which for the editor is the
            // project folder; create refuses an existing file while load requires one.
            string path = "Assets/Resources/Map/" + mapName + ".bytes";
            if (File.Exists(path)) {
                Debug.LogError("Name already exists");
                return;
            }
            mCurLevelData = StaticDataMgr.mInstance.mLevelDataMap[mCurLevelID];

            CreateEmptyMap(mapName);
            m_CurMapName.text = "当前地图:" + mapName;
            UpdateColorCount();
        }, null);
    }

    public void OnSaveMapBtn() {
        if (mMap == null) {
            return;
        }

        // Cleared before SaveMap runs, so the sign turns off even if saving fails.
        mDirty = false;
        mMap.SaveMap();
    }

    public void OnLoadMapBtn() {
        EditorInput.Show("输入关卡名称：", (mapName) => {
            // name必须是数字，tw使用的
            if (mapName == string.Empty) {
                Debug.LogError("Name can't be null");
                return;
            }

            if (!ushort.TryParse(mapName, out mCurLevelID)) {
                Debug.LogError("Map name must be equal with map id. Number only");
                return;
            }

            if (!StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(mCurLevelID)) {
                Debug.LogError("No map id of " + mapName + " in Level.Xml. Add to Level.Xml first");
                return;
            }

            string path = "Assets/Resources/Map/" + mapName + ".bytes";
            if (!File.Exists(path)) {
                Debug.LogError("File Not exist:Resources/Map/" + mapName + ".bytes");
                return;
            }
            mCurLevelData = StaticDataMgr.mInstance.mLevelDataMap[mCurLevelID];

            // The previous map is torn down explicitly before CreateEmptyMap makes a fresh
            // container for the loaded data.
            if (mMap != null) {
                mMap.DestroyMap();
                GameObject.Destroy(mMap.gameObject);
                mMap = null;
            }

            CreateEmptyMap(mapName);
            // LoadMap fills the empty map that CreateEmptyMap built; mDirty is reset after it
            // because CreateEmptyMap set it to true.
            mMap.LoadMap(mapName);

            m_CurMapName.text = "当前地图:" + mapName;

            UpdateColorCount();
            mDirty = false;
        }, null);
    }

    public void OnCreateBallLayerBtn() {
        if (mMap == null) {
            return;
        }

        // 记录快照
        SaveSnapshot();

        mDirty = true;

        EBallType balltype = (EBallType)m_BallTypeDropdown.value;
        EColorType colortype = (EColorType)m_ColorTypeDropdown.value;
        // The new layer uses the current dropdown values, not a held ball.
        mMap.CreateANewLayerBalls(balltype, colortype);

        UpdateColorCount();
    }

    public void OnDeleteBalls() {
        if (mMap == null) {
            return;
        }

        // 记录快照
        SaveSnapshot();

        mDirty = true;

        // Selected balls are gathered first so no DeleteBall call happens while mBallDic is being
        // enumerated; changing a Dictionary during foreach throws.
        List<Ball> temp = new List<Ball>();
        foreach (var kvp in mMap.mBallDic) {
            if (kvp.Value.mSelected) {
                temp.Add(kvp.Value);
            }
        }
        foreach (var kvp in temp) {
            mMap.DeleteBall(kvp, false);
        }
        UpdateColorCount();
    }

    public void OnChangeColorBtn() {
        if (mMap == null) {
            return;
        }

        // 记录快照
        SaveSnapshot();

        mDirty = true;

        EBallType balltype = (EBallType)m_BallTypeDropdown.value;
        EColorType colortype = (EColorType)m_ColorTypeDropdown.value;
        // Balls are updated in place and deselected, so a second press without a new selection
        // changes nothing.
        foreach (var kvp in mMap.mBallDic) {
            if (kvp.Value.mSelected) {
                kvp.Value.SetBallType(balltype, colortype);
                kvp.Value.mSelected = false;
            }
        }

        UpdateColorCount();
    }

    public void OnSelectAllBtn() {
        if (mMap == null) {
            return;
        }

        foreach (var kvp in mMap.mBallDic) {
            kvp.Value.mSelected = true;
        }
    }

    public void OnSelectNoneBtn() {
        if (mMap == null) {
            return;
        }

        foreach (var kvp in mMap.mBallDic) {
            kvp.Value.mSelected = false;
        }
    }

    public void OnCreateOneBtn() {
        if (mHoldingNewBall != null) {
            return;
        }

        if (mMap == null) {
            return;
        }

        // The held ball is a fresh prefab instance showing the current dropdown types;
        // UpdateInputForSingleCreation then tracks it until it is placed or cancelled.
        UnityEngine.Object ballPrefab = Resources.Load("BallPrefabs/Ball");
        mHoldingNewBall = Instantiate(ballPrefab) as GameObject;
        mHoldingNewBall.name = "HoldingBall";
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = -0.1f;
        mHoldingNewBall.transform.position = pos;

        EBallType balltype = (EBallType)m_BallTypeDropdown.value;
        EColorType colortype = (EColorType)m_ColorTypeDropdown.value;
        Ball ballcomp = mHoldingNewBall.GetComponent<Ball>();
        ballcomp.SetBallType(balltype, colortype);

        UpdateColorCount();
    }

    /// <summary>
    /// Requires both mMap and mCurLevelData to be set. The count is shown in red when the map uses
    /// more colours than the table allows; for example, 5 used against a table value of 4 shows
    /// red, while 4 against 4 does not.
    /// </summary>
    private void UpdateColorCount() {
        int count = mMap.GetBallsColorCount();
        int tableColorCount = mCurLevelData.mBallColorCount;

        if (count > tableColorCount) {
            m_CurColorCount.text = "当前颜色数量:<color=red> " + count.ToString() + "</color>  数据表填写颜色数量：" + tableColorCount;
        } else {
            m_CurColorCount.text = "当前颜色数量: " + count.ToString() + "  数据表填写颜色数量：" + tableColorCount;
        }
    }

    // 存储快照
    private void SaveSnapshot() {
        // Holds at most 20 undo steps: adding the 21st drops the oldest at index 0.
        if (mMap != null) {
            mSnapshotList.Add(mMap.CreateSnapshot());
            if (mSnapshotList.Count > 20) {
                mSnapshotList.RemoveAt(0);
            }
        }
    }

    // 恢复快照
    private void RestoreSnapshot() {
        // Pops the newest snapshot after restoring it, so repeated Undo steps back one edit at a
        // time until the list is empty.
        if (mMap != null && mSnapshotList.Count > 0) {
            MapSnapshot snapshot = mSnapshotList[mSnapshotList.Count - 1];
            mMap.RestoreFromSnapshot(snapshot);
            UpdateColorCount();
            mDirty = true;
            mSnapshotList.Remove(snapshot);
        }
    }

    private void InputCmd() {
        // Commands match a full word or its prefix, tested in this else-if order, so "gre" selects
        // green and the first branch that matches wins. Stone, bomb and ice set only the ball type
        // and leave the colour dropdown as it was. Setting a dropdown's value only changes what
        // the next create or change-colour action uses.
        EditorInput.Show("输入快捷命令：\n stone|bomb|ice \n rand|red|green|yellow|purple|blue|deepblue|brown|orange|pink|white|change|split|ib", (string cmd) => {
            cmd = cmd.ToLower();
            if (cmd == "stone" || cmd.StartsWith("st")) {
                m_BallTypeDropdown.value = (int)EBallType.STONE;
            } else if (cmd == "bomb" || cmd.StartsWith("bo")) {
                m_BallTypeDropdown.value = (int)EBallType.BOMB;
            } else if (cmd == "ice" || cmd.StartsWith("ic")) {
                m_BallTypeDropdown.value = (int)EBallType.ICE;
            } else if (cmd == "rand" || cmd.StartsWith("ra")) {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.RAND;
            } else if (cmd == "red" || cmd.StartsWith("re")) {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.RED;
            } else if (cmd == "green" || cmd.StartsWith("gr")) {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.GREEN;
            } else if (cmd == "yellow" || cmd.StartsWith("ye")) {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.YELLOW;
            } else if (cmd == "purple" || cmd.StartsWith("pu")) {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.PURPLE;
            } else if (cmd == "blue" || cmd.StartsWith("bl")) {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.BLUE;
            } else if (cmd == "deepblue" || cmd.StartsWith("de") || cmd == "db") {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.DEEP_BLUE;
            } else if (cmd == "brown" || cmd.StartsWith("br")) {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.BROWN;
            } else if (cmd == "orange" || cmd.StartsWith("or")) {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.ORANGE;
            } else if (cmd == "pink" || cmd.StartsWith("pi")) {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.PINK;
            } else if (cmd == "white" || cmd.StartsWith("wh")) {
                m_BallTypeDropdown.value = (int)EBallType.COLOR;
                m_ColorTypeDropdown.value = (int)EColorType.WHITE;
            } else if (cmd == "change" || cmd.StartsWith("ch")) {
                m_BallTypeDropdown.value = (int)EBallType.CHANGE;
                m_ColorTypeDropdown.value = (int)EColorType.RAND;
            } else if (cmd == "split" || cmd.StartsWith("sp")) {
                m_BallTypeDropdown.value = (int)EBallType.SPLIT;
                m_ColorTypeDropdown.value = (int)EColorType.RAND;
            } else if (cmd == "ib" || cmd.StartsWith("icyb")) {
                m_BallTypeDropdown.value = (int)EBallType.IB;
                m_ColorTypeDropdown.value = (int)EColorType.RAND;
            } else {
                Debug.Log("Undefined command");
            }
        }, null);
    }
}
