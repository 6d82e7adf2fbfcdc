/*
 * Downloads a list of other games from a web server and shows them as cloned rows in a panel. When
 * the title GUI appears, DownloadCoroutine fetches a count, then an image, title, description and
 * buy link for each index. Each fetch goes through DownloadRepeating, which leaves its request in
 * the shared www field for the caller to read. The first fully downloaded game clears earlier rows
 * and hides the defaults, and each game is laid out in a two-column grid offset from firstEntry.
 * Closing the panel hands the GUI back to Splash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MoreGamesScreen : MonoBehaviour
{
    public string urlBase;
    public string countUrlSuffix;
    public string imageUrlSuffix;
    public string titleUrlSuffix;
    public string descriptionUrlSuffix;
    public string buyLinkUrlSuffix;
    public GameObject rootPanel;
    public MoreGamesEntry firstEntry;
    public MoreGamesEntry[] defaultEntries;
    public float horizontalSpacing;
    public float verticalSpacing;
    public Button closeButton;
    private Splash splash;
    private List<MoreGamesEntry> entries;
    /// <summary>
    /// Shared by DownloadRepeating and DownloadCoroutine: it holds the most recent request, which
    /// is how the caller reads each result.
    /// </summary>
    private WWW www;

    public void Awake()
    {
        SetupEvents();
        // Calling the level-load handler here finds splash for the first scene too, not only after
        // later loads.
        OnLevelWasLoaded(Application.loadedLevel);
        entries = new List<MoreGamesEntry>();
    }

    public void OnLevelWasLoaded(int level)
    {
        splash = FindObjectOfType<Splash>();
    }

    public void Start()
    {
        rootPanel.SetActive(false);
    }

    private void SetupEvents()
    {
        closeButton.onClick.AddListener(() =>
        {
            rootPanel.SetActive(false);
            splash.ToggleGUI(true);
        });
    }


    public void OnTitleGUIShown()
    {
        StartCoroutine(DownloadCoroutine());
        // The panel stays hidden while the download runs; Open is what shows it.
        rootPanel.SetActive(false);
    }

    IEnumerator DownloadRepeating(string url)
    {
        var succeeded = false;
        int tries = 0;
        // Retries up to 10 times, but only while the error is exactly the connection-failure
        // message; any other result, including success, ends the loop.
        while (!succeeded && tries < 10)
        {
            www = new WWW(url);
            yield return www;
            if (www.error != "couldn't connect to host")
            {
                succeeded = true;
            }
            tries++;
        }
        if (www.error != null)
        {
            Debug.LogError("Error downloading file: " + url + ": " + www.error);
            yield break;
        }
    }

    IEnumerator DownloadCoroutine()
    {
        yield return StartCoroutine(DownloadRepeating(urlBase + countUrlSuffix));
        int numberOfGames;
        // Stops silently if the count request is unfinished or its text is not an integer. A count
        // of zero or less adds no rows and keeps the current list.
        if (!www.isDone || !int.TryParse(www.text, out numberOfGames))
        {
            yield break;
        }
        for (int i = 1; i <= numberOfGames; i++)
        {
            yield return StartCoroutine(DownloadRepeating(urlBase + i + imageUrlSuffix));
            // A failed piece stops the whole download, so later games are not shown, while rows
            // added earlier stay.
            if (www.error != null)
            {
                yield break;
            }
            // LoadImageIntoTexture resizes this 2x2 texture to the downloaded image's dimensions.
            var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            www.LoadImageIntoTexture(texture);
            yield return StartCoroutine(DownloadRepeating(urlBase + i + titleUrlSuffix));
            if (www.error != null)
            {
                yield break;
            }
            string title = www.text;
            yield return StartCoroutine(DownloadRepeating(urlBase + i + descriptionUrlSuffix));
            if (www.error != null)
            {
                yield break;
            }
            string description = www.text;
            yield return StartCoroutine(DownloadRepeating(urlBase + i + buyLinkUrlSuffix));
            if (www.error != null)
            {
                yield break;
            }
            string buyUrl = www.text;
            // Runs only before the first game is added: the old list goes, and entries added here
            // are not hidden.
            if (i == 1)
            {
                foreach (var oldEntry in entries)
                {
                    Destroy(oldEntry.gameObject);
                }
                entries.Clear();
                HideDefaults();
            }
            AddEntry(texture, title, description, buyUrl);
        }
    }

    private void HideDefaults()
    {
        var children = GetComponentsInChildren<MoreGamesEntry>();
        foreach (var child in children)
        {
            child.gameObject.SetActive(false);
        }
    }

    private void AddEntry(Texture2D texture, string title, string description, string buyLink)
    {
        // If the template row is still active, the default rows are turned off before the first
        // clone is made.
        if (firstEntry.gameObject.activeSelf)
        {
            DeactivateDefaultEntries();
        }
        var entry = Instantiate(firstEntry) as MoreGamesEntry;
        entry.image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        entry.titleReadout.text = title;
        entry.descriptionReadout.text = description;
        // Each clone's listener captures its own buyLink, so every button opens its own game's
        // link.
        entry.buyButton.onClick.AddListener(() => Application.OpenURL(buyLink));
        entry.transform.parent = firstEntry.transform.parent;
        entry.transform.localScale = firstEntry.transform.localScale;
        // Two columns: with entries.Count 0 and 1 the rows share the first line, and 2 and 3 the
        // next. For example, the fourth row (Count 3) sits one horizontalSpacing across and one
        // verticalSpacing off from firstEntry.
        entry.transform.localPosition = new Vector3(firstEntry.transform.localPosition.x + (entries.Count % 2) * horizontalSpacing,
                                                    firstEntry.transform.localPosition.y + (entries.Count / 2) * verticalSpacing,
                                                    firstEntry.transform.localPosition.z);
        // The clone copies the template's active state, which hiding the defaults may have turned
        // off, so it is switched on here.
        entry.gameObject.SetActive(true);

        entries.Add(entry);
    }

    private void DeactivateDefaultEntries()
    {
        foreach (var entry in defaultEntries)
        {
            entry.gameObject.SetActive(false);
        }
    }
    
    public void Open()
    {
        rootPanel.SetActive(true);
    }
}
