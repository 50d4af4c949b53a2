using UnityEngine;

/// <summary>
/// The shop panel: its IAPItemButtons buy items; the result of each purchase goes to the actions
/// given to Show until the panel is closed.
/// </summary>
public class ShopMgr : MonoBehaviour
{
    private static ShopMgr mInstance = null;

    public GameObject m_Panel;

    private System.Action mSuccessAction;
    private System.Action mFailedAction;

    void Awake()
    {
        mInstance = this;
        m_Panel.SetActive(false);
    }

    public static void Show(System.Action onSuccess, System.Action onFailed)
    {
        if (mInstance == null)
        {
            return;
        }
        // A Show while open replaces the actions rather than hearing each purchase twice
        mInstance.OnCloseBtn();
        mInstance.mSuccessAction = onSuccess;
        mInstance.mFailedAction = onFailed;
        mInstance.m_Panel.SetActive(true);
        EventMgr.AddEventHandler("IapSuccess", mInstance.OnIapSuccess);
        EventMgr.AddEventHandler("IapFailed", mInstance.OnIapFailed);
    }

    public void OnCloseBtn()
    {
        m_Panel.SetActive(false);
        EventMgr.RemoveEventHandler("IapSuccess", OnIapSuccess);
        EventMgr.RemoveEventHandler("IapFailed", OnIapFailed);
    }

    // The panel stays open after a purchase, so more can be bought.
    void OnIapSuccess(object param)
    {
        mSuccessAction();
    }

    void OnIapFailed(object param)
    {
        mFailedAction();
    }
}
