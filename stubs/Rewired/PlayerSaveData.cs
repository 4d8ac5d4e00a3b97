// Stand-in for Rewired's PlayerSaveData and ControllerMapSaveData: copies of a player's controller maps to be saved (e.g. as XML).
using System.Collections.Generic;

namespace Rewired
{
	public class PlayerSaveData
	{
		private readonly List<ControllerMapSaveData> mMaps;

		internal PlayerSaveData(List<ControllerMapSaveData> maps)
		{
			mMaps = maps;
		}

		public IEnumerable<ControllerMapSaveData> AllControllerMapSaveData { get { return mMaps.AsReadOnly(); } }
	}

	public class ControllerMapSaveData
	{
		internal ControllerMapSaveData(Controller controller, ControllerMap map)
		{
			controllerType = controller.type;
			controllerId = controller.id;
			controllerHardwareIdentifier = controller.hardwareIdentifier;
			this.map = map;
		}

		public ControllerType controllerType { get; }
		public int controllerId { get; }
		public string controllerHardwareIdentifier { get; }
		public ControllerMap map { get; }
	}
}
