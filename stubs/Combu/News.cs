// Stand-in for Combu.News: the news items that the server's keepers post.
using System;
using System.Collections.Generic;

namespace Combu
{
	public class News
	{
		public long id { get; private set; }

		public string subject { get; private set; }

		public string message { get; private set; }

		// Newest first.
		public static void Load(int page, int limit, Action<News[], int, int, string> callback)
		{
			CombuRequests.Send(() =>
			{
				List<NewsRecord> records = CombuServer.News();
				int pagesCount;
				NewsRecord[] found = CombuRequests.Page(records, page, limit, out pagesCount);
				News[] news = Array.ConvertAll(found, r => new News { id = r.id, subject = r.subject, message = r.message });
				callback(news, records.Count, pagesCount, "");
			});
		}
	}
}
