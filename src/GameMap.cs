using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;

// The ball cluster: a hexagonal ring grid around the centre (BallCenter). A slot id is
// "layer_phase_index": layer L >= 1 is the L-th ring, phase 0..5 its side, index 0..L-1 the place
// along that side. Balls are children of the centre, so the grid turns with it.
//
// Grid maths use axial hex coordinates (q, r): a slot's local position is q * e0 + r * e1, with
// e0, e1 of length d (one ball) 60 degrees apart. The six unit directions, in phase order, are
// DIRS[0..5]; corner p of ring L is L * DIRS[p], and the side from it runs along DIRS[p + 2], so
// (L, p, i) = L * DIRS[p] + i * DIRS[(p + 2) % 6].
//
// Map file (Assets/Resources/Map/<name>.bytes, LitJson):
//   {"balls":[{"id":"1_0_0","type":0,"color":2}, ...]}   type = (int)EBallType, color = (int)EColorType
public class GameMap : MonoBehaviour
{
    // World size of a ball
    public const float BallDiameter = 0.5f;

    static readonly int[,] DIRS = { { 1, 0 }, { 0, 1 }, { -1, 1 }, { -1, 0 }, { 0, -1 }, { 1, -1 } };

    // Rays from the centre to find the walls
    static readonly Vector3[] WALL_DIRS = { new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, -1, 0) };

    public Dictionary<string, Ball> mBallDic = new Dictionary<string, Ball>();

    private string mMapName = string.Empty;
    private BallCenter mCenter = null;
    private bool mCollisionAlert = false;
    // The editor's map (InitEmptyMap): RAND balls stay RAND, to be drawn when the game loads the map
    private bool mKeepRandColor = false;

    void Update()
    {
        // Checked every frame, so "BallWillCollide" fires as soon as the turning cluster nears a wall
        if (mCenter != null)
        {
            HasCollisionAlert();
        }
    }

    public static string BallID(int layer, int phase, int index)
    {
        return layer + "_" + phase + "_" + index;
    }

    public void LoadMap(string mapName)
    {
        mMapName = mapName;
        CreateCenter(transform.position);

        TextAsset textAsset = Resources.Load("Map/" + mapName) as TextAsset;
        JsonData balls = JsonMapper.ToObject(textAsset.text)["balls"];
        MapSnapshot snapshot = new MapSnapshot();
        for (int i = 0; i < balls.Count; ++i)
        {
            snapshot.AddBall((string)balls[i]["id"], (EBallType)(int)balls[i]["type"], (EColorType)(int)balls[i]["color"]);
        }
        // CreateANewBall turns a RAND colour into a random one (not in the editor)
        RestoreFromSnapshot(snapshot);
    }

    public void InitEmptyMap(string mapName, Vector3 pos)
    {
        mMapName = mapName;
        mKeepRandColor = true;
        CreateCenter(pos);
    }

    public void SaveMap()
    {
        MapSnapshot snapshot = CreateSnapshot();
        JsonData balls = new JsonData();
        balls.SetJsonType(JsonType.Array);
        for (int i = 0; i < snapshot.mBallIDs.Count; ++i)
        {
            JsonData ball = new JsonData();
            ball["id"] = snapshot.mBallIDs[i];
            ball["type"] = (int)snapshot.mBallTypes[i];
            ball["color"] = (int)snapshot.mColorTypes[i];
            balls.Add(ball);
        }
        JsonData root = new JsonData();
        root["balls"] = balls;
        File.WriteAllText("Assets/Resources/Map/" + mMapName + ".bytes", root.ToJson());
        Debug.Log("Map saved:" + mMapName);
    }

    public void DestroyMap()
    {
        DeleteAllBalls();
        if (mCenter != null)
        {
            Destroy(mCenter.gameObject);
            mCenter = null;
        }
    }

    public BallCenter GetCenter()
    {
        return mCenter;
    }

    public Ball GetBall(string ballID)
    {
        Ball ball;
        mBallDic.TryGetValue(ballID, out ball);
        return ball;
    }

    // The nearest slot of rings 1..(outermost ring + 1) to a world position, in the centre's turning
    // frame; "" when the position is nearer the centre than any slot, or more than a ball from all.
    public string GetBallIDByPosition(Vector3 worldPos)
    {
        Vector3 localPos = mCenter.transform.InverseTransformPoint(worldPos);
        localPos.z = 0;

        string nearestID = string.Empty;
        float nearestDist = localPos.magnitude;
        int maxLayer = GetMaxLayer() + 1;
        for (int layer = 1; layer <= maxLayer; ++layer)
        {
            for (int phase = 0; phase < 6; ++phase)
            {
                for (int index = 0; index < layer; ++index)
                {
                    float dist = (GetSlotLocalPos(layer, phase, index) - localPos).magnitude;
                    if (dist < nearestDist)
                    {
                        nearestDist = dist;
                        nearestID = BallID(layer, phase, index);
                    }
                }
            }
        }

        if (nearestDist > GetLocalBallDiameter())
        {
            return string.Empty;
        }
        return nearestID;
    }

    public Ball CreateANewBall(EBallType ballType, EColorType colorType, int layer, int phase, int index)
    {
        string ballID = BallID(layer, phase, index);
        if (mBallDic.ContainsKey(ballID))
        {
            return null;
        }

        if (colorType == EColorType.None && !mKeepRandColor)
        {
            colorType = (EColorType)Random.Range((int)EColorType.Yellow, (int)EColorType.Max);
        }

        GameObject go = (GameObject)Instantiate(Resources.Load("BallPrefabs/Ball"));
        go.name = ballID;
        // Balls take the centre's scale: local scale 1 under it
        go.transform.parent = mCenter.transform;
        go.transform.localPosition = GetSlotLocalPos(layer, phase, index);
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        Ball ball = go.GetComponent<Ball>();
        ball.mLayer = layer;
        ball.mPhase = phase;
        ball.mIndex = index;
        ball.SetBallType(ballType, colorType);
        mBallDic[ballID] = ball;
        return ball;
    }

    // Fills the ring outside the outermost ball
    public void CreateANewLayerBalls(EBallType ballType, EColorType colorType)
    {
        int layer = GetMaxLayer() + 1;
        for (int phase = 0; phase < 6; ++phase)
        {
            for (int index = 0; index < layer; ++index)
            {
                CreateANewBall(ballType, colorType, layer, phase, index);
            }
        }
    }

    public void DeleteBall(Ball ball, bool withEffect = true)
    {
        mBallDic.Remove(BallID(ball.mLayer, ball.mPhase, ball.mIndex));
        if (withEffect)
        {
            GameObject effect = EffectCreator.CreateEffect("BallDrop");
            EffectCreator.ScaleEffectAccordingToScreenRatio(effect);
            effect.transform.position = ball.transform.position + new Vector3(0, 0, -0.01f);
            Destroy(effect, 1f);
        }
        Destroy(ball.gameObject);
    }

    public void DeleteAllBalls()
    {
        foreach (Ball ball in mBallDic.Values)
        {
            Destroy(ball.gameObject);
        }
        mBallDic.Clear();
    }

    public int GetBallCount()
    {
        return mBallDic.Count;
    }

    // Balls a combo can clear
    public int GetComboableBallCount()
    {
        int count = 0;
        foreach (Ball ball in mBallDic.Values)
        {
            if (ball.mBallType != EBallType.Stone && ball.mBallType != EBallType.Bomb && ball.mBallType != EBallType.IcyBomb)
            {
                count++;
            }
        }
        return count;
    }

    // Colours a shot can match: those of Color, Split and Change balls (GS_Game.CalculateComboBalls
    // skips Stone, Bomb, IcyBomb and Ice)
    public List<EColorType> GetBallsColorList()
    {
        List<EColorType> colorList = new List<EColorType>();
        foreach (Ball ball in mBallDic.Values)
        {
            if (ball.mBallType != EBallType.Color && ball.mBallType != EBallType.Split && ball.mBallType != EBallType.Change)
            {
                continue;
            }
            if (ball.mColorType != EColorType.None && !colorList.Contains(ball.mColorType))
            {
                colorList.Add(ball.mColorType);
            }
        }
        return colorList;
    }

    public int GetBallsColorCount()
    {
        return GetBallsColorList().Count;
    }

    // The slot ids around a slot (six, or five in ring 1, whose sixth neighbour is the centre).
    // onlyExisting: true gives only the slots that hold a ball, false every neighbouring slot.
    public List<string> GetNeighbourBalls(int layer, int phase, int index, bool onlyExisting)
    {
        int q = layer * DIRS[phase, 0] + index * DIRS[(phase + 2) % 6, 0];
        int r = layer * DIRS[phase, 1] + index * DIRS[(phase + 2) % 6, 1];

        List<string> ids = new List<string>();
        for (int k = 0; k < 6; ++k)
        {
            string id = GetBallIDByAxial(q + DIRS[k, 0], r + DIRS[k, 1]);
            if (id != string.Empty && (!onlyExisting || mBallDic.ContainsKey(id)))
            {
                ids.Add(id);
            }
        }
        return ids;
    }

    public List<string> GetNeighbourBalls(string ballID, bool onlyExisting)
    {
        string[] splits = ballID.Split('_');
        return GetNeighbourBalls(int.Parse(splits[0]), int.Parse(splits[1]), int.Parse(splits[2]), onlyExisting);
    }

    // Balls that no chain of neighbouring balls joins to the centre (ring 1 touches the centre)
    public List<Ball> GetUnlinkedBalls()
    {
        HashSet<string> linked = new HashSet<string>();
        Queue<string> open = new Queue<string>();
        foreach (var kvp in mBallDic)
        {
            if (kvp.Value.mLayer == 1)
            {
                linked.Add(kvp.Key);
                open.Enqueue(kvp.Key);
            }
        }
        while (open.Count > 0)
        {
            foreach (string id in GetNeighbourBalls(open.Dequeue(), true))
            {
                if (linked.Add(id))
                {
                    open.Enqueue(id);
                }
            }
        }

        List<Ball> unlinked = new List<Ball>();
        foreach (var kvp in mBallDic)
        {
            if (!linked.Contains(kvp.Key))
            {
                unlinked.Add(kvp.Value);
            }
        }
        return unlinked;
    }

    // Balls that a full turn of the cluster would carry into a wall: their reach from the centre
    // is at least the distance from the centre to the nearest wall
    public List<Ball> FindSpinLosingBalls()
    {
        float[] wallDist = GetWallDistances();
        float nearestWall = Mathf.Min(Mathf.Min(wallDist[0], wallDist[1]), Mathf.Min(wallDist[2], wallDist[3]));

        List<Ball> losingBalls = new List<Ball>();
        foreach (Ball ball in mBallDic.Values)
        {
            Vector3 offset = ball.transform.position - mCenter.transform.position;
            offset.z = 0;
            if (offset.magnitude + BallDiameter * 0.5f >= nearestWall)
            {
                losingBalls.Add(ball);
            }
        }
        return losingBalls;
    }

    // True while some ball is within about a ball of a wall; fires "BallWillCollide" when it becomes
    // true
    public bool HasCollisionAlert()
    {
        float[] wallDist = GetWallDistances();
        bool alert = false;
        foreach (Ball ball in mBallDic.Values)
        {
            Vector3 offset = ball.transform.position - mCenter.transform.position;
            for (int k = 0; k < 4; ++k)
            {
                // gap between the ball's edge and the wall face on that side
                if (wallDist[k] - Vector3.Dot(offset, WALL_DIRS[k]) - BallDiameter * 0.5f < BallDiameter)
                {
                    alert = true;
                }
            }
        }

        if (alert && !mCollisionAlert)
        {
            EventMgr.FireEvent("BallWillCollide", null);
        }
        mCollisionAlert = alert;
        return alert;
    }

    // Per-turn rules of the special balls
    public void OnNewTurn()
    {
        List<EColorType> colorList = GetBallsColorList();
        foreach (Ball ball in new List<Ball>(mBallDic.Values))
        {
            if (ball.mBallType == EBallType.Change)
            {
                // takes another colour of the map, if there is one
                List<EColorType> otherColors = new List<EColorType>(colorList);
                otherColors.Remove(ball.mColorType);
                if (otherColors.Count > 0)
                {
                    ball.SetBallType(EBallType.Change, otherColors[Random.Range(0, otherColors.Count)]);
                }
            }
            else if (ball.mBallType == EBallType.Split)
            {
                // puts a colour ball of its colour into a random empty neighbouring slot
                List<string> emptyIDs = new List<string>();
                foreach (string id in GetNeighbourBalls(ball.mLayer, ball.mPhase, ball.mIndex, false))
                {
                    if (!mBallDic.ContainsKey(id))
                    {
                        emptyIDs.Add(id);
                    }
                }
                if (emptyIDs.Count > 0)
                {
                    string[] splits = emptyIDs[Random.Range(0, emptyIDs.Count)].Split('_');
                    CreateANewBall(EBallType.Color, ball.mColorType, int.Parse(splits[0]), int.Parse(splits[1]), int.Parse(splits[2]));
                }
            }
        }
    }

    public MapSnapshot CreateSnapshot()
    {
        MapSnapshot snapshot = new MapSnapshot();
        foreach (var kvp in mBallDic)
        {
            snapshot.AddBall(kvp.Key, kvp.Value.mBallType, kvp.Value.mColorType);
        }
        return snapshot;
    }

    public void RestoreFromSnapshot(MapSnapshot snapshot)
    {
        DeleteAllBalls();
        for (int i = 0; i < snapshot.mBallIDs.Count; ++i)
        {
            string[] splits = snapshot.mBallIDs[i].Split('_');
            CreateANewBall(snapshot.mBallTypes[i], snapshot.mColorTypes[i], int.Parse(splits[0]), int.Parse(splits[1]), int.Parse(splits[2]));
        }
    }

    private void CreateCenter(Vector3 pos)
    {
        if (mCenter != null)
        {
            return;
        }
        GameObject go = (GameObject)Instantiate(Resources.Load("BallPrefabs/BallCenter"));
        go.name = "BallCenter";
        go.transform.parent = transform;
        go.transform.position = pos;
        mCenter = go.GetComponent<BallCenter>();
    }

    // One ball in the centre's local units
    private float GetLocalBallDiameter()
    {
        return BallDiameter / mCenter.transform.lossyScale.x;
    }

    private Vector3 GetSlotLocalPos(int layer, int phase, int index)
    {
        float q = layer * DIRS[phase, 0] + index * DIRS[(phase + 2) % 6, 0];
        float r = layer * DIRS[phase, 1] + index * DIRS[(phase + 2) % 6, 1];
        // e0 = (d, 0), e1 = (d / 2, d * sqrt(3) / 2)
        float d = GetLocalBallDiameter();
        return new Vector3((q + r * 0.5f) * d, r * 0.8660254f * d, 0);
    }

    // Slot id of an axial position; "" for the centre
    private string GetBallIDByAxial(int q, int r)
    {
        int layer = (Mathf.Abs(q) + Mathf.Abs(r) + Mathf.Abs(q + r)) / 2;
        for (int phase = 0; phase < 6 && layer > 0; ++phase)
        {
            // steps from corner `phase` along its side
            int dq = q - layer * DIRS[phase, 0];
            int dr = r - layer * DIRS[phase, 1];
            int index = DIRS[(phase + 2) % 6, 0] != 0 ? dq * DIRS[(phase + 2) % 6, 0] : dr * DIRS[(phase + 2) % 6, 1];
            if (index >= 0 && index < layer && dq == index * DIRS[(phase + 2) % 6, 0] && dr == index * DIRS[(phase + 2) % 6, 1])
            {
                return BallID(layer, phase, index);
            }
        }
        return string.Empty;
    }

    private int GetMaxLayer()
    {
        int maxLayer = 0;
        foreach (Ball ball in mBallDic.Values)
        {
            maxLayer = Mathf.Max(maxLayer, ball.mLayer);
        }
        return maxLayer;
    }

    // Distance from the centre to the wall face along +x, -x, +y, -y (very far where no wall is hit)
    private float[] GetWallDistances()
    {
        float[] dist = new float[4];
        for (int k = 0; k < 4; ++k)
        {
            RaycastHit hitInfo;
            dist[k] = Physics.Raycast(mCenter.transform.position, WALL_DIRS[k], out hitInfo, 1000f, LayerMask.GetMask("Wall")) ? hitInfo.distance : float.MaxValue;
        }
        return dist;
    }
}
