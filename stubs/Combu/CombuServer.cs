// Stand-in for the Combu account server: users, contacts, mail, groups, files, news and achievements, kept in
// server.json of the server's folder (the files' contents beside it, under files/): the folder that the COMBU_SERVER
// environment variable names, which the start programs on this machine share, else Combu/ of the data directory.
// The server reads the file again when another program has written it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Combu
{
	/// <summary>
	/// Unlike the real Combu server, a PHP web service over a MySQL database, this one runs inside
	/// the game: the queued client requests call these static methods directly. Every read goes
	/// through Data, which loads server.json again only when its path or write time has changed,
	/// and changes are written back as the whole file. The record classes are the file's rows. Ids
	/// for users, mail, groups and files all come from the one lastId counter. Most methods answer
	/// null on success and an error text otherwise.
	/// </summary>
	internal sealed class UserRecord
	{
		public long id;
		public string userName;
		public string email;
		public string salt;
		public string passwordHash;
		public Dictionary<string, string> customData = new Dictionary<string, string>();
		public Dictionary<string, string> platforms = new Dictionary<string, string>();
		public DateTime lastSeen;
		public bool loggedIn;
		public string resetCode;
	}

	internal sealed class ContactRecord
	{
		public long idUser;
		public long idContact;
		public eContactType type;
	}

	internal sealed class MailRecord
	{
		public long id;
		public long idSender;
		public long idReceiver;
		public string subject;
		public string message;
		public DateTime sendDate;
		public bool isRead;
		public bool deletedBySender;
		public bool deletedByReceiver;
	}

	internal sealed class GroupRecord
	{
		public long id;
		public long idOwner;
		public string name;
		public List<long> members = new List<long>();
	}

	internal sealed class FileRecord
	{
		public long id;
		public long idUser;
	}

	internal sealed class NewsRecord
	{
		public long id;
		public string subject;
		public string message;
	}

	internal sealed class AchievementRecord
	{
		public string id;
		public string title;
		public string description;
	}

	internal sealed class ProgressRecord
	{
		public long idUser;
		public string idAchievement;
		public double progress;
	}

	internal sealed class ServerData
	{
		public long lastId;
		public List<UserRecord> users = new List<UserRecord>();
		public List<ContactRecord> contacts = new List<ContactRecord>();
		public List<MailRecord> mails = new List<MailRecord>();
		public List<GroupRecord> groups = new List<GroupRecord>();
		public List<FileRecord> files = new List<FileRecord>();
		public List<NewsRecord> news = new List<NewsRecord>();
		public List<AchievementRecord> achievements = new List<AchievementRecord>();
		public List<ProgressRecord> progress = new List<ProgressRecord>();
	}

	public static class CombuServer
	{
		internal const string NotAuthenticated = "User is not authenticated";
		internal const string CredentialsInvalid = "Credentials are invalid";
		internal const string UserNameRequired = "A username is required";
		internal const string PasswordRequired = "A password is required";
		internal const string EmailInvalid = "A valid email is required";
		internal const string EmailTaken = "Email already registered";
		internal const string UserNameTaken = "This username has already been taken";
		internal const string EmailNotFound = "No account is registered with this email";
		internal const string ResetUserNotFound = "User does not exist";
		internal const string CodeInvalid = "Code is not valid";
		internal const string PlatformNotLinked = "No account is linked to this platform id";
		internal const string PlatformLinkedElsewhere = "This platform id is linked to another account";
		internal const string UserNotFound = "This user does not exist";
		internal const string ContactSelf = "You cannot add yourself as contact";
		internal const string MailSelf = "You cannot send mail to yourself";
		internal const string NoRecipients = "No recipients";
		internal const string MailNotFound = "Message not found";
		internal const string GroupNameInvalid = "Invalid group name";
		internal const string GroupNotFound = "Group not found";
		internal const string NotGroupOwner = "Only the owner can change the group";
		internal const string FileNotFound = "File not found";

		// A user counts as online while logged in and seen within this time.
		static readonly TimeSpan OnlineWindow = TimeSpan.FromMinutes(10);
		const int HashIterations = 10000;

		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		static ServerData data;
		static string loadedFrom;
		static DateTime loadedWriteTime;

		static string Folder
		{
			get
			{
				string shared = Environment.GetEnvironmentVariable("COMBU_SERVER");
				return string.IsNullOrEmpty(shared) ? Path.Combine(Engine.DataDirectory, "Combu") : Path.GetFullPath(shared);
			}
		}

		static string DataFile
		{
			get { return Path.Combine(Folder, "server.json"); }
		}

		static ServerData Data
		{
			get
			{
				Load();
				return data;
			}
		}

		static void Load()
		{
			string file = DataFile;
			DateTime written = File.GetLastWriteTimeUtc(file);
			if (data == null || loadedFrom != file || loadedWriteTime != written)
			{
				data = File.Exists(file) ? JsonSerializer.Deserialize<ServerData>(File.ReadAllText(file), Options) : new ServerData();
				loadedFrom = file;
				loadedWriteTime = written;
			}
		}

		// The next request reads the file again.
		internal static void Unload()
		{
			data = null;
			loadedFrom = null;
		}

		// The file is written whole beside its place and then moved there, so that another program never reads half of it.
		static void Save()
		{
			Directory.CreateDirectory(Folder);
			string written = DataFile + "." + Environment.ProcessId + ".tmp";
			File.WriteAllText(written, JsonSerializer.Serialize(data ?? Data, Options));
			loadedWriteTime = File.GetLastWriteTimeUtc(written);
			File.Move(written, DataFile, true);
		}

		static long NextId()
		{
			return ++Data.lastId;
		}

		// The client's first request: the server reads its file.
		internal static void Connect()
		{
			Load();
		}

		// ---- Users ----

		internal static UserRecord FindUser(long id)
		{
			return Data.users.FirstOrDefault(u => u.id == id);
		}

		internal static UserRecord FindUser(string userName)
		{
			return Data.users.FirstOrDefault(u => string.Equals(u.userName, userName, StringComparison.OrdinalIgnoreCase));
		}

		static UserRecord FindByEmail(string email)
		{
			return Data.users.FirstOrDefault(u => string.Equals(u.email, email, StringComparison.OrdinalIgnoreCase));
		}

		internal static UserState StateOf(UserRecord user)
		{
			return user.loggedIn && DateTime.UtcNow - user.lastSeen < OnlineWindow ? UserState.Online : UserState.Offline;
		}

		// The session's user, seen now; null if the session is not logged in (or its account is gone).
		static UserRecord Session(long sessionId)
		{
			UserRecord user = sessionId == 0 ? null : FindUser(sessionId);
			if (user != null)
			{
				user.lastSeen = DateTime.UtcNow;
			}
			return user;
		}

		static bool ValidEmail(string email)
		{
			if (string.IsNullOrEmpty(email) || email.Trim() != email || email.Contains(" "))
			{
				return false;
			}
			int at = email.IndexOf('@');
			return at > 0 && at == email.LastIndexOf('@') && at < email.Length - 1;
		}

		static void SetPassword(UserRecord user, string password)
		{
			byte[] salt = RandomNumberGenerator.GetBytes(16);
			user.salt = Convert.ToBase64String(salt);
			user.passwordHash = Convert.ToBase64String(Hash(password, salt));
		}

		static bool PasswordMatches(UserRecord user, string password)
		{
			if (user.salt == null || user.passwordHash == null)
			{
				return false;
			}
			byte[] expected = Convert.FromBase64String(user.passwordHash);
			return CryptographicOperations.FixedTimeEquals(expected, Hash(password, Convert.FromBase64String(user.salt)));
		}

		static byte[] Hash(string password, byte[] salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(password, salt, HashIterations, HashAlgorithmName.SHA256, 32);
		}

		static void CopyCustomData(Hashtable from, UserRecord to)
		{
			if (from == null)
			{
				return;
			}
			foreach (DictionaryEntry entry in from)
			{
				to.customData[Convert.ToString(entry.Key, System.Globalization.CultureInfo.InvariantCulture)] =
					entry.Value == null ? null : Convert.ToString(entry.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		internal static string Register(string userName, string password, string email, Hashtable customData, out UserRecord user)
		{
			user = null;
			if (string.IsNullOrEmpty(userName) || userName.Trim().Length == 0)
			{
				return UserNameRequired;
			}
			if (string.IsNullOrEmpty(password))
			{
				return PasswordRequired;
			}
			if (!ValidEmail(email))
			{
				return EmailInvalid;
			}
			if (FindUser(userName) != null)
			{
				return UserNameTaken;
			}
			if (FindByEmail(email) != null)
			{
				return EmailTaken;
			}
			user = new UserRecord { id = NextId(), userName = userName, email = email, lastSeen = DateTime.UtcNow };
			SetPassword(user, password);
			CopyCustomData(customData, user);
			Data.users.Add(user);
			Save();
			return null;
		}

		internal static string Login(string userName, string password, out UserRecord user)
		{
			user = string.IsNullOrEmpty(userName) ? null : FindUser(userName);
			if (user == null || string.IsNullOrEmpty(password) || !PasswordMatches(user, password))
			{
				user = null;
				return CredentialsInvalid;
			}
			LoggedIn(user);
			return null;
		}

		internal static string LoginWithPlatform(string platform, string platformId, out UserRecord user)
		{
			user = string.IsNullOrEmpty(platformId) ? null : Data.users.FirstOrDefault(u => u.platforms.ContainsKey(platform) && u.platforms[platform] == platformId);
			if (user == null)
			{
				return PlatformNotLinked;
			}
			LoggedIn(user);
			return null;
		}

		static void LoggedIn(UserRecord user)
		{
			user.loggedIn = true;
			user.lastSeen = DateTime.UtcNow;
			Save();
		}

		internal static void Logout(long sessionId)
		{
			UserRecord user = Session(sessionId);
			if (user != null)
			{
				user.loggedIn = false;
				Save();
			}
		}

		internal static string UpdateUser(long sessionId, string email, Hashtable customData)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			if (email != null && !string.Equals(email, user.email, StringComparison.OrdinalIgnoreCase))
			{
				if (!ValidEmail(email))
				{
					return EmailInvalid;
				}
				if (FindByEmail(email) != null)
				{
					return EmailTaken;
				}
			}
			if (email != null)
			{
				user.email = email;
			}
			CopyCustomData(customData, user);
			Save();
			return null;
		}

		internal static string ChangePassword(long sessionId, string newPassword)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			if (string.IsNullOrEmpty(newPassword))
			{
				return PasswordRequired;
			}
			SetPassword(user, newPassword);
			Save();
			return null;
		}

		// Sets a reset code on the account of that email and mails the code to that address through the mail server.
		internal static string ResetPassword(string email)
		{
			UserRecord user = string.IsNullOrEmpty(email) ? null : FindByEmail(email);
			if (user == null)
			{
				return EmailNotFound;
			}
			user.resetCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
			Save();
			using (System.Net.Mail.SmtpClient mail = new System.Net.Mail.SmtpClient(MailServer.Host, MailServer.Start()))
			{
				mail.Send("accounts@" + MailServer.Host, user.email, "Password reset", user.userName + ", your password reset code is " + user.resetCode + ".");
			}
			return null;
		}

		internal static string ChangePasswordWithCode(long id, string userName, string code, string newPassword)
		{
			UserRecord user = id > 0 ? FindUser(id) : FindUser(userName ?? "");
			if (user == null)
			{
				return ResetUserNotFound;
			}
			if (string.IsNullOrEmpty(code) || user.resetCode != code)
			{
				return CodeInvalid;
			}
			if (string.IsNullOrEmpty(newPassword))
			{
				return PasswordRequired;
			}
			SetPassword(user, newPassword);
			user.resetCode = null;
			Save();
			return null;
		}

		internal static string LinkPlatform(long sessionId, string platform, string platformId)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			if (string.IsNullOrEmpty(platform) || string.IsNullOrEmpty(platformId))
			{
				return PlatformNotLinked;
			}
			if (Data.users.Any(u => u != user && u.platforms.ContainsKey(platform) && u.platforms[platform] == platformId))
			{
				return PlatformLinkedElsewhere;
			}
			user.platforms[platform] = platformId;
			Save();
			return null;
		}

		// ---- Contacts ----

		static ContactRecord Contact(long idUser, long idContact)
		{
			return Data.contacts.FirstOrDefault(c => c.idUser == idUser && c.idContact == idContact);
		}

		static void SetContact(long idUser, long idContact, eContactType type)
		{
			ContactRecord contact = Contact(idUser, idContact);
			if (contact == null)
			{
				Data.contacts.Add(new ContactRecord { idUser = idUser, idContact = idContact, type = type });
			}
			else
			{
				contact.type = type;
			}
		}

		// A request waits on the other side until it is answered; a friend added back, or a request crossing one,
		// makes both sides friends.
		internal static string AddContact(long sessionId, string userName, eContactType type)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			UserRecord other = string.IsNullOrEmpty(userName) ? null : FindUser(userName);
			if (other == null)
			{
				return UserNotFound;
			}
			if (other == user)
			{
				return ContactSelf;
			}
			ContactRecord mine = Contact(user.id, other.id);
			ContactRecord theirs = Contact(other.id, user.id);
			if (type == eContactType.Request)
			{
				if (theirs != null && theirs.type == eContactType.Request)
				{
					SetContact(user.id, other.id, eContactType.Friend);
					theirs.type = eContactType.Friend;
				}
				else if (mine == null || mine.type != eContactType.Friend)
				{
					SetContact(user.id, other.id, eContactType.Request);
				}
			}
			else
			{
				SetContact(user.id, other.id, type);
				if (type == eContactType.Friend && theirs != null && theirs.type == eContactType.Request)
				{
					theirs.type = eContactType.Friend;
				}
			}
			Save();
			return null;
		}

		// Ends a friendship on both sides.
		internal static string RemoveContact(long sessionId, string userName)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			UserRecord other = string.IsNullOrEmpty(userName) ? null : FindUser(userName);
			if (other == null)
			{
				return UserNotFound;
			}
			ContactRecord mine = Contact(user.id, other.id);
			ContactRecord theirs = Contact(other.id, user.id);
			if (mine != null)
			{
				Data.contacts.Remove(mine);
				if (mine.type == eContactType.Friend && theirs != null && theirs.type == eContactType.Friend)
				{
					Data.contacts.Remove(theirs);
				}
			}
			Save();
			return null;
		}

		// Requests are the ones sent to this user that it has not answered; the other types are its own contacts.
		internal static string Contacts(long sessionId, eContactType type, out List<UserRecord> users)
		{
			users = null;
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			if (type == eContactType.Request)
			{
				users = Data.contacts.Where(c => c.idContact == user.id && c.type == eContactType.Request && Contact(user.id, c.idUser) == null)
					.Select(c => FindUser(c.idUser)).Where(u => u != null).ToList();
			}
			else
			{
				users = Data.contacts.Where(c => c.idUser == user.id && c.type == type)
					.Select(c => FindUser(c.idContact)).Where(u => u != null).ToList();
			}
			return null;
		}

		static bool Ignores(long idUser, long idOther)
		{
			ContactRecord contact = Contact(idUser, idOther);
			return contact != null && contact.type == eContactType.Ignore;
		}

		// ---- Mail ----

		static void AddMail(UserRecord from, UserRecord to, string subject, string message)
		{
			Data.mails.Add(new MailRecord { id = NextId(), idSender = from.id, idReceiver = to.id, subject = subject ?? "", message = message ?? "", sendDate = DateTime.UtcNow });
		}

		// A recipient who ignores the sender refuses the mail with an empty error text.
		internal static string SendMail(long sessionId, string toUserName, string subject, string message)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			UserRecord to = string.IsNullOrEmpty(toUserName) ? null : FindUser(toUserName);
			if (to == null)
			{
				return NoRecipients;
			}
			if (to == user)
			{
				return MailSelf;
			}
			if (Ignores(to.id, user.id))
			{
				return "";
			}
			AddMail(user, to, subject, message);
			Save();
			return null;
		}

		// One copy to the owner and each member, but the sender and those who ignore the sender.
		internal static string SendMailToGroup(long sessionId, long groupId, string subject, string message)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			GroupRecord group = Data.groups.FirstOrDefault(g => g.id == groupId);
			if (group == null)
			{
				return GroupNotFound;
			}
			List<UserRecord> recipients = new[] { group.idOwner }.Concat(group.members).Distinct()
				.Where(id => id != user.id && !Ignores(id, user.id)).Select(FindUser).Where(u => u != null).ToList();
			if (recipients.Count == 0)
			{
				return NoRecipients;
			}
			foreach (UserRecord to in recipients)
			{
				AddMail(user, to, subject, message);
			}
			Save();
			return null;
		}

		// Newest first.
		internal static string Mails(long sessionId, eMailList list, out List<MailRecord> mails)
		{
			mails = null;
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			IEnumerable<MailRecord> found = list == eMailList.Received
				? Data.mails.Where(m => m.idReceiver == user.id && !m.deletedByReceiver)
				: Data.mails.Where(m => m.idSender == user.id && !m.deletedBySender);
			mails = found.OrderByDescending(m => m.id).ToList();
			return null;
		}

		// Takes the mail out of this user's list; it goes when both sides have deleted it.
		internal static string DeleteMail(long sessionId, long mailId)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			MailRecord mail = Data.mails.FirstOrDefault(m => m.id == mailId && (m.idReceiver == user.id || m.idSender == user.id));
			if (mail == null)
			{
				return MailNotFound;
			}
			if (mail.idReceiver == user.id)
			{
				mail.deletedByReceiver = true;
			}
			if (mail.idSender == user.id)
			{
				mail.deletedBySender = true;
			}
			if (mail.deletedByReceiver && mail.deletedBySender)
			{
				Data.mails.Remove(mail);
			}
			Save();
			return null;
		}

		internal static string ReadMail(long sessionId, long mailId)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			MailRecord mail = Data.mails.FirstOrDefault(m => m.id == mailId && m.idReceiver == user.id && !m.deletedByReceiver);
			if (mail == null)
			{
				return MailNotFound;
			}
			mail.isRead = true;
			Save();
			return null;
		}

		// ---- News ----

		// Newest first.
		internal static List<NewsRecord> News()
		{
			return Data.news.OrderByDescending(n => n.id).ToList();
		}

		// ---- Groups ----

		static GroupRecord OwnGroup(UserRecord user, long groupId, out string error)
		{
			GroupRecord group = Data.groups.FirstOrDefault(g => g.id == groupId);
			error = group == null ? GroupNotFound : group.idOwner != user.id ? NotGroupOwner : null;
			return error == null ? group : null;
		}

		// A group without an id is made, owned by this user; else its name changes.
		internal static string SaveGroup(long sessionId, long groupId, string name, out GroupRecord group)
		{
			group = null;
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
			{
				return GroupNameInvalid;
			}
			string error = null;
			if (groupId == 0)
			{
				group = new GroupRecord { id = NextId(), idOwner = user.id, name = name };
				Data.groups.Add(group);
			}
			else if ((group = OwnGroup(user, groupId, out error)) != null)
			{
				group.name = name;
			}
			if (error == null)
			{
				Save();
			}
			return error;
		}

		internal static string DeleteGroup(long sessionId, long groupId)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			string error;
			GroupRecord group = OwnGroup(user, groupId, out error);
			if (group != null)
			{
				Data.groups.Remove(group);
				Save();
			}
			return error;
		}

		// The owner adds members.
		internal static string JoinGroup(long sessionId, long groupId, string[] userNames)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			string error;
			GroupRecord group = OwnGroup(user, groupId, out error);
			if (group == null)
			{
				return error;
			}
			List<UserRecord> joining = (userNames ?? new string[0]).Select(n => string.IsNullOrEmpty(n) ? null : FindUser(n)).ToList();
			if (joining.Count == 0 || joining.Contains(null))
			{
				return UserNotFound;
			}
			foreach (UserRecord member in joining)
			{
				if (!group.members.Contains(member.id))
				{
					group.members.Add(member.id);
				}
			}
			Save();
			return null;
		}

		// The owner removes anyone; a member removes only itself.
		internal static string LeaveGroup(long sessionId, long groupId, string[] userNames)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			GroupRecord group = Data.groups.FirstOrDefault(g => g.id == groupId);
			if (group == null)
			{
				return GroupNotFound;
			}
			List<UserRecord> leaving = (userNames ?? new string[0]).Select(n => string.IsNullOrEmpty(n) ? null : FindUser(n)).ToList();
			if (leaving.Count == 0 || leaving.Contains(null))
			{
				return UserNotFound;
			}
			if (group.idOwner != user.id && leaving.Any(u => u != user))
			{
				return NotGroupOwner;
			}
			foreach (UserRecord member in leaving)
			{
				group.members.Remove(member.id);
			}
			Save();
			return null;
		}

		internal static string Groups(long sessionId, Func<GroupRecord, bool> which, out List<GroupRecord> groups)
		{
			groups = null;
			if (Session(sessionId) == null)
			{
				return NotAuthenticated;
			}
			groups = Data.groups.Where(which).OrderBy(g => g.id).ToList();
			return null;
		}

		// ---- Files ----

		static string FilePath(long fileId)
		{
			return Path.Combine(Folder, "files", fileId + ".dat");
		}

		internal static string FileUrl(long fileId)
		{
			return new Uri(FilePath(fileId)).AbsoluteUri;
		}

		internal static string Files(long sessionId, long idUser, out List<FileRecord> files)
		{
			files = null;
			if (Session(sessionId) == null)
			{
				return NotAuthenticated;
			}
			files = Data.files.Where(f => f.idUser == idUser).OrderBy(f => f.id).ToList();
			return null;
		}

		// A file without an id is made for this user; else its contents are replaced.
		internal static string SaveFile(long sessionId, long fileId, byte[] contents, out long savedId)
		{
			savedId = 0;
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			FileRecord file;
			if (fileId == 0)
			{
				file = new FileRecord { id = NextId(), idUser = user.id };
				Data.files.Add(file);
			}
			else
			{
				file = Data.files.FirstOrDefault(f => f.id == fileId && f.idUser == user.id);
				if (file == null)
				{
					return FileNotFound;
				}
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath(file.id)));
			File.WriteAllBytes(FilePath(file.id), contents ?? new byte[0]);
			Save();
			savedId = file.id;
			return null;
		}

		internal static string DeleteFile(long sessionId, long fileId)
		{
			UserRecord user = Session(sessionId);
			if (user == null)
			{
				return NotAuthenticated;
			}
			FileRecord file = Data.files.FirstOrDefault(f => f.id == fileId && f.idUser == user.id);
			if (file == null)
			{
				return FileNotFound;
			}
			Data.files.Remove(file);
			File.Delete(FilePath(file.id));
			Save();
			return null;
		}

		// ---- Achievements ----

		// Defines an achievement, as the server's keeper does, unless the server has it already.
		public static void DefineAchievement(string id, string title, string description)
		{
			if (!Data.achievements.Any(a => a.id == id))
			{
				Data.achievements.Add(new AchievementRecord { id = id, title = title, description = description });
				Save();
			}
		}

		// The achievements that the server defines, with this user's progress.
		internal static List<KeyValuePair<AchievementRecord, double>> Achievements(long sessionId)
		{
			UserRecord user = Session(sessionId);
			List<KeyValuePair<AchievementRecord, double>> found = new List<KeyValuePair<AchievementRecord, double>>();
			if (user == null)
			{
				return found;
			}
			foreach (AchievementRecord achievement in Data.achievements)
			{
				ProgressRecord progress = Data.progress.FirstOrDefault(p => p.idUser == user.id && p.idAchievement == achievement.id);
				found.Add(new KeyValuePair<AchievementRecord, double>(achievement, progress == null ? 0 : progress.progress));
			}
			return found;
		}

		// Adds to this user's progress, up to complete (1).
		internal static bool ReportProgress(long sessionId, string achievementId, double added)
		{
			UserRecord user = Session(sessionId);
			if (user == null || !Data.achievements.Any(a => a.id == achievementId))
			{
				return false;
			}
			ProgressRecord progress = Data.progress.FirstOrDefault(p => p.idUser == user.id && p.idAchievement == achievementId);
			if (progress == null)
			{
				progress = new ProgressRecord { idUser = user.id, idAchievement = achievementId };
				Data.progress.Add(progress);
			}
			progress.progress = Math.Max(0, progress.progress + added);
			if (progress.progress > 1 - 1e-6)
			{
				progress.progress = 1;
			}
			Save();
			return true;
		}
	}
}
