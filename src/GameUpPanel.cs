using UnityEngine;

/// <summary>
/// Holds no behaviour; Walls reads the panel's RectTransform directly.
/// </summary>
public class GameUpPanel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
}
