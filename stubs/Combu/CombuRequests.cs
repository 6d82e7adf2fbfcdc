// Stand-in for the Combu client's web requests: each call waits in a queue and reaches the in-process server,
// which answers its callback, at the start of a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Combu
{
	internal static class CombuRequests
	{
		static readonly List<Action> queue = new List<Action>();

		internal static void Send(Action request)
		{
			queue.Add(request);
		}

		// The logged-in account that a request speaks for, 0 if none.
		internal static long Session
		{
			get
			{
				User user = CombuManager.localUser;
				return user != null && user.authenticated ? user.idLong : 0;
			}
		}

		// Success is no error text; the callback then gets an empty one.
		internal static void Answer(Action<bool, string> callback, string error)
		{
			callback(error == null, error ?? "");
		}

		// The items of one page (pages count from 1; a limit of 0 or less gives them all on one page).
		internal static T[] Page<T>(List<T> all, int page, int limit, out int pagesCount)
		{
			if (limit <= 0)
			{
				pagesCount = all.Count == 0 ? 0 : 1;
				return all.ToArray();
			}
			pagesCount = (all.Count + limit - 1) / limit;
			int first = (Math.Max(page, 1) - 1) * limit;
			return all.GetRange(Math.Min(first, all.Count), Math.Max(0, Math.Min(limit, all.Count - first))).ToArray();
		}

		// Requests made by the callbacks run on the next frame.
		internal static void Step()
		{
			if (queue.Count == 0)
			{
				return;
			}
			Action[] due = queue.ToArray();
			queue.Clear();
			foreach (Action request in due)
			{
				try
				{
					request();
				}
				catch (Exception e)
				{
					Engine.Report(e);
				}
			}
		}

		internal static void Reset()
		{
			queue.Clear();
			CombuManager.ResetClient();
			CombuServer.Unload();
		}
	}
}

namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void StepAccounts()
		{
			Combu.CombuRequests.Step();
		}

		static partial void ResetAccounts()
		{
			Combu.CombuRequests.Reset();
		}
	}
}
