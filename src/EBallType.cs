// Kind of a ball on the map. MapEditor casts its type dropdown index to this, so the order matters.
public enum EBallType
{
    Color,
    Ice,
    Stone,
    Bomb,
    IcyBomb,
    Split,
    Change,

    // Names MapEditor's commands use for the same values
    COLOR = Color,
    ICE = Ice,
    STONE = Stone,
    BOMB = Bomb,
    IB = IcyBomb,
    SPLIT = Split,
    CHANGE = Change,
}
