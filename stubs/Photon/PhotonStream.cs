// Stand-in for PUN's PhotonStream: the values of OnPhotonSerializeView, written and read back in the same order.
using System.Collections.Generic;

public class PhotonStream
{
	readonly bool writing;
	readonly List<object> data;
	int next;

	// A stream to write into, or one that reads back `received` in order.
	public PhotonStream(bool isWriting, params object[] received)
	{
		writing = isWriting;
		data = new List<object>(received ?? new object[0]);
	}

	public bool isWriting
	{
		get { return writing; }
	}

	public void SendNext(object value)
	{
		data.Add(value);
	}

	public object ReceiveNext()
	{
		return data[next++];
	}

	// What has been written, to read into another stream.
	public object[] ToArray()
	{
		return data.ToArray();
	}
}
