using System.Collections.Generic;

/// <summary>
/// The release channel this build is for, and that channel's settings.
/// </summary>
public static class VersionInfo
{
    // Compared with IAPData.mChannel to pick this channel's products.
    public static string mCurChannel = "Default";

    private static Dictionary<string, ChannelInfo> mChannelInfoDic = new Dictionary<string, ChannelInfo>
    {
        { "Default", new ChannelInfo { mShareUrl = "https://example.com/game", mIapEnabled = false } },
    };

    public static bool IapEnabled
    {
        get { return CurChannelInfo().mIapEnabled; }
    }

    public static ChannelInfo CurChannelInfo()
    {
        return mChannelInfoDic[mCurChannel];
    }
}
