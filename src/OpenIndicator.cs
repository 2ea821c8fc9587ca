/*
 * Shows one of two indicator objects to match the isOpen flag of the House_Base on this object or
 * a parent. Start hides both. EnableIndicators turns them on and at once shows only the matching
 * one, and after that Update re-checks the flag every frame until DisableIndicators hides both
 * again.
 */
using UnityEngine;

public class OpenIndicator : MonoBehaviour
{
    public bool indicatorsEnabled;
    public GameObject openIndicator;
    public GameObject closedIndicator;

    private House_Base house_Base;

    void Start()
    {
        house_Base = GetComponentInParent<House_Base>();
        DisableIndicators();
    }

    void Update()
    {
        if (indicatorsEnabled)
        {
            // Polled every frame, so a change to isOpen shows up without any call from the house.
            if (house_Base.isOpen)
            {
                SetIndicatorOpen();
            }
            else
            {
                SetIndicatorClosed();
            }
        }
    }

    public void UpdateIndicators()
    {
        if (house_Base.isOpen)
        {
            SetIndicatorOpen();
        }
        else
        {
            SetIndicatorClosed();
        }
    }

    public void EnableIndicators()
    {
        openIndicator.SetActive(true);
        closedIndicator.SetActive(true);
        UpdateIndicators();
        indicatorsEnabled = true;
    }

    public void DisableIndicators()
    {
        openIndicator.SetActive(false);
        closedIndicator.SetActive(false);
        indicatorsEnabled = false;
    }

    void SetIndicatorOpen()
    {
        openIndicator.SetActive(true);
        closedIndicator.SetActive(false);
    }
    void SetIndicatorClosed()
    {
        openIndicator.SetActive(false);
        closedIndicator.SetActive(true);
    }
}
