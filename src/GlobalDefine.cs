/// <summary>
/// Constants and enums shared by the game, the data tables and the menus.
/// </summary>
public class GlobalDefine
{
    // Level icons are grouped into routes of this many levels.
    public const int LEVEL_PER_ROUTE = 10;

    // What a lock row (Lock.xml) holds back: a level number or an item id in mLockParam1.
    public enum ELockType
    {
        Level,
        Item,
    }

    // What a purchase (IAP.xml) grants.
    public enum EIAPFunction
    {
        AddGameItem,
    }

    // What an item (Item.xml) does when used.
    public enum EItemFunctionType
    {
        RotateCenter,
        AimingLine,
    }
}
