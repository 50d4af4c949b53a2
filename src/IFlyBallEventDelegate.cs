using UnityEngine;

// Receives what a shot ball runs into.
public interface IFlyBallEventDelegate
{
    void OnFlyBallHitBall(GameObject hitBall, Vector3 hitDir);
    // count is the number of walls this ball has hit so far.
    void OnFlyballHitWall(GameObject hitWall, int count);
    void OnFlyballHitCenter(GameObject center, Vector3 flyDir);
}
