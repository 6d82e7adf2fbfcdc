// Stand-in for PUN's PhotonView: a networked object's view id and owner. RPC runs the [RPC] method of that name on
// the scripts of its GameObject here when the targets include the local player, and sends it through the server to
// the copies of the view in the other players' start programs.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static int lastSceneViewId;
	internal static bool instantiating;

	int id;
	int ownerActor;
	internal GameObject instantiatedObject;

	internal static void Reset()
	{
		views.Clear();
		lastSceneViewId = 0;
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

	internal void Register(int viewId, int owner)
	{
		id = viewId;
		ownerActor = owner;
		views[id] = this;
	}

	// Each level numbers its views from 1, passing over those of objects kept from the level before, so that the
	// start programs of a room give a view of the same scene the same id.
	internal static void LevelLoading()
	{
		lastSceneViewId = 0;
	}

	// A view of the scene gets its id as it wakes; PhotonNetwork.Instantiate gives its views theirs afterwards.
	void Awake()
	{
		if (id == 0 && !instantiating)
		{
			do
			{
				lastSceneViewId++;
			}
			while (views.ContainsKey(lastSceneViewId));
			Register(lastSceneViewId, 0);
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
		bool buffered = target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered;
		if (target == PhotonTargets.MasterClient)
		{
			if (PhotonNetwork.isMasterClient)
			{
				Execute(methodName, parameters);
			}
			else
			{
				Send("master", methodName, parameters, false);
			}
			return;
		}
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered)
		{
			Execute(methodName, parameters);
		}
		Send("others", methodName, parameters, buffered);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (!InRoom(methodName))
		{
			return;
		}
		if (targetPlayer == PhotonNetwork.player)
		{
			Execute(methodName, parameters);
		}
		else
		{
			Send(targetPlayer.ID, methodName, parameters, false);
		}
	}

	void Send(JsonNode to, string methodName, object[] parameters, bool buffered)
	{
		PhotonNetwork.Send(to, buffered, new JsonObject { ["type"] = "rpc", ["view"] = id, ["method"] = methodName,
			["args"] = PhotonClient.EncodeAll(parameters) });
	}

	// Whether a script of the object streams its state with OnPhotonSerializeView.
	internal bool Serializes()
	{
		return SerializeMethods().Count > 0;
	}

	// Writes the stream of every such script in turn, or reads one back into them in the same order.
	internal void Serialize(PhotonStream stream)
	{
		foreach (KeyValuePair<UnityEngine.MonoBehaviour, MethodInfo> m in SerializeMethods())
		{
			try
			{
				m.Value.Invoke(m.Key, new object[] { stream, new PhotonMessageInfo() });
			}
			catch (TargetInvocationException e)
			{
				Engine.Report(e);
			}
		}
	}

	List<KeyValuePair<UnityEngine.MonoBehaviour, MethodInfo>> SerializeMethods()
	{
		List<KeyValuePair<UnityEngine.MonoBehaviour, MethodInfo>> found = new List<KeyValuePair<UnityEngine.MonoBehaviour, MethodInfo>>();
		foreach (UnityEngine.MonoBehaviour script in GetComponents<UnityEngine.MonoBehaviour>())
		{
			MethodInfo m = script.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null)
			{
				found.Add(new KeyValuePair<UnityEngine.MonoBehaviour, MethodInfo>(script, m));
			}
		}
		return found;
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

	internal void Execute(string methodName, object[] args)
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
