/*
 * Makes a UI slider act as a throttle: it starts at zero, returns to zero on release, and snaps to
 * full once it passes 0.8.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThrottleSliderController : MonoBehaviour
{


    private Slider slider;

    // Initialization

    void Start()
    {

        slider = GetComponent<Slider>();
        slider.value = 0;
    }

    public void OnSliderRelease()
    {
        slider.value = 0;
    }


    void Update()
    {

        if (slider.value > .8f)
            slider.value = 1;

    }
}
