// Stand-in for Rewired's InputAction: one action of the input setup, registered by the host through ReInput.mapping.AddAction.
namespace Rewired
{
	public class InputAction
	{
		internal InputAction(int id, string name, InputActionType type, int categoryId, bool userAssignable,
			string descriptiveName, string positiveDescriptiveName, string negativeDescriptiveName)
		{
			this.id = id;
			this.name = name;
			this.type = type;
			this.categoryId = categoryId;
			this.userAssignable = userAssignable;
			this.descriptiveName = descriptiveName ?? name;
			this.positiveDescriptiveName = positiveDescriptiveName ?? this.descriptiveName;
			this.negativeDescriptiveName = negativeDescriptiveName ?? this.descriptiveName;
		}

		public int id { get; }
		public string name { get; }
		public InputActionType type { get; }
		public int categoryId { get; }
		public bool userAssignable { get; }
		public string descriptiveName { get; }
		public string positiveDescriptiveName { get; }
		public string negativeDescriptiveName { get; }
	}
}
