using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A button with two looks, one icon each. PressButton flips the look and raises the event wired
/// for a press in the state the button was in.
/// </summary>
public class ToggleButton : MonoBehaviour
{
    public Image defaultIcon;
    public Image toggledIcon;

    public UnityEvent onPressedInStartState = new UnityEvent();
    public UnityEvent onPressedInToggledState = new UnityEvent();

    private bool isToggled;

    public void SetToStartState()
    {
        isToggled = false;
        defaultIcon.gameObject.SetActive(true);
        toggledIcon.gameObject.SetActive(false);
    }

    public void SetToToggledState()
    {
        isToggled = true;
        toggledIcon.gameObject.SetActive(true);
        defaultIcon.gameObject.SetActive(false);
    }

    public void PressButton()
    {
        if (isToggled)
        {
            SetToStartState();
            onPressedInToggledState.Invoke();
        }
        else
        {
            SetToToggledState();
            onPressedInStartState.Invoke();
        }
    }
}
