/*
 * Holds the controller list passed as data, plus a polling info value that callers set.
 */
using System.Collections.Generic;
using Rewired;

namespace Landetor
{
	public class InputPopup : Popup
	{
		public ControllerPollingInfo PollingInfo
		{
			get;
			set;
		}

		public List<Controller> Controllers
		{
			get;
			private set;
		}

		public override void Initialize(object data, Entity owner)
		{
			base.Initialize(data, owner);
			Controllers = (data as List<Controller>);
		}
	}
}
