using System;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One row of the gear ratios panel: its slider and the speed and rpm labels.
/// </summary>
[Serializable]
public class Gear
{
	public Slider gearSlider;
	public TMP_Text gearValue;
	public TMP_Text rpmValue;
}
