// Stand-in for Colorful's CC_BrightnessContrastGamma effect: plain, keeps its settings and changes no image.
using UnityEngine;

public class CC_BrightnessContrastGamma : MonoBehaviour
{
	public float brightness = 0f;
	public float contrast = 0f;
	public float gamma = 1f;
}
