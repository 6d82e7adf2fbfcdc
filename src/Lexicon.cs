/*
 * Filters chat text and names against word tables held in named banks. SetBank must create or
 * select a bank before the Populate methods fill it, and every filtering and validation call reads
 * the selected bank. Filter splits a message into tokens, strips kill strings and punctuation from
 * a lowercased copy, and swaps tokens found in the bad-word table for the replacement string. Name
 * checks reject names containing a bad word, with a narrow exception for hyphen-and-digit forms.
 * Each accepted name goes into a shared names list that Filter and PostFilter then treat
 * specially. ReadFile and ReadFileArray load the raw text these tables are built from.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Lexicon
{
    public static bool explainEverything = true;

    /// <summary>
    /// Hashtables here serve as sets: only key presence is tested, and the stored value 1 is never
    /// read.
    /// </summary>
    private class LexiconBank
    {
        // hashtables
        public Hashtable lexicon;
        public Hashtable badWords;
        public Hashtable badWordPhrases;
        public string[] killStrings;
        public bool lexiconLoaded;
        public bool badwordsLoaded;
        public string filteredStr = "???";
    }

    /// <summary>
    /// Banks are keyed by name and kept for the life of the program; nothing removes them.
    /// </summary>
    private static Dictionary<string, LexiconBank> lexiconBanks = new Dictionary<string, LexiconBank>();
    private static LexiconBank currentBank = null;

    /// <summary>
    /// Matches any single Unicode punctuation character or a backtick; the backtick is listed
    /// separately because Unicode classes it as a symbol, not punctuation.
    /// </summary>
    private static string pregex = @"\p{P}" + @"|" + @"\`";
    /// <summary>
    /// Used by ValidWolfOrGameName to find the first punctuation character in a name.
    /// </summary>
    private static Regex pr = new Regex(pregex);

    // strings
    private static string basename = "WQ_MP_";
    private static bool filterNamesInSP = true;
    // setup post lists
    private static List<string> startEndPost = new List<string>() { 
        "-", 
        "'"
    };
    private static List<string> startPost = new List<string>() { 
        "("
    };
    private static List<string> endPost = new List<string>() { 
        "?)", 
        "!)",
        ".)",                       
        ")"
    };
    /// <summary>
    /// PostFilter capitalizes the next token when the text built so far ends with one of these, so
    /// a comma also triggers capitalization.
    /// </summary>
    private static List<string> endSentence = new List<string>() { 
        ".", 
        "!", 
        "?",
        ",",
    };
    private static List<string> surroundedBySpace = new List<string>() { 
        "&"
    };
    /// <summary>
    /// PostFilter passes tokens from this list and from surroundedBySpace through unchanged even
    /// when the bad-word table contains them.
    /// </summary>
    private static List<string> oncePerPostWithSpace = new List<string>() { 
        ":)",
        ":(",
        ";)"
    };

    // Name list stuff
    static List<string> names = new List<string>();

    public static string FilteredStr
    {
        // Empty string when no bank is selected, so filtered tokens then vanish instead of showing
        // a marker.
        get { return (currentBank != null) ? currentBank.filteredStr : string.Empty; }
    }

    // Return the lexicon-loaded state
    public static bool LexiconLoaded
    {
        get { return (currentBank != null) ? currentBank.lexiconLoaded : false; }
    }

    // Get the basename
    public static string Basename
    {
        get { return basename; }
    }

    public static bool FilterNamesInSP
    {
        get { return filterNamesInSP; }
        set { filterNamesInSP = value; }
    }

    // Return the lexicon-loaded state
    public static bool LexiconIsLoaded
    {
        get { return (currentBank != null) ? currentBank.lexiconLoaded : false; }
    }

    /// <summary>
    /// True only if the bank exists and Populate has run on it; a bank holding only bad words
    /// counts as not loaded.
    /// </summary>
    public static bool BankLoaded(string bankName)
    {
        // Determine if this bank is loaded
        if (lexiconBanks.ContainsKey(bankName) && lexiconBanks[bankName].lexiconLoaded)
        {
            return true;
        }

        // Not loaded
        return false;
    }

    // Set a new bank of entries
    public static void SetBank(string bankName)
    {

        // Deactivation
        if (bankName == null)
        {
            // Clearing the bank leaves the tables stored; selecting the same name again restores
            // them.
            Console.WriteLine("Deactivating lexicon...");
            currentBank = null;
        }

        // Adding a new bank
        else
        {
            // The first use of a name creates an empty bank; later uses reselect it with its
            // tables intact.
            if (!lexiconBanks.ContainsKey(bankName))
            {
                Console.WriteLine("Initializing new lexicon bank: " + bankName);
                lexiconBanks.Add(bankName, new LexiconBank());
            }

            // Activate a already loaded bank
            else
            {
                Console.WriteLine("Setting active lexicon bank to " + bankName);
            }

            // Change bank
            currentBank = lexiconBanks[bankName];
        }
    }

    // Return the bad-words-loaded state
    public static bool BadIsLoaded
    {
        get { return (currentBank != null) ? currentBank.badwordsLoaded : false; }
    }

    /// <summary>
    /// Adds to any existing lexicon instead of replacing it, so populating twice merges both
    /// inputs.
    /// </summary>
    public static void Populate(string rawFile)
    {
        // Detect null bank
        if (currentBank == null)
        {
            Console.WriteLine("Lexicon bank needs to be set before it can be populated");
        }

        // Don't create a new lexicon
        if (currentBank.lexicon != null)
        {
            Console.WriteLine("Adding to existing lexicon");
        }
        else
        {
            currentBank.lexicon = new Hashtable();
        }

        // Example: "Wolf Pack,elk" gives entries "Wolf Pack" and "elk", which AddEntry turns into
        // the keys "wolf", "pack" and "elk".
        string[] entries = rawFile.Split(Convert.ToChar(","));
        foreach (string entry in entries)
        {
            AddEntry(entry);
        }
        currentBank.lexiconLoaded = true;
    }

    /// <summary>
    /// Both tables are created together, and only when badWords is still null.
    /// </summary>
    public static void PopulateBadWords(string rawFile)
    {
        // Detect null bank
        if (currentBank == null)
        {
            Console.WriteLine("Lexicon bank needs to be set before it can be populated");
        }

        // Don't create a new lexicon
        if (currentBank.badWords != null)
        {
            Console.WriteLine("Adding to existing bad words");
        }
        else
        {
            currentBank.badWordPhrases = new Hashtable();
            currentBank.badWords = new Hashtable();
        }
        string[] entries = rawFile.Split(Convert.ToChar(","));
        foreach (string entry in entries)
        {
            // Entries containing a space are stored whole, without lowercasing, in the phrase
            // table, which single-token lookups never consult. Spaces after commas count: in "foo,
            // bar" the second entry is " bar", so it lands in the phrase table.
            if (entry.Contains(" "))
            {
                currentBank.badWordPhrases[entry] = 1;
            }
            else
            {
                AddBadWordEntry(entry);
            }
        }
        currentBank.badwordsLoaded = true;
    }

    public static void PopulateKillStrings(string[] ks)
    {
        // Detect null bank
        if (currentBank == null)
        {
            Console.WriteLine("Lexicon bank needs to be set before it can be populated");
        }
        // Stores the array as given; Filter removes each of these substrings from tokens before
        // lookup.
        currentBank.killStrings = ks;
    }

    /// <summary>
    /// Lowercases, removes newlines, splits on spaces and skips empty tokens, so "Big  Elk" adds
    /// "big" and "elk".
    /// </summary>
    public static void AddEntry(string entry)
    {
        entry = entry.ToLower();
        entry = entry.Replace("\n", string.Empty);
        string[] tokens = entry.Split(" "[0]);
        foreach (string token in tokens)
        {
            if (token != string.Empty)
            {
                currentBank.lexicon[token] = 1;
            }
        }
    }

    public static void AddBadWordEntry(string entry)
    {
        entry = entry.ToLower();
        entry = entry.Replace("\n", string.Empty);

        string[] tokens = entry.Split(" "[0]);
        foreach (string token in tokens)
        {
            if (token != string.Empty)
            {
                currentBank.badWords[token] = 1;
            }
        }

    }

    //
    // USED FOR BOTH CHAT AND NAMES
    //
    public static string Filter(string msg, string[] endings)
    {
        // Newlines become spaces so lines split into separate tokens.
        msg = msg.Trim();
        msg = msg.Replace("\n", " ");
        var tokens = msg.Split(' ');
        string newMsg = string.Empty;

        foreach (var tt in tokens)
        {
            string token = tt;
            if (string.IsNullOrEmpty(token))
                continue;

            string tokenLower = token.ToLower();

            // Removed in array order from the lowercased copy only; with kill string "xx", "baxxd"
            // is looked up as "bad".
            foreach (string s in currentBank.killStrings)
            {
                tokenLower = tokenLower.Replace(s, string.Empty);
            }

            string newToken = string.Empty;

            // Regex used to remove prefix/suffix on whole string
            string tokenClean = Regex.Replace(tokenLower, pregex, string.Empty).ToLower();

            // bad word check
            if (currentBank.badWords.ContainsKey(tokenClean))
            {
                tokenClean = FilteredStr;
                tokenLower = FilteredStr;
                newToken = FilteredStr;
            }
            else
            {
                newToken = token;
            }

            // check the whole word match the names
            if (names.Contains(newToken))
                newToken = "<b>" + newToken + "</b>";

            // Every token gets a trailing space, so the result ends in a space, runs of spaces
            // collapse to one, and an all-blank message gives an empty string.
            newMsg += newToken;
            newMsg += " ";
        }

        return newMsg;
    }

    /// <summary>
    /// Keeps characters up to and including the last letter: "wolf!!" gives "wolf". A string with
    /// no letters leaves the index at 0, so its first character is returned.
    /// </summary>
    private static string RemoveAllAfterLastLetter(string input)
    {
        int lastLetterIndex = 0;

        for (int i = input.Length - 1; i >= 0; i--)
        {
            char character = input[i];
            if (char.IsLetter(character))
            {
                lastLetterIndex = i;
                break;
            }
        }

        string results = string.Empty;
        for (int i = 0; i <= lastLetterIndex; i++)
        {
            results += input[i];
        }

        return results;
    }

    /// <summary>
    /// Uppercases only the first letter and keeps leading non-letters, so "'tis" gives "'Tis".
    /// </summary>
    public static string Capitalize(string input)
    {
        string results = string.Empty;
        bool capitalized = false;
        for (int i = 0; i < input.Length; i++)
        {
            char c = input[i];
            if (char.IsLetter(c) && !capitalized)
            {
                c = char.ToUpper(c);
                capitalized = true;
            }
            results += c;
        }

        return results;
    }

    /// <summary>
    /// Rebuilds the text in lowercase, capitalizing at the start, after sentence-ending marks and
    /// for known names, while tokens in the bad-word table are either kept or replaced.
    /// </summary>
    private static string PostFilter(string input, string[] endings)
    {
        string result = string.Empty;

        string[] tokens = input.Split(' ');

        foreach (string token in tokens)
        {
            string tokenLower = token.Replace("\n", string.Empty).ToLower();

            if (string.IsNullOrEmpty(token))
                continue;

            // always white-list!
            if (!currentBank.badWords.ContainsKey(Regex.Replace(tokenLower, pregex, string.Empty)))
            {
                // will capitalize after a sentence end symbol
                bool capitalizeCurrent = false;
                // The empty-result and known-name tests don't depend on endSen, so they decide on
                // the first pass; the loop only adds the check that the trimmed result ends with
                // one of the marks. Example: after "hi, " the next token is capitalized.
                foreach (var endSen in endSentence)
                {
                    if (result.Trim().EndsWith(endSen) || string.IsNullOrEmpty(result) || names.Contains(tokenLower.ToLower().Trim()))
                    {
                        capitalizeCurrent = true;
                        break;
                    }
                }

                if (capitalizeCurrent)
                {
                    result += Capitalize(tokenLower) + " ";
                }
                else
                {
                    result += tokenLower + " ";
                }
            }
            else
            {
                // Listed symbols are kept exactly as typed, with no case change.
                if (surroundedBySpace.Contains(token) || oncePerPostWithSpace.Contains(token))
                {
                    result += token + " ";
                    continue;
                }

                bool found = false;
                // When endings has at least one element, a bad-word token ending in "..." is kept
                // in lowercase; any other bad-word token, or any token when endings is empty,
                // becomes the marker.
                foreach (string ending in endings)
                {
                    string tokenclean = Regex.Replace(tokenLower, pregex, string.Empty).Replace(ending, string.Empty);
                    if (!currentBank.badWords.ContainsKey(Regex.Replace(tokenLower, pregex, string.Empty)))
                    {
                        result += tokenLower + " ";
                        found = true;
                        break;
                    }
                    else if (tokenLower.EndsWith("..."))
                    {
                        result += tokenLower + " ";
                        found = true;
                        break;
                    }
                    else
                    {
                        found = false;
                    }
                }
                if (!found)
                    result += FilteredStr + " ";
            }

        }

        return result;
    }

    /// <summary>
    /// True only when the first character is an uppercase letter.
    /// </summary>
    private static bool IsCapitalized(string comp)
    {
        return (char.IsLetter(comp[0]) && char.IsUpper(comp[0]));
    }

    // used for display only
    public static bool ValidSingleWordNoSpace(string nm)
    {
        if (nm == string.Empty)
            return false;

        // reject any mauled name w/ a space
        if (nm.Contains(" "))
            return false;

        //added for ensuring currentbank not being null and displaying error
        if (currentBank == null || currentBank.badWords == null)
        {
            Debug.LogError("ValidSingleWordNoSpace Failed. currentBank or badWords is NULL. nm = " + nm);
            return false;
        }

        string nmLower = nm.ToLower();

        // Tests substrings, so any bad word anywhere in the name fails it unless
        // IsWordHyphenNumber accepts that case.
        foreach (DictionaryEntry de in currentBank.badWords)
        {
            string badword = de.Key.ToString().ToLower();
            if (nmLower.Contains(badword))
            {
                if (!IsWordHyphenNumber(nmLower, badword))
                    return false;
            }
        }

        // Passing validation also records the name, which changes how later Filter and PostFilter
        // calls treat that word.
        if (!names.Contains(nm.ToLower()))
        {
            names.Add(nm.ToLower());
        }

        return true;
    }

    /// <summary>
    /// Applies only when the bad word is an integer or "-"; any other bad word gives false. A name
    /// containing "69" fails. Otherwise every digit must follow a hyphen and every non-digit must
    /// come before any hyphen: "wolf-3" passes, "3-wolf" and "wolf-x" fail.
    /// </summary>
    private static bool IsWordHyphenNumber(string nm, string badword)
    {
        // allow # -# numbers and their combo as non muahled names
        // reject only 69's!
        int badwordNumeric = 0;
        if (int.TryParse(badword, out badwordNumeric) || badword == "-") // '-' is in badwords list
        {
            if (nm.Contains("69"))
            {
                return false; //Dirty.
            }

            bool hyphenfound = false;
            for (int i = 0; i < nm.Length; i++)
            {
                string tmp = nm.Substring(i, 1);
                if (tmp == "-")
                {
                    hyphenfound = true;
                    continue;
                }

                int tmpNumeric = 0;
                if (int.TryParse(tmp, out tmpNumeric))
                {
                    if (!hyphenfound)
                    {
                        return false; //must have a hyphen over multi-char (not 69)
                    }
                }
                else
                {
                    if (hyphenfound)
                    {
                        return false; //shouldn't have a hyphen elsewhere
                    }
                }
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Uses "Wolf" as the fallback name.
    /// </summary>
    public static string FilteredName(string nm)
    {
        return FilteredName(nm, false, false, false);
    }

    // return a valid name
    public static string FilteredName(string nm, bool isMate, bool isMalePup, bool isFemalePup)
    {
        if (nm == null)
            nm = string.Empty;

        // isMate takes priority over the pup flags, and "Wolf" applies when none is set.
        string life = isMate ? "Mate" : isMalePup ? "Male" : isFemalePup ? "Female" : "Wolf";
        // Cut to 16 characters before validation, so only the first 16 characters of a longer name
        // are checked and kept.
        nm = (nm.Length > 16) ? nm.Substring(0, 16) : nm;

        // An invalid name is replaced entirely, never partly cleaned.
        if (!ValidWolfOrGameName(nm))
        {
            nm = life;
        }
        return nm;
    }

    // reject any mauled name w/ symbol
    public static bool ValidPlayerName(string nm)
    {
        return ValidSingleWordNoSpace(nm);
    }

    /// <summary>
    /// Stored lowercase and only once, matching the form ValidSingleWordNoSpace adds.
    /// </summary>
    public static void AddName(string nm)
    {
        if (!names.Contains(nm.ToLower()))
        {
            names.Add(nm.ToLower());
        }
    }

    /// <summary>
    /// If the name has punctuation, the first match must pass IsWordHyphenNumber, which only a "-"
    /// can do, since a single punctuation character never parses as an integer. So "wolf-3" can
    /// pass and "wolf.3" fails.
    /// </summary>
    public static bool ValidWolfOrGameName(string nm)
    {

        var m = pr.Match(nm);
        bool punctuationAllowed = true;
        if (m.Success)
        {
            punctuationAllowed = Lexicon.IsWordHyphenNumber(nm, m.Value);
        }

        if (Lexicon.explainEverything)
        {
            bool validName = Lexicon.ValidSingleWordNoSpace(nm) && !m.Success && !nm.Contains("$");
        }

        // "$" is a currency symbol, not punctuation, so the pattern misses it and it needs its own
        // check.
        return
            Lexicon.ValidSingleWordNoSpace(nm) &&
            punctuationAllowed &&
                // escape symbol filter
            !nm.Contains("$");
    }

    // Filter The String based on lexicon
    public static string FilterBadWord(string msg)
    {
        // Unlike Filter, this keeps only the tokens found in the bad-word table, so "you bad!"
        // gives "bad! ".
        string[] tokens = msg.Split(" "[0]);
        string newMsg = string.Empty;

        foreach (string token in tokens)
        {
            string t2 = token.Replace("\n", string.Empty);
            string tokenLower = t2.ToLower();

            // bad word
            if (currentBank.badWords.ContainsKey(Regex.Replace(tokenLower, pregex, string.Empty)))
            {
                newMsg += t2;
                newMsg += " ";
            }
        }

        return newMsg;
    }

    /// <summary>
    /// Lines are joined with no separator, so line breaks vanish; "a,\nb" gives "a,b", and entries
    /// on separate lines without commas run together when passed to Populate.
    /// </summary>
    public static string ReadFile(string fname)
    {
        TextReader tr = new StreamReader(fname);
        string line;
        string rawString = string.Empty;
        while ((line = tr.ReadLine()) != null)
        {
            rawString += line;
        }

        tr.Close();
        return rawString;
    }

    /// <summary>
    /// Skips empty lines and lines starting with "#"; lines holding only whitespace are kept.
    /// </summary>
    public static string[] ReadFileArray(string fname)
    {
        // Get new list of strings
        var rawStrings = new List<string>();

        // Read in the file
        TextReader tr = new StreamReader(fname);
        string line;
        while ((line = tr.ReadLine()) != null)
        {
            if (!line.StartsWith("#") && line != string.Empty)
            {
                rawStrings.Add(line);
            }
        }

        // Close reader and send back data
        tr.Close();
        return rawStrings.ToArray();
    }
}
