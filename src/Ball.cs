using UnityEngine;

// One ball: a ball of the cluster (child of the map's centre), a fly ball, a punish ball or the
// editor's held ball. Its look follows its type and colour.
public class Ball : MonoBehaviour
{
    public EBallType mBallType = EBallType.Color;
    public EColorType mColorType = EColorType.None;

    // Slot of a cluster ball, see GameMap.BallID
    public int mLayer;
    public int mPhase;
    public int mIndex;

    // Fly and punish balls are not part of the cluster
    public bool mIsFlyBall = false;

    // Selected in the map editor
    public bool mSelected = false;

    // Seconds since the ball was made
    public float mLiveTime = 0;

    public bool IsIce
    {
        get { return mBallType == EBallType.Ice; }
        set
        {
            // A colour ball freezes, an ice ball melts back into a colour ball of its colour
            if (value && mBallType == EBallType.Color)
            {
                SetBallType(EBallType.Ice, mColorType);
            }
            else if (!value && mBallType == EBallType.Ice)
            {
                SetBallType(EBallType.Color, mColorType);
            }
        }
    }

    public bool IsIcyBomb
    {
        get { return mBallType == EBallType.IcyBomb; }
    }

    void Update()
    {
        mLiveTime += Time.deltaTime;

        // Selected balls show darker in the editor
        GetComponent<SpriteRenderer>().color = mSelected ? GetBallColor(mColorType) * 0.5f : GetBallColor(mColorType);
    }

    public void SetBallType(EBallType ballType, EColorType colorType)
    {
        mBallType = ballType;
        mColorType = colorType;

        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (ballType == EBallType.Color)
        {
            spriteRenderer.sprite = GetBallSprite(colorType);
        }
        else
        {
            spriteRenderer.sprite = Resources.Load<Sprite>("Balls/" + EnumName(ballType));
        }
        spriteRenderer.color = GetBallColor(colorType);
    }

    void OnTriggerEnter(Collider other)
    {
        // Only a ball of the cluster touching a wall counts; fly and punish balls pass walls
        if (mIsFlyBall)
        {
            return;
        }
        if (other.gameObject.layer == LayerMask.NameToLayer("Wall"))
        {
            EventMgr.FireEvent("BallHitWall", this);
        }
    }

    public static Sprite GetBallSprite(EColorType colorType)
    {
        return Resources.Load<Sprite>("Balls/" + EnumName(colorType));
    }

    // The enum's own name of a value, not an upper-case alias of it (EColorType.BROWN is Brown):
    // ToString may give either of two names that share a value
    public static string EnumName(System.Enum value)
    {
        foreach (string name in System.Enum.GetNames(value.GetType()))
        {
            if (name != name.ToUpperInvariant() && System.Enum.Parse(value.GetType(), name).Equals(value))
            {
                return name;
            }
        }
        return value.ToString();
    }

    public static Color GetBallColor(EColorType colorType)
    {
        switch (colorType)
        {
            case EColorType.Yellow: return new Color(1f, 0.9f, 0.1f);
            case EColorType.Red: return new Color(0.9f, 0.1f, 0.1f);
            case EColorType.Green: return new Color(0.2f, 0.8f, 0.2f);
            case EColorType.Purple: return new Color(0.6f, 0.2f, 0.8f);
            case EColorType.Blue: return new Color(0.3f, 0.6f, 1f);
            case EColorType.DeepBlue: return new Color(0.1f, 0.2f, 0.7f);
            case EColorType.Brown: return new Color(0.55f, 0.35f, 0.15f);
            case EColorType.Orange: return new Color(1f, 0.55f, 0.1f);
            case EColorType.Pink: return new Color(1f, 0.5f, 0.75f);
            default: return new Color(1f, 1f, 1f);
        }
    }
}
