// Part of the Photon stand-in: the frame loop collects the server's messages, a level load numbers the scene's views
// afresh, and a reset forgets the connection, the server served here and the views.
namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void ResetNetwork()
		{
			PhotonNetwork.Reset();
			PhotonView.Reset();
		}

		static partial void StepNetwork()
		{
			PhotonNetwork.Step();
		}

		static partial void LevelLoadingNetwork()
		{
			PhotonView.LevelLoading();
		}
	}
}
