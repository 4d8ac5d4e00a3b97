using UnityEngine.UI;

namespace Landetor
{
	/// <summary>
	/// The game's slider: a Slider, so the option screens and the input remapper can put it in
	/// the same navigation as their UIButtons.
	/// </summary>
	public class UISlider : Slider
	{
	}
}
