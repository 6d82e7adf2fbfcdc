/*
 * Polls the Combu news list while a user is logged in and adds one toggle per new item, cloned
 * from a hidden prototype. Selecting a toggle shows that item's message in the readout. OnLogin
 * clears the previous items and starts the polling coroutine, and OnLogout ends the loop once its
 * current wait finishes. Read state is kept in PlayerPrefs per item id and user name. That state
 * drives both the toggle text colours and the new-news indicator, which is refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class CombuNews : MonoBehaviour
{
	public GameObject newsRoot;
	public MessageToggle[] exampleToggles;
	public Text newsReadout;
	public float timeBetweenPolls;
	public GameObject newNewsIndicator;
	
	private CombuLoginAndRegister loginAndRegister;
	private CombuMessages combuMessages;
	private MessageToggle togglePrototype;
	private float toggleLineHeight;
	private bool polling;
	private bool pollImmediately;
	
	private List<Combu.News> news;
	private Dictionary<Combu.News, MessageToggle> newsToggles;
	private Combu.News selectedNewsItem;
	
	public void Awake()
	{
		loginAndRegister = FindObjectOfType<CombuLoginAndRegister>();
		combuMessages = FindObjectOfType<CombuMessages>();
		
		news = new List<Combu.News>();
		newsToggles = new Dictionary<Combu.News, MessageToggle>();
		
		SetupEvents();
		SetupTogglePrototype();
	}
			
	private void SetupEvents()
	{
	}
	
	/// <summary>
	/// Keeps the first example toggle as a hidden template and destroys the rest. The row spacing
	/// is the vertical gap between the first two examples, so at least two must be assigned.
	/// </summary>
	private void SetupTogglePrototype()
	{
		for (int columnIndex = 0; columnIndex < exampleToggles.Length; columnIndex++)
		{
			if (columnIndex == 0)
			{
				togglePrototype = exampleToggles[columnIndex];
				toggleLineHeight = exampleToggles[0].transform.localPosition.y -
				                            exampleToggles[1].transform.localPosition.y;
				togglePrototype.gameObject.SetActive(false);
			}
			else
			{
				Destroy(exampleToggles[columnIndex].gameObject);
			}
		}
	}
	
	public void OnLogin()
	{
		polling = true;
		
		// Clears the items and toggles from the previous session before polling starts, so a newly
		// logged-in user begins with an empty list.
		Reset();
		
		StartCoroutine(PollForNews());
	}
	
	private void Reset()
	{
		news.Clear();
		foreach (Combu.News newsItem in newsToggles.Keys)
		{
			Destroy(newsToggles[newsItem].gameObject);
		}
		newsToggles.Clear();
		
		// Passing null empties the readout.
		SelectNewsItem(null);
	}
	
	public void OnLogout()
	{
		polling = false;
	}
	
	private IEnumerator PollForNews()
	{
		while (polling)
		{
			bool waiting;
			
			waiting = true;
			// Requests up to 1000 items from offset 0. If nothing is returned the list is left
			// unchanged, but the wait still ends because waiting is cleared first.
			Combu.News.Load(0, 1000, delegate(Combu.News[] newsReceived, int resultsCount, int pagesCount, string error) {
				waiting = false;
				if (newsReceived != null)
				{
					UpdateNews(newsReceived);
				}
			});
			// Yields one frame at a time until the callback clears waiting.
			while (waiting)
			{
				yield return null;
			}
			
			pollImmediately = false;
			float pollTimer = timeBetweenPolls;
			// Keeps waiting while time remains and no immediate poll was asked for. Regardless of
			// the timer, it also waits while a scene other than index 0 is loaded and time is not
			// paused. Unscaled time keeps the countdown running when timeScale is zero.
			while (pollTimer > 0 && !pollImmediately ||
			       (Application.loadedLevel != 0) && Time.timeScale > 0)
			{
				yield return null;
				pollTimer -= Time.unscaledDeltaTime;
			}
		}
	}
	
	/// <summary>
	/// Items are matched by id. Known items are skipped and never removed, so the list only grows
	/// until the next Reset.
	/// </summary>
	private void UpdateNews(Combu.News[] newsReceived)
	{
		for (int newsIndex = 0; newsIndex < newsReceived.Length; newsIndex++)
		{
			Combu.News receivedNewsItem = newsReceived[newsIndex];
			
			bool foundNews = false;
			foreach (Combu.News existingNewsItem in news)
			{
				if (receivedNewsItem.id == existingNewsItem.id)
				{
					foundNews = true;
				}
			}
			
			if (!foundNews)
			{
				news.Add(receivedNewsItem);
				
				MessageToggle newMessageToggle = Instantiate(togglePrototype) as MessageToggle;
				newMessageToggle.text.text = receivedNewsItem.subject;
				newMessageToggle.toggledText.text = newMessageToggle.text.text;
				// An item counts as read if a PlayerPrefs key built from its id and the current
				// user name exists. Only the key's presence is checked, not its value.
				if (PlayerPrefs.HasKey("news_item_" + receivedNewsItem.id + "_read_by_" + Combu.CombuManager.localUser.userName))
				{
					newMessageToggle.text.color = combuMessages.readMessageTextColor;
					newMessageToggle.toggledText.color = combuMessages.readMessageTextColor;
				}
				else
				{
					newMessageToggle.text.color = combuMessages.unreadMessageTextColor;
					newMessageToggle.toggledText.color = combuMessages.unreadMessageTextColor;
				}
				newMessageToggle.transform.parent = togglePrototype.transform.parent;
				newMessageToggle.transform.localScale = togglePrototype.transform.localScale;
				newMessageToggle.toggle.group = togglePrototype.toggle.group;
				newMessageToggle.gameObject.SetActive(true);
				// Unchecking a toggle clears the selection, and checking it selects the item
				// captured here.
				newMessageToggle.toggle.onValueChanged.AddListener(delegate(bool toggled) {
					SelectNewsItem(toggled ? receivedNewsItem : null);
				});
				
				newsToggles.Add(receivedNewsItem, newMessageToggle);
			}
		}
		// Rows are laid out by their index in the news list. For example, with a line height of 30
		// the third item sits 60 units below the prototype.
		for (int newsIndex = 0; newsIndex < news.Count; newsIndex++)
		{
			MessageToggle messageToggle = newsToggles[news[newsIndex]];
			messageToggle.transform.localPosition = togglePrototype.transform.localPosition + Vector3.down * newsIndex * toggleLineHeight;
		}
	}
	
	private void SelectNewsItem(Combu.News newsItem)
	{
		selectedNewsItem = newsItem;
		
		newsReadout.text = newsItem == null ? string.Empty :
		                   newsItem.message;
		
		// Selecting an item writes its read key and recolours its toggle, which also stops
		// HasNewNews from counting it.
		if (newsItem != null)
		{
			PlayerPrefs.SetInt("news_item_" + newsItem.id + "_read_by_" + Combu.CombuManager.localUser.userName, 1);
			newsToggles[newsItem].text.color = combuMessages.readMessageTextColor;
			newsToggles[newsItem].toggledText.color = combuMessages.readMessageTextColor;
		}
	}
	
	public bool HasNewNews()
	{
		foreach (Combu.News newsItem in news)
		{
			if (!PlayerPrefs.HasKey("news_item_" + newsItem.id + "_read_by_" + Combu.CombuManager.localUser.userName))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Scans all items every frame to show or hide the indicator.
	/// </summary>
	public void Update()
	{
		newNewsIndicator.SetActive(HasNewNews());
	}
}
