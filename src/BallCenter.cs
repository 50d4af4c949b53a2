using UnityEngine;

// Marker on the cluster's centre (prefab "BallPrefabs/BallCenter"). The map's balls are its children
// and turn with its Rigidbody; FishMgr looks up its FishPos_* children.
public class BallCenter : MonoBehaviour
{
}
