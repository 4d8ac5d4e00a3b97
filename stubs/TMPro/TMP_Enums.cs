// Stand-in for TextMesh Pro's text setting enums (TextAlignmentOptions, TextOverflowModes).
namespace TMPro
{
	/// <summary>A horizontal flag (left 1, center 2, right 4) joined with a vertical one (top 0x100, middle 0x200, bottom 0x400).</summary>
	public enum TextAlignmentOptions
	{
		TopLeft = 0x101,
		Top = 0x102,
		TopRight = 0x104,
		Left = 0x201,
		Center = 0x202,
		Right = 0x204,
		BottomLeft = 0x401,
		Bottom = 0x402,
		BottomRight = 0x404
	}

	public enum TextOverflowModes
	{
		Overflow = 0,
		Ellipsis = 1,
		Masking = 2,
		Truncate = 3,
		ScrollRect = 4,
		Page = 5,
		Linked = 6
	}
}
