/*
 * Plays a configured UI click sound through the UiSoundsAudioManager singleton whenever the Button
 * on this GameObject is clicked; PlayClickClip can also be called directly.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class StandardButton : MonoBehaviour
{
    [SerializeField] private UiSoundsClipType clickClip;

    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(() => {
            OnButtonClick();
        });
    }

    void OnButtonClick()
    {
        PlayClickClip();
    }

    public void PlayClickClip()
    {
        Singleton<UiSoundsAudioManager>.Instance().PlayClip(clickClip);
    }
}
