// Stand-in for PUN's PhotonView: a networked object's view id and owner. RPC runs the [RPC] method of that name on
// the scripts of its GameObject for the targets that include the local player: no other player runs in this process.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static int lastViewId;
	internal static bool instantiating;

	int id;
	int ownerActor;
	internal GameObject instantiatedObject;

	internal static void Reset()
	{
		views.Clear();
		lastViewId = 0;
		instantiating = false;
	}

	internal static PhotonView[] All()
	{
		return new List<PhotonView>(views.Values).ToArray();
	}

	public static PhotonView Find(int viewID)
	{
		PhotonView view;
		views.TryGetValue(viewID, out view);
		return view;
	}

	public int viewID
	{
		get { return id; }
	}

	// 0 for a view of the scene, which the master client owns.
	public int ownerId
	{
		get { return ownerActor; }
	}

	public PhotonPlayer owner
	{
		get { return ownerActor == 0 ? PhotonNetwork.masterClient : PhotonNetwork.FindPlayer(ownerActor); }
	}

	public bool isMine
	{
		get { return ownerActor == 0 ? PhotonNetwork.isMasterClient : ownerActor == PhotonNetwork.player.ID; }
	}

	internal void Register(int owner)
	{
		id = ++lastViewId;
		ownerActor = owner;
		views[id] = this;
	}

	// A view of the scene gets its id as it wakes; PhotonNetwork.Instantiate gives its views theirs afterwards.
	void Awake()
	{
		if (id == 0 && !instantiating)
		{
			Register(0);
		}
	}

	void OnDestroy()
	{
		PhotonView view;
		if (views.TryGetValue(id, out view) && ReferenceEquals(view, this))
		{
			views.Remove(id);
		}
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!InRoom(methodName))
		{
			return;
		}
		switch (target)
		{
			case PhotonTargets.All:
			case PhotonTargets.AllBuffered:
				Execute(methodName, parameters);
				break;
			case PhotonTargets.MasterClient:
				if (PhotonNetwork.isMasterClient)
				{
					Execute(methodName, parameters);
				}
				break;
		}
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (InRoom(methodName) && targetPlayer == PhotonNetwork.player)
		{
			Execute(methodName, parameters);
		}
	}

	bool InRoom(string methodName)
	{
		if (PhotonNetwork.room == null)
		{
			Debug.LogError("RPC " + methodName + " was not sent: the client is not in a room.");
			return false;
		}
		return true;
	}

	void Execute(string methodName, object[] args)
	{
		args = args ?? new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour script in GetComponents<UnityEngine.MonoBehaviour>())
		{
			MethodInfo method = RpcMethod(script.GetType(), methodName, args);
			if (method == null)
			{
				continue;
			}
			found = true;
			object[] callArgs = args;
			if (method.GetParameters().Length > args.Length)
			{
				callArgs = new object[args.Length + 1];
				args.CopyTo(callArgs, 0);
				callArgs[args.Length] = new PhotonMessageInfo();
			}
			try
			{
				IEnumerator routine = method.Invoke(script, callArgs) as IEnumerator;
				if (routine != null)
				{
					script.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Engine.Report(e);
			}
		}
		if (!found)
		{
			Debug.LogError("PhotonView with ID " + id + " has no method \"" + methodName + "\" marked with the [RPC] attribute that takes these " + args.Length + " argument(s).");
		}
	}

	// The [RPC] method of that name whose parameters take the arguments, with or without a trailing PhotonMessageInfo.
	static MethodInfo RpcMethod(System.Type type, string methodName, object[] args)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (System.Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name == methodName && System.Attribute.IsDefined(m, typeof(UnityEngine.RPC), true) && Takes(m.GetParameters(), args))
				{
					return m;
				}
			}
		}
		return null;
	}

	static bool Takes(ParameterInfo[] ps, object[] args)
	{
		int count = ps.Length;
		if (count == args.Length + 1 && ps[count - 1].ParameterType == typeof(PhotonMessageInfo))
		{
			count--;
		}
		if (count != args.Length)
		{
			return false;
		}
		for (int i = 0; i < count; i++)
		{
			System.Type pt = ps[i].ParameterType;
			if (args[i] == null ? pt.IsValueType : !pt.IsInstanceOfType(args[i]))
			{
				return false;
			}
		}
		return true;
	}
}
