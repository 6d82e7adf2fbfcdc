using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class PhotonTests : EngineTest
{
	// A client in another host's room leaves the wind to the master: it only follows the direction the master sends.
	[Fact]
	public void JoinedClientTakesTheWindFromTheMaster()
	{
		PhotonServer.AddRoom("Pack", 4, 1, new Hashtable());
		PhotonNetwork.ConnectUsingSettings("v3.0");
		Engine.Frame();
		PhotonNetwork.JoinRoom("Pack");
		Engine.Frame();
		Assert.True(PhotonNetwork.isNonMasterClientInRoom);

		WindManager wind = new GameObject("Wind").AddComponent<WindManager>();
		wind.smallDirectionChangeMinAngle = wind.smallDirectionChangeMaxAngle = 90;
		wind.bigDirectionChangeMinAngle = wind.bigDirectionChangeMaxAngle = 90;
		wind.directionChangeDamping = 60;
		wind.OnPhotonSerializeView(new PhotonStream(false, Vector3.right), new PhotonMessageInfo());
		Engine.Frames(3);
		Assert.Equal(Vector3.right, WindManager.GetWindDirection());
		Assert.Empty(Engine.Exceptions);
	}
}
