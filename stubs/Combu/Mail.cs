// Stand-in for Combu.Mail and Combu.eMailList: messages between accounts, kept by the server.
using System;
using System.Collections.Generic;

namespace Combu
{
	public enum eMailList
	{
		Received,
		Sent
	}

	public class Mail
	{
		public long id { get; private set; }

		public Profile fromUser { get; private set; }

		public Profile toUser { get; private set; }

		public string subject { get; private set; }

		public string message { get; private set; }

		public DateTime sendDate { get; private set; }

		public bool isRead { get; private set; }

		static Mail From(MailRecord record)
		{
			Mail mail = new Mail();
			mail.id = record.id;
			mail.fromUser = Profile.From(CombuServer.FindUser(record.idSender));
			mail.toUser = Profile.From(CombuServer.FindUser(record.idReceiver));
			mail.subject = record.subject;
			mail.message = record.message;
			mail.sendDate = record.sendDate;
			mail.isRead = record.isRead;
			return mail;
		}

		// Newest first; the callback gets the page, the number of mails and of pages, and the error text.
		public static void Load(eMailList list, int page, int limit, Action<Mail[], int, int, string> callback)
		{
			long session = CombuRequests.Session;
			CombuRequests.Send(() =>
			{
				List<MailRecord> records;
				string error = CombuServer.Mails(session, list, out records);
				if (error != null)
				{
					callback(null, 0, 0, error);
					return;
				}
				int pagesCount;
				MailRecord[] found = CombuRequests.Page(records, page, limit, out pagesCount);
				callback(Array.ConvertAll(found, From), records.Count, pagesCount, "");
			});
		}

		public static void Send(string toUserName, string subject, string message, bool isHtml, Action<bool, string> callback)
		{
			long session = CombuRequests.Session;
			// isHtml is dropped here and never reaches the server; Combu's own Send passes it
			// along to mark the message as HTML.
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.SendMail(session, toUserName, subject, message)));
		}

		public static void SendMailToGroup(long groupId, string subject, string message, bool isHtml, Action<bool, string> callback)
		{
			long session = CombuRequests.Session;
			// isHtml is dropped here too, unlike Combu, which sends it with the message.
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.SendMailToGroup(session, groupId, subject, message)));
		}

		public static void Delete(long id, Action<bool, string> callback)
		{
			long session = CombuRequests.Session;
			CombuRequests.Send(() => CombuRequests.Answer(callback, CombuServer.DeleteMail(session, id)));
		}

		public void Read(Action<bool, string> callback)
		{
			long session = CombuRequests.Session;
			CombuRequests.Send(() =>
			{
				string error = CombuServer.ReadMail(session, id);
				if (error == null)
				{
					isRead = true;
				}
				CombuRequests.Answer(callback, error);
			});
		}
	}
}
