/*
 * Shows the last few posted lines in the attached guiText. Each post appends a line, drops the
 * oldest line past maxLines, and clears the text postingDelay seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Messenger : MonoBehaviour
{
    public static Messenger singleton;

    public List<string> messages;
    public int maxLines = 5; //only show this many lines at a time
    public float postingDelay = 8f;

    public void Start()
    {
        singleton = this;
        messages = new List<string>();
    }
    
    static public void PostDebug(string str)
    {
        if (singleton)
            singleton.StartCoroutine(singleton.PostMessage(str));
    }

    static public void Post(string str)
    {
        // Unlike PostDebug, this does not check singleton, so Start must have run first.
        singleton.StartCoroutine(singleton.PostMessage(str));
    }

    public IEnumerator PostMessage(string str)
    {
        messages.Add(str + "\n");
        
        if (messages.Count > maxLines)
            messages.RemoveAt(0);
        
        string lines = string.Empty;
        
        for (int i = 0; i < messages.Count; i++)
            lines = lines + messages[i];

        if (guiText)
            guiText.text = lines;

        // Each post clears the display after its own delay, even if newer posts are showing. The
        // list keeps those lines, so they reappear on the next post.
        yield return new WaitForSeconds(postingDelay);

        if (guiText)
            guiText.text = string.Empty;
    }
}
