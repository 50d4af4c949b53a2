/// <summary>
/// Outcome of a game: not decided yet, won or lost.
/// </summary>
public enum EGameResult
{
    NotYet,
    Win,
    Lose,
}
