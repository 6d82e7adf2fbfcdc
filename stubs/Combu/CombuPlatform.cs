// Stand-in for the Combu social platform (CombuManager.platform): login and logout of the local user, and its
// achievements.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace Combu
{
	public class CombuPlatform
	{
		// On success the local user is the account logged in.
		public void Authenticate(string userName, string password, Action<bool, string> callback)
		{
			CombuRequests.Send(() =>
			{
				UserRecord record;
				string error = CombuServer.Login(userName, password, out record);
				if (error == null)
				{
					CombuManager.localUser = User.From(record, true);
				}
				CombuRequests.Answer(callback, error);
			});
		}

		public void Logout(Action callback)
		{
			long session = CombuRequests.Session;
			CombuRequests.Send(() =>
			{
				CombuServer.Logout(session);
				CombuManager.localUser = new User();
				callback();
			});
		}

		// The server's achievements with the local user's progress (none when nobody is logged in).
		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			long session = CombuRequests.Session;
			CombuRequests.Send(() =>
			{
				List<IAchievement> achievements = new List<IAchievement>();
				foreach (KeyValuePair<AchievementRecord, double> entry in CombuServer.Achievements(session))
				{
					achievements.Add(new Achievement(entry.Key, entry.Value));
				}
				callback(achievements.ToArray());
			});
		}
	}
}
