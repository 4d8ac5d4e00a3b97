// Stand-in for FMOD's StringWrapper: a pointer to a native UTF-8 string, read when converted to string.
using System;
using System.Runtime.InteropServices;

namespace FMOD
{
	[StructLayout(LayoutKind.Sequential)]
	public struct StringWrapper
	{
		private IntPtr nativeUtf8Ptr;

		public StringWrapper(IntPtr nativeUtf8Ptr)
		{
			this.nativeUtf8Ptr = nativeUtf8Ptr;
		}

		public static implicit operator string(StringWrapper fstring)
		{
			return fstring.nativeUtf8Ptr == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUTF8(fstring.nativeUtf8Ptr);
		}
	}
}
