// Stand-in for the names of Unity's legacy networking that the scripts still use; the game networks through Photon.
using System;

namespace UnityEngine
{
	// Marks a method that a remote call may reach by name.
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute
	{
	}

	// No game is ever registered with a master server, so there is nothing to unregister.
	public static class MasterServer
	{
		public static void UnregisterHost()
		{
		}
	}

	public enum NetworkConnectionError
	{
		NoError = 0,
		ConnectionFailed = 15,
	}

	public enum ConnectionTesterStatus
	{
		Error = -2,
		Undetermined = -1,
	}
}
