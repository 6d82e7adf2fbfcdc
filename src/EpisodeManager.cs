using UnityEngine;

public class EpisodeManager 
{
	/// <summary>
	/// Single shared instance; only the first one constructed is kept here.
	/// </summary>
	private static EpisodeManager main;
	
    private WQEpisode episode = WQEpisode.Ep1;
	
	private EpisodeManager() 
	{
		Init();
		
		episode = WQEpisode.Ep1;
	}
	
	private EpisodeManager(WQEpisode ep)
	{
		Init();
		this.episode = ep;
	}

	/// <summary>
	/// if it's the first time, the instance is saved into main reference
	/// </summary>
	private void Init()
	{
		// save instance for ease of use
		if(main == null)
			main = this;
	}
	
	/// <summary>
	/// This is the property from global reference main that is used to access which episode it currently is
	/// </summary>
	/// <value>
	/// The episode.
	/// </value>
	public static WQEpisode CurrentEpisode {
		// Creates the shared instance on first use, so reading before any set returns Ep1.
		get { 
			if(main == null)
				main = new EpisodeManager();
			
			return main.episode;}
		set { 
			if(main == null)
				main = new EpisodeManager();

			main.episode = value; }
	}
}
