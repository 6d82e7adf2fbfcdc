// Stand-in for Steamworks.Callback<T>: registers a handler that the local Steam client calls with each result of type T.
namespace Steamworks
{
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		Callback()
		{
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			SteamClient.Register(func);
			return new Callback<T>();
		}
	}
}
