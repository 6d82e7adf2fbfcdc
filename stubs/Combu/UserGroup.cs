// Stand-in for Combu.UserGroup: a group of accounts (the game's packs) with an owner and members.
using System;
using System.Collections.Generic;

namespace Combu
{
	public class UserGroup
	{
		public long id { get; private set; }

		public string name { get; set; }

		public Profile owner { get; set; }

		public long idOwner
		{
			get { return owner == null ? 0 : owner.idLong; }
		}

		// The members, without the owner.
		public User[] users { get; private set; }

		public UserGroup()
		{
			users = new User[0];
		}

		static UserGroup From(GroupRecord record)
		{
			UserGroup group = new UserGroup();
			group.id = record.id;
			group.name = record.name;
			group.owner = Profile.From(CombuServer.FindUser(record.idOwner));
			List<User> members = new List<User>();
			foreach (long member in record.members)
			{
				UserRecord user = CombuServer.FindUser(member);
				if (user != null)
				{
					members.Add(User.From(user, false));
				}
			}
			group.users = members.ToArray();
			return group;
		}

		// A new group is made with the local user as its owner; a loaded one is renamed.
		public void Save(Action<bool, string> callback)
		{
			long session = CombuRequests.Session;
			long groupId = id;
			string groupName = name;
			CombuRequests.Send(() =>
			{
				GroupRecord record;
				string error = CombuServer.SaveGroup(session, groupId, groupName, out record);
				if (error == null)
				{
					id = record.id;
					if (owner == null || owner.idLong != record.idOwner)
					{
						owner = Profile.From(CombuServer.FindUser(record.idOwner));
					}
				}
				CombuRequests.Answer(callback, error);
			});
		}

		public void Delete(Action<bool, string> callback)
		{
			long session = CombuRequests.Session;
			long groupId = id;
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.DeleteGroup(session, groupId)));
		}

		public void Join(string[] userNames, Action<bool, string> callback)
		{
			long session = CombuRequests.Session;
			long groupId = id;
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.JoinGroup(session, groupId, userNames)));
		}

		public void Leave(string[] userNames, Action<bool, string> callback)
		{
			long session = CombuRequests.Session;
			long groupId = id;
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.LeaveGroup(session, groupId, userNames)));
		}

		// The groups that this user owns.
		public static void Load(long idOwner, Action<UserGroup[], string> callback)
		{
			LoadWhere(g => g.idOwner == idOwner, callback);
		}

		// The groups that this user is a member of.
		public static void LoadMembership(long idUser, Action<UserGroup[], string> callback)
		{
			LoadWhere(g => g.members.Contains(idUser), callback);
		}

		static void LoadWhere(Func<GroupRecord, bool> which, Action<UserGroup[], string> callback)
		{
			long session = CombuRequests.Session;
			CombuRequests.Send(() =>
			{
				List<GroupRecord> records;
				string error = CombuServer.Groups(session, which, out records);
				callback(error == null ? records.ConvertAll(From).ToArray() : null, error ?? "");
			});
		}
	}
}
