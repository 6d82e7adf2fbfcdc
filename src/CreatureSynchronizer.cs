using UnityEngine;

public class CreatureSynchronizer : Photon.MonoBehaviour
{
	private CreatureMover creatureMover;

	private Physiology physiology;

	private CreatureFSM fsm;

	private WolfWalker wolfWalker;

	private PupFSM pupFSM;

	public void Awake()
	{
		creatureMover = GetComponent<CreatureMover>();
		physiology = GetComponent<Physiology>();
		fsm = GetComponent<CreatureFSM>();
		wolfWalker = GetComponent<WolfWalker>();
		pupFSM = GetComponent<PupFSM>();
	}

	/// <summary>
	/// Reads must mirror writes exactly in order and type, so a new field must be added at the same
	/// position in both branches; fsm.Serialize and fsm.Deserialize must stay paired in the same
	/// way.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(base.transform.position);
			stream.SendNext(base.transform.rotation);
			stream.SendNext(base.rigidbody.isKinematic);
			stream.SendNext(base.rigidbody.velocity);
			stream.SendNext(base.rigidbody.angularVelocity);
			stream.SendNext(creatureMover.GetDesiredDirection());
			stream.SendNext(creatureMover.GetSpeed());
			stream.SendNext(creatureMover.GetRotationSpeed());
			stream.SendNext(creatureMover.GetSignedAngularSpeed());
			stream.SendNext(creatureMover.IsWalkingBackwards());
			stream.SendNext(creatureMover.constrainToGround);
			stream.SendNext(creatureMover.alignSidewaysWithGround);
			stream.SendNext(creatureMover.GetAlignSidewaysWithGroundRatio());
			stream.SendNext(physiology.health);
			stream.SendNext(physiology.energy);
			stream.SendNext(physiology.Experience);
			fsm.Serialize(stream);
		}
		else
		{
			Vector3 position = (Vector3)stream.ReceiveNext();
			Quaternion rotation = (Quaternion)stream.ReceiveNext();
			// The position and rotation are read even when not applied, since skipping a read
			// would shift every later value.
			if (pupFSM == null || !pupFSM.IsBeingCarried())
			{
				base.transform.position = position;
				base.transform.rotation = rotation;
			}
			// Kinematic is applied first so that velocities are only set on a body that physics is
			// moving.
			base.rigidbody.isKinematic = (bool)stream.ReceiveNext();
			Vector3 velocity = (Vector3)stream.ReceiveNext();
			Vector3 angularVelocity = (Vector3)stream.ReceiveNext();
			if (!base.rigidbody.isKinematic)
			{
				base.rigidbody.velocity = velocity;
				base.rigidbody.angularVelocity = angularVelocity;
			}
			Vector3 desiredDirection = (Vector3)stream.ReceiveNext();
			float speed = (float)stream.ReceiveNext();
			float rotationSpeed = (float)stream.ReceiveNext();
			float signedAngularSpeed = (float)stream.ReceiveNext();
			bool walkingBackwards = (bool)stream.ReceiveNext();
			bool constrainToGround = (bool)stream.ReceiveNext();
			bool alignSidewaysWithGround = (bool)stream.ReceiveNext();
			float alignSidewaysWithGroundRatio = (float)stream.ReceiveNext();
			if (wolfWalker == null || !wolfWalker.IsHangBiting())
			{
				creatureMover.Deserialize(desiredDirection, speed, rotationSpeed, signedAngularSpeed, walkingBackwards, constrainToGround, alignSidewaysWithGround, alignSidewaysWithGroundRatio);
			}
			physiology.health = (float)stream.ReceiveNext();
			physiology.energy = (float)stream.ReceiveNext();
			// Each cast must match the sent type: Experience travels as an int, while health and
			// energy travel as floats.
			physiology.Experience = (int)stream.ReceiveNext();
			fsm.Deserialize(stream);
		}
	}
}
