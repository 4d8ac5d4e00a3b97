namespace Landetor
{
	/// <summary>
	/// The marker an urgent InteractableExt shows over its entity until someone talks to it or
	/// interacts with it. It follows the entity; HUD hides urgent popups with the price popups
	/// while the letterbox or the black fade is on.
	/// </summary>
	public class UrgentPopup : Popup
	{
	}
}
