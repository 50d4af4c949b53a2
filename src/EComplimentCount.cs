// Indexes of GameLogic.mComplimentCount, one per size of combo praise.
public enum EComplimentCount
{
    OneTime,
    TwoTime,
    ThreeTime,
}
