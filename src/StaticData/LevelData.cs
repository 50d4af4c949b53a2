namespace StaticData.Data
{
    // A row of Level.xml, keyed by level id.
    public class LevelData
    {
        // Name of the scene background prefab under Resources/SceneBg.
        public string mMapName;
        // A star is earned when the comboable balls left are at most ratio * the map's count.
        public float[] mStarBallCntRatio = new float[3];
        // Scales the push a hit gives the cluster.
        public float mRotateSpeedRatio;
        // Punish balls sent when the shooter runs empty.
        public int mAddBallCount;
        // Balls the shooter holds ready.
        public int mShootBallCount;
        // Colours the map is meant to use (checked by the map editor).
        public int mBallColorCount;
    }
}
