// Stand-in for Combu.Achievement: an achievement that the server defines, with the local user's progress
// (0 to 1).
using System;
using UnityEngine.SocialPlatforms;

namespace Combu
{
	public class Achievement : IAchievement
	{
		public Achievement()
		{
		}

		internal Achievement(AchievementRecord record, double progress)
		{
			id = record.id;
			title = record.title;
			description = record.description;
			percentCompleted = progress;
		}

		public string id { get; set; }

		public string title { get; private set; }

		public string description { get; private set; }

		public double percentCompleted { get; set; }

		public bool completed
		{
			get { return percentCompleted >= 1; }
		}

		// Adds percentCompleted to the local user's progress on the server.
		public void ReportProgress(Action<bool> callback)
		{
			long session = CombuRequests.Session;
			string achievementId = id;
			double added = percentCompleted;
			CombuRequests.Send(() => callback(CombuServer.ReportProgress(session, achievementId, added)));
		}
	}
}
