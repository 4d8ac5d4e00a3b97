// Stand-in for UnityEngine.TextAsset: the bytes and UTF-8 text of a .txt/.csv/.bytes/.xml file under Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] mBytes;
		string mText;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			mText = text ?? string.Empty;
		}

		internal TextAsset(byte[] bytes)
		{
			mBytes = bytes ?? new byte[0];
		}

		public string text
		{
			get
			{
				if (mText == null)
				{
					int start = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
					mText = Encoding.UTF8.GetString(mBytes, start, mBytes.Length - start);
				}
				return mText;
			}
		}

		public byte[] bytes { get { return mBytes ??= Encoding.UTF8.GetBytes(mText); } }

		public override string ToString() { return text; }
	}
}
