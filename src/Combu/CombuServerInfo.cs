/*
 * Holds server details built from a hashtable whose Version, Time and Settings entries fill the
 * matching fields only when present and non-null. ToString reports the version, whether it
 * compares as a string below, equal to or above 2.1.3, and the time.
 */
namespace Combu
{
	using System.Collections;
	using System.Globalization;
	using System;
	
	public class CombuServerInfo
	{
		public string version = string.Empty;
		public DateTime time = DateTime.MinValue;
		public Hashtable settings = new Hashtable();

		public CombuServerInfo () { }
		public CombuServerInfo (Hashtable data)
		{
			if (data.ContainsKey("Version") && data["Version"] != null)
			{
				this.version = data["Version"].ToString();
			}
			if (data.ContainsKey("Time") && data["Time"] != null)
			{
				// A value not in exactly this format leaves time as DateTime.MinValue, because the
				// out parameter receives that value when parsing fails.
				DateTime.TryParseExact(data["Time"].ToString(), "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out time);
			}
			if (data.ContainsKey("Settings") && data["Settings"] != null)
			{
				settings = MiniJsonExtensions.hashtableFromJson(data["Settings"].ToString());
			}
		}

		public override string ToString()
		{
			string versionInfo = "match";
			switch (this.version.CompareTo("2.1.3"))
			{
			case -1:
				versionInfo = "lower: 2.1.3";
				break;
			case 1:
				versionInfo = "greater: 2.1.3";
				break;
			}
			return string.Format("[Combu Server Info] Version: {0} | Time: {1}", this.version + " (" + versionInfo + ")", this.time.ToShortDateString() + " " + this.time.ToShortTimeString());
		}
	}
}
