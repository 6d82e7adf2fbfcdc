// Stand-in for PUN's Photon.MonoBehaviour: a script with its GameObject's PhotonView at hand.
namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}
}
