// Stand-in for Combu.UserFile: a file that an account keeps on the server; url reads its contents back.
using System;
using System.Collections.Generic;

namespace Combu
{
	public class UserFile
	{
		public long id { get; private set; }

		public string url { get; private set; }

		static UserFile From(FileRecord record)
		{
			UserFile file = new UserFile();
			file.id = record.id;
			file.url = CombuServer.FileUrl(record.id);
			return file;
		}

		// The files of that user, oldest first. Files are never shared here, so includeShared changes nothing.
		public static void Load(string idUser, bool includeShared, int page, int limit, Action<UserFile[], int, int, string> callback)
		{
			long session = CombuRequests.Session;
			long owner;
			long.TryParse(idUser, out owner);
			CombuRequests.Send(() =>
			{
				List<FileRecord> records;
				string error = CombuServer.Files(session, owner, out records);
				if (error != null)
				{
					callback(null, 0, 0, error);
					return;
				}
				int pagesCount;
				FileRecord[] found = CombuRequests.Page(records, page, limit, out pagesCount);
				callback(Array.ConvertAll(found, From), records.Count, pagesCount, "");
			});
		}

		// Uploads the contents: a new file (no id yet) gets its id and url; a loaded one is replaced.
		public void Update(byte[] contents, Action<bool, string> callback)
		{
			long session = CombuRequests.Session;
			long fileId = id;
			byte[] data = contents == null ? null : (byte[])contents.Clone();
			CombuRequests.Send(() =>
			{
				long savedId;
				string error = CombuServer.SaveFile(session, fileId, data, out savedId);
				if (error == null)
				{
					id = savedId;
					url = CombuServer.FileUrl(savedId);
				}
				CombuRequests.Answer(callback, error);
			});
		}

		public static void Delete(long id, Action<bool, string> callback)
		{
			long session = CombuRequests.Session;
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.DeleteFile(session, id)));
		}
	}
}
