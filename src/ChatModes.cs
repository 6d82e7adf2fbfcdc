using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
/// <summary>
/// This script manages the chat modes.
/// </summary>
public class ChatModes
{
    // This is called by the setter method, SetPrimaryChat.
    private static ChatMode primaryChat;

    public static bool UsesPhraseChat { get; private set; }
    public static bool UsesLexiconChat { get; private set; }
    public static bool UsesVoiceChat { get; private set; }
    public static string PhraseChatXmlSource { get; private set; }
    public static bool IsPhraseChatInit { get; private set; }
    public static bool EnableSound { get; set; }
    static bool isChatLocked = false;
    private static Dictionary<string, int> wj; // word justices

    public static void PopulatePhraseChat(string input)
    {
        Debug.Log("PC: PopulatePhraseChat");
        // We call this immediately on interface load event.
        PhraseChatXmlSource = input;
        // The XML is only stored here, not parsed.
        IsPhraseChatInit = true;
    }

    /// <summary>
    /// This neither reads nor clears isChatLocked, so a later call replaces the flags a lock set.
    /// </summary>
    public static void SetPrimaryChat(ChatMode picked)
    {
        primaryChat = picked;
        // All three flags are cleared first so at most one is true; a mode not matched below
        // leaves every flag false.
        UsesPhraseChat = false;
        UsesLexiconChat = false;
        UsesVoiceChat = false;

        switch (picked)
        {
            case ChatMode.Phrase:
                UsesPhraseChat = true;
                break;
            case ChatMode.Lexicon:
                UsesLexiconChat = true;
                break;
            case ChatMode.Voice:
                UsesVoiceChat = true;
                break;
            default:
                break;
        }
    }

    public static ChatMode GetPrimaryChat()
    {
        return primaryChat;
    }

    /// <summary>
    /// This is used by tutorial to force players to use the specified chat mode.
    /// </summary>
    public static void LockChat(string howToKill)
    {
        // Only the flags change here; primaryChat keeps its value, and an unknown string leaves
        // the chat locked with every flag false.
        UsesPhraseChat = false;
        UsesLexiconChat = false;
        UsesVoiceChat = false;
        isChatLocked = true;

        switch (howToKill)
        {
            case "phrase_only":
                UsesPhraseChat = true;
                break;
            case "lexicon_only":
                UsesLexiconChat = true;
                break;
            case "voice_only":
                UsesVoiceChat = true;
                break;
            default:
                break;
        }
    }
}
