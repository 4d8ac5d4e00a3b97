// Stand-in for Colorful's CC_Pixelate effect: plain, keeps its scale (1 = no pixelation) and changes no image.
using UnityEngine;

public class CC_Pixelate : MonoBehaviour
{
	public float scale = 1f;
}
