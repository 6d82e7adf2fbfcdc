// Stand-in for the Steam client behind Steamworks.NET: a fixed local user and app, achievements kept in memory,
// and the callbacks registered through Callback<T>, run by the SteamManager's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	internal static class SteamClient
	{
		internal const ulong LocalSteamId = 76561197960265729;
		internal const uint LocalAppId = 1;

		static readonly Dictionary<Type, List<Delegate>> callbacks = new Dictionary<Type, List<Delegate>>();
		static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		static int statsRequestFrame = -1;

		internal static bool StatsReceived { get; private set; }

		internal static void Reset()
		{
			callbacks.Clear();
			achievements.Clear();
			statsRequestFrame = -1;
			StatsReceived = false;
		}

		internal static void Register<T>(Callback<T>.DispatchDelegate handler)
		{
			List<Delegate> list;
			if (!callbacks.TryGetValue(typeof(T), out list))
			{
				list = new List<Delegate>();
				callbacks[typeof(T)] = list;
			}
			list.Add(handler);
		}

		static void Dispatch<T>(T value)
		{
			List<Delegate> list;
			if (callbacks.TryGetValue(typeof(T), out list))
			{
				foreach (Delegate handler in list.ToArray())
				{
					((Callback<T>.DispatchDelegate)handler)(value);
				}
			}
		}

		internal static void RequestStats()
		{
			statsRequestFrame = Time.frameCount;
		}

		// The stats of a request arrive on a later frame than the request.
		internal static void RunCallbacks()
		{
			if (statsRequestFrame >= 0 && Time.frameCount > statsRequestFrame)
			{
				statsRequestFrame = -1;
				StatsReceived = true;
				UserStatsReceived_t received = new UserStatsReceived_t();
				received.m_nGameID = (ulong)new CGameID(new AppId_t(LocalAppId));
				received.m_eResult = EResult.k_EResultOK;
				Dispatch(received);
			}
		}

		internal static bool IsAchieved(string name)
		{
			bool achieved;
			achievements.TryGetValue(name, out achieved);
			return achieved;
		}

		internal static void SetAchieved(string name)
		{
			achievements[name] = true;
		}
	}
}
