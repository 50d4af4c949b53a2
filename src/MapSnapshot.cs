using System.Collections.Generic;

// The balls of a map, one entry per ball (slot id, type, colour): MapEditor's undo steps, and what
// GameMap reads from and writes to a map file.
public class MapSnapshot
{
    public List<string> mBallIDs = new List<string>();
    public List<EBallType> mBallTypes = new List<EBallType>();
    public List<EColorType> mColorTypes = new List<EColorType>();

    public void AddBall(string ballID, EBallType ballType, EColorType colorType)
    {
        mBallIDs.Add(ballID);
        mBallTypes.Add(ballType);
        mColorTypes.Add(colorType);
    }
}
