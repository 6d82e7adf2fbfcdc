// Stand-in for UnityEngine.RPC: marks the methods that a networked call may invoke by name.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute
	{
	}
}
