// Stand-in for UnityEngine.SocialPlatforms: the user and achievement interfaces that the Combu account classes implement.
using System;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState
	{
		Online,
		Offline
	}

	public interface IUserProfile
	{
		string userName { get; }
		UserState state { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		void ReportProgress(Action<bool> callback);
	}
}
