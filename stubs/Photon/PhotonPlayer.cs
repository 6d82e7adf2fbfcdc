// Stand-in for PUN's PhotonPlayer: a player in the room, known by its actor number.
public class PhotonPlayer
{
	internal int id;

	internal PhotonPlayer(int id)
	{
		this.id = id;
	}

	// The local player's number is -1 until it enters a room.
	public int ID
	{
		get { return id; }
	}

	public override string ToString()
	{
		return "#" + id;
	}
}
