// Debug builds open every level and item. Read-only and off: release builds only.
public static class DebugMode
{
    public static readonly bool IsDebugMode = false;
}
