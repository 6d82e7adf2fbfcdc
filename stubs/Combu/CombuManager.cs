// Stand-in for Combu.CombuManager: the scene object that connects the client to the account server, holds the
// local user and keeps itself across level loads.
using UnityEngine;

namespace Combu
{
	public class CombuManager : MonoBehaviour
	{
		static CombuManager s_instance;
		static User s_localUser;
		static bool s_initialized;
		static readonly CombuPlatform s_platform = new CombuPlatform();

		public static CombuManager instance
		{
			get { return s_instance; }
		}

		// Null until a manager has woken; then a user that is not authenticated until a login succeeds.
		public static User localUser
		{
			get { return s_localUser; }
			internal set
			{
				if (s_localUser != null && s_localUser != value)
				{
					s_localUser.LoggedOut();
				}
				s_localUser = value;
			}
		}

		public static bool isInitialized
		{
			get { return s_instance != null && s_initialized; }
		}

		public static bool isAuthenticated
		{
			get { return s_localUser != null && s_localUser.authenticated; }
		}

		public static CombuPlatform platform
		{
			get { return s_platform; }
		}

		// The first manager stays for the whole run; one that a reloaded level brings again removes itself.
		void Awake()
		{
			if (s_instance != null && s_instance != this)
			{
				Destroy(gameObject);
				return;
			}
			s_instance = this;
			DontDestroyOnLoad(gameObject);
			if (s_localUser == null)
			{
				s_localUser = new User();
			}
			CombuRequests.Send(() =>
			{
				CombuServer.Connect();
				s_initialized = true;
			});
		}

		void OnDestroy()
		{
			if (s_instance == this)
			{
				s_instance = null;
				s_initialized = false;
			}
		}

		internal static void ResetClient()
		{
			s_instance = null;
			s_localUser = null;
			s_initialized = false;
		}
	}
}
