// Stand-in for Combu.User and Combu.eContactType: an account of the server; the local user (CombuManager.localUser)
// registers, logs in, changes its data and keeps its contacts through it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace Combu
{
	public enum eContactType
	{
		Friend,
		Request,
		Ignore
	}

	public class User : Profile
	{
		bool m_authenticated;
		readonly Hashtable m_customData = new Hashtable();
		IUserProfile[] m_friends = new IUserProfile[0];
		Profile[] m_requests = new Profile[0];

		public string email { get; set; }

		public string password { get; set; }

		public DateTime lastSeen { get; private set; }

		public bool authenticated
		{
			get { return m_authenticated; }
		}

		public Hashtable customData
		{
			get { return m_customData; }
		}

		// The contacts of the type last loaded (but requests).
		public IUserProfile[] friends
		{
			get { return m_friends; }
		}

		// The users whose friend requests to this user wait for an answer, as last loaded.
		public Profile[] requests
		{
			get { return m_requests; }
		}

		internal static User From(UserRecord record, bool authenticated)
		{
			User user = new User();
			user.m_id = record.id;
			user.userName = record.userName;
			user.email = record.email;
			user.lastSeen = record.lastSeen;
			user.m_authenticated = authenticated;
			user.m_state = authenticated ? UserState.Online : CombuServer.StateOf(record);
			foreach (KeyValuePair<string, string> entry in record.customData)
			{
				user.m_customData[entry.Key] = entry.Value;
			}
			return user;
		}

		long Session
		{
			get { return m_authenticated ? m_id : 0; }
		}

		// A new user (no id yet) registers with its name, password, email and custom data; the logged-in user saves
		// its email and custom data. Custom data comes back from the server as text.
		public void Update(Action<bool, string> callback)
		{
			long session = Session;
			bool registering = session == 0 && m_id == 0;
			string name = userName;
			string pass = password;
			string mail = email;
			Hashtable data = new Hashtable(m_customData);
			CombuRequests.Send(() =>
			{
				string error;
				if (registering)
				{
					UserRecord record;
					error = CombuServer.Register(name, pass, mail, data, out record);
					if (error == null)
					{
						m_id = record.id;
					}
				}
				else
				{
					error = CombuServer.UpdateUser(session, mail, data);
				}
				CombuRequests.Answer(callback, error);
			});
		}

		// Logs in the account that this platform id is linked to.
		public void AuthenticatePlatform(string platformName, string platformId, Action<bool, string> callback)
		{
			CombuRequests.Send(() =>
			{
				UserRecord record;
				string error = CombuServer.LoginWithPlatform(platformName, platformId, out record);
				if (error == null)
				{
					CombuManager.localUser = From(record, true);
				}
				CombuRequests.Answer(callback, error);
			});
		}

		public void LinkPlatform(string platformName, string platformId, Action<bool, string> callback)
		{
			long session = Session;
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.LinkPlatform(session, platformName, platformId)));
		}

		public void ChangePassword(string newPassword, Action<bool, string> callback)
		{
			long session = Session;
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.ChangePassword(session, newPassword)));
		}

		// Sets a new password with the code that ResetPassword gave the account (found by id, or by name when id is 0).
		public static void ChangePassword(long id, string userName, string code, string newPassword, Action<bool, string> callback)
		{
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.ChangePasswordWithCode(id, userName, code, newPassword)));
		}

		public static void ResetPassword(string email, Action<bool, string> callback)
		{
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.ResetPassword(email)));
		}

		public void AddContact(string userName, eContactType type, Action<bool, string> callback)
		{
			long session = Session;
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.AddContact(session, userName, type)));
		}

		public void RemoveContact(string userName, Action<bool, string> callback)
		{
			long session = Session;
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.RemoveContact(session, userName)));
		}

		// Loads the requests into requests, the other types into friends.
		public void LoadFriends(eContactType type, Action<bool> callback)
		{
			long session = Session;
			CombuRequests.Send(() =>
			{
				List<UserRecord> records;
				string error = CombuServer.Contacts(session, type, out records);
				if (error == null)
				{
					Profile[] profiles = records.ConvertAll(Profile.From).ToArray();
					if (type == eContactType.Request)
					{
						m_requests = profiles;
					}
					else
					{
						m_friends = profiles;
					}
				}
				callback(error == null);
			});
		}

		internal void LoggedOut()
		{
			m_authenticated = false;
			m_state = UserState.Offline;
		}
	}
}
