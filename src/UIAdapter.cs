using UnityEngine;

/// <summary>
/// Fits sizes made for the 720x1280 design screen to the real screen's aspect.
/// </summary>
public static class UIAdapter
{
    // 1 at the design aspect; below 1 on a narrower screen, which shows less of the world's width.
    public static float ScaleRatio
    {
        get { return ((float)Screen.width / Screen.height) / (720f / 1280f); }
    }
}
