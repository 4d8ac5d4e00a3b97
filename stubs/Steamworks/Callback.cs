// Stand-in for Steamworks.NET's Callback<T>: keeps the handler; Steam is not running here, so it is never called.
namespace Steamworks
{
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		private DispatchDelegate mHandler;

		private Callback(DispatchDelegate handler)
		{
			mHandler = handler;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}
	}
}
