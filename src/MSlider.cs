using UnityEngine;

/// <summary>
/// value is 1 when full.
/// </summary>
public class MSlider : MUIComponent {
	public float value = 1;
}
