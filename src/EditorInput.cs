/*
 * A single text prompt shared through a static instance. Show fills the prompt, clears the field,
 * stores both callbacks and opens the panel. The OK or cancel button hides the panel, then runs
 * its callback. Awake sets the instance and hides the panel, so it must run before Show is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map editor's text prompt: a panel with a prompt, a text field, OK and cancel buttons.
/// </summary>
public class EditorInput : MonoBehaviour
{
    private static EditorInput mInstance = null;

    public GameObject m_Panel;
    public Text m_PromptText;
    public InputField m_InputField;

    private Action<string> mOkAction;
    private Action mCancelAction;

    void Awake()
    {
        mInstance = this;
        m_Panel.SetActive(false);
    }

    public static void Show(string prompt, Action<string> onOk, Action onCancel)
    {
        mInstance.m_PromptText.text = prompt;
        mInstance.m_InputField.text = string.Empty;
        mInstance.mOkAction = onOk;
        mInstance.mCancelAction = onCancel;
        mInstance.m_Panel.SetActive(true);
    }

    public static bool IsVisible()
    {
        return mInstance != null && mInstance.m_Panel.activeSelf;
    }

    public void OnOkBtn()
    {
        m_Panel.SetActive(false);
        // The panel is hidden first, so this callback may call Show again to open a new prompt.
        mOkAction(m_InputField.text);
    }

    public void OnCancelBtn()
    {
        m_Panel.SetActive(false);
        if (mCancelAction != null)
        {
            mCancelAction();
        }
    }
}
