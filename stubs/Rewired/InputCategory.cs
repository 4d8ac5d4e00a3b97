// Stand-in for Rewired's InputCategory: a named category shared here by actions and controller maps.
namespace Rewired
{
	public class InputCategory
	{
		internal InputCategory(int id, string name, bool userAssignable)
		{
			this.id = id;
			this.name = name;
			this.userAssignable = userAssignable;
		}

		public int id { get; }
		public string name { get; }

		/// <summary>
		/// Maps of a user-assignable category take part in element assignment conflict checks.
		/// </summary>
		public bool userAssignable { get; internal set; }
	}
}
