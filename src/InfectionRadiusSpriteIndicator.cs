/*
 * Resizes a UI sprite to preview the infection radius set on a slider. Both sides become
 * defaultSize times the slider value, and the size updates on each slider change.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfectionRadiusSpriteIndicator : MonoBehaviour
{
    public Slider infectionRadiusSlider;
    public float defaultSize = 20f;

    private RectTransform rect;


    void Start()
    {
        rect = GetComponent<RectTransform>();

        infectionRadiusSlider.onValueChanged.AddListener(delegate {
            UpdateInfectionRadiusSpriteIndicator(infectionRadiusSlider.value);
        });

        // Applies the slider's current value once, so the sprite matches before any change.
        UpdateInfectionRadiusSpriteIndicator(infectionRadiusSlider.value);
    }

    public void UpdateInfectionRadiusSpriteIndicator(float value)
    {
        // With defaultSize 20 and a slider value of 1.5, the sprite becomes 30 by 30.
        rect.sizeDelta = new Vector2(defaultSize * value, defaultSize * value);
    }
}
