/*
 * Moves invisible collision walls to the edges of the visible game area. Start hides their meshes
 * and, 0.1 s later, SetupWallPos places the left, right and bottom walls on the camera viewport
 * edges. It puts the top wall level with the lower edge of the top UI panel.
 */
using UnityEngine;

public class Walls : MonoBehaviour {

    public GameObject m_LeftWall;
    public GameObject m_RightWall;
    public GameObject m_TopWall;
    public GameObject m_BottomWall;
    public GameObject m_UIUpPanel;
    public Canvas m_UIPanelCanvas;

	// Use this for initialization
	void Start ()
    {
        m_LeftWall.GetComponent<MeshRenderer>().enabled = false;
        m_RightWall.GetComponent<MeshRenderer>().enabled = false;
        m_TopWall.GetComponent<MeshRenderer>().enabled = false;
        m_BottomWall.GetComponent<MeshRenderer>().enabled = false;

        // Runs through Invoke, so the rects and camera are read 0.1 s after Start rather than in
        // it.
        Invoke("SetupWallPos", 0.1f);
    }

    void SetupWallPos()
    {
        Vector3 leftDownPos = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
        Vector3 rightUpPos = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));

        // Only the axis that matters changes for each wall; its other coordinates keep their scene
        // values.
        Vector3 tmpPos = m_LeftWall.transform.position;
        tmpPos.x = leftDownPos.x;
        m_LeftWall.transform.position = tmpPos;

        tmpPos = m_BottomWall.transform.position;
        tmpPos.y = leftDownPos.y;
        m_BottomWall.transform.position = tmpPos;

        tmpPos = m_RightWall.transform.position;
        tmpPos.x = rightUpPos.x;
        m_RightWall.transform.position = tmpPos;

        RectTransform childRect = m_UIUpPanel.transform as RectTransform;
        RectTransform parentRect = m_UIPanelCanvas.transform as RectTransform;

        // This is the panel's height h, despite the variable's name.
        float distToParentBottom = childRect.rect.yMax - childRect.rect.yMin;
        float distToParentTop = childRect.anchoredPosition.y - (-(distToParentBottom / 2f));
        
        // This reduces to 1 - (h/2 - anchoredY) / canvasHeight. For example, a panel 200 high with
        // anchoredY -100 on a 1920 canvas gives 1 - 200/1920 ≈ 0.896.
        float viewportTopPosOffset = 1 - (-distToParentTop + distToParentBottom) / parentRect.sizeDelta.y;

        // Converts the viewport fraction to a world y at the left edge; only y is used.
        float worldPosY = Camera.main.ViewportToWorldPoint(new Vector3(0f, viewportTopPosOffset, 0f)).y;

        tmpPos = m_TopWall.transform.position;
        tmpPos.y = worldPosY;

        m_TopWall.transform.position = tmpPos;

    }
}
