// Part of the Photon stand-in: the frame loop delivers the server's answers, and a reset forgets rooms, views and the connection.
namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void ResetNetwork()
		{
			PhotonServer.Reset();
		}

		static partial void StepNetwork()
		{
			PhotonServer.Step();
		}
	}
}
