using UnityEngine;

/// <summary>
/// A button made of a sprite and a collider: a click sends m_Message with msgParam to m_Target.
/// </summary>
public class SpriteButton : MonoBehaviour
{
    public GameObject m_Target;
    public string m_Message;
    public string msgParam;

    private bool mDisabled;

    public void SetDisabled(bool disabled)
    {
        mDisabled = disabled;
    }

    void OnMouseUpAsButton()
    {
        if (mDisabled)
        {
            return;
        }
        m_Target.SendMessage(m_Message, msgParam);
    }
}
