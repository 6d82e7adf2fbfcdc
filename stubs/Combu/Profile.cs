// Stand-in for Combu.Profile: another account as the server shows it (name, ids, online state).
using UnityEngine.SocialPlatforms;

namespace Combu
{
	public class Profile : IUserProfile
	{
		internal long m_id;
		internal UserState m_state = UserState.Offline;

		public string userName { get; set; }

		public long idLong
		{
			get { return m_id; }
		}

		public string id
		{
			get { return m_id.ToString(); }
		}

		public UserState state
		{
			get { return m_state; }
		}

		internal static Profile From(UserRecord record)
		{
			Profile profile = new Profile();
			profile.m_id = record.id;
			profile.userName = record.userName;
			profile.m_state = CombuServer.StateOf(record);
			return profile;
		}
	}
}
