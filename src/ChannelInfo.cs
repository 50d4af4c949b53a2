// What differs between the release channels (stores) of the game.
public class ChannelInfo
{
    public string mShareUrl;
    // Whether the channel sells items; otherwise the lose screen offers an ad.
    public bool mIapEnabled;
}
