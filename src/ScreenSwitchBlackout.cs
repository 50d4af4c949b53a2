using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the screen to black, runs an action (a scene or state change) and fades back. Lives on
/// through scene loads, so the fade back continues in the new scene.
/// </summary>
public class ScreenSwitchBlackout : MonoBehaviour
{
    private static ScreenSwitchBlackout mInstance = null;

    public Image m_Image;
    private bool mDarkening;      // until the action has run

    void Awake()
    {
        mInstance = this;
        m_Image.enabled = false;
    }

    public static void Show(float seconds, System.Action action)
    {
        // Without the blackout the action still has to happen.
        if (mInstance == null)
        {
            action();
            return;
        }
        // A second switch asked for while the screen darkens (a double tap) is dropped, so the action runs once.
        if (mInstance.mDarkening)
        {
            return;
        }
        mInstance.StartCoroutine(mInstance.ShowProcess(seconds, action));
    }

    // Half the time fading in, half fading out.
    IEnumerator ShowProcess(float seconds, System.Action action)
    {
        mDarkening = true;
        float speed = 2.0f / seconds;
        Color color = new Color(0, 0, 0, 0);
        m_Image.color = color;
        m_Image.enabled = true;
        while (color.a < 1.0f)
        {
            color.a = Mathf.Min(1.0f, color.a + speed * Time.deltaTime);
            m_Image.color = color;
            yield return null;
        }

        mDarkening = false;
        action();

        while (color.a > 0.0f)
        {
            color.a = Mathf.Max(0.0f, color.a - speed * Time.deltaTime);
            m_Image.color = color;
            yield return null;
        }
        m_Image.enabled = false;
    }
}
