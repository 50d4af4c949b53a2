/// <summary>
/// Item ids of Item.xml. Constants rather than an enum, since callers pass them straight to
/// methods taking int or ushort ids.
/// </summary>
public static class ItemId
{
    public const ushort Spin = 1;
    public const ushort Laser = 2;
}
