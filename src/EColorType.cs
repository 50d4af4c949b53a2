// Colour of a ball. None is the map's "random" colour; real colours run from Yellow up to Max.
// MapEditor's colour dropdown lists the values 0..10, so the order matters.
public enum EColorType
{
    None,
    Yellow,
    Red,
    Green,
    Purple,
    Blue,
    DeepBlue,
    Brown,
    Orange,
    Pink,
    White,
    Max,

    // Names MapEditor's commands use for the same values
    RAND = None,
    YELLOW = Yellow,
    RED = Red,
    GREEN = Green,
    PURPLE = Purple,
    BLUE = Blue,
    DEEP_BLUE = DeepBlue,
    BROWN = Brown,
    ORANGE = Orange,
    PINK = Pink,
    WHITE = White,
}
