/*
 * Base search request whose public properties GetJSONString serializes to JSON. The constructor
 * sets defaults for paging, language and flatten. Sort direction and other modifiers live in a
 * private dictionary, which searchModifiers exposes as one string of key:value pairs joined by
 * '|'. AddUpdateSearchModifier URI-escapes values on the way in, and GetSearchModifier unescapes
 * them on the way out.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalneNix.Models;

public class SearchRequestBase
{
    // Fields
    private IDictionary<string, string> searchModifierList;

    // Constants
    private const string defaultSortDirection = "ascending";
    private const string defaultLanguage = "en";
    private const int defaultStart = 1;
    private const int defaultCount = 25;
    private const bool defaultFlatten = true;

    // Constructors
    public SearchRequestBase()
    {
        language = defaultLanguage;
        flatten = defaultFlatten;
        start = defaultStart;
        this.count = defaultCount;
        searchModifierList = new Dictionary<string, string>();
        // Every new request starts with one modifier, so searchModifiers reads "sortdir:ascending"
        // until it is changed.
        searchModifierList.Add("sortdir", defaultSortDirection);
    }

    // Properties
    public int count { get; set; }

    public bool flatten { get; set; }

    public string language { get; set; }

    public int start { get; set; }

    public bool isView { get; set; }

    public string? searchModifiers
    {
        get
        {
            string searchModifiersString = "";
            if (searchModifierList.Count > 0)
            {
                List<string> searchModifierStrings = new List<string>();
                foreach (KeyValuePair<string, string> modifier in searchModifierList)
                {
                    searchModifierStrings.Add(modifier.Key + ":" + modifier.Value);
                }

                // E.g. modifiers sortdir=ascending and q=abc give "sortdir:ascending|q:abc".
                searchModifiersString = string.Join("|", searchModifierStrings);
            }

            return searchModifiersString;
        }

        set
        {
            // A null or whitespace value leaves the current modifiers as they are; any other value
            // replaces all of them.
            if (!string.IsNullOrWhiteSpace(value))
            {
                //Clear the list
                searchModifierList.Clear();
                string[] modifiers = value.Split('|');
                foreach (string modifier in modifiers)
                {
                    var keyAndValue = modifier.Split(':');
                    // Each '|'-separated segment must contain ':' or indexing throws. Text after a
                    // second ':' is dropped, and a repeated key makes Dictionary.Add throw.
                    searchModifierList.Add(keyAndValue[0], keyAndValue[1]);
                }
            }
        }
    }

    public void AddUpdateSearchModifier(string key, string? value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            // Escaping turns ':' and '|' inside a value into percent codes, so the joined modifier
            // string still splits correctly.
            value = Uri.EscapeDataString(value);
        }
        if (searchModifierList.ContainsKey(key))
        {
            searchModifierList[key] = value;
        }
        else
        {
            searchModifierList.Add(key, value);
        }
    }

    public string GetSearchModifier(string key)
    {
        if (searchModifierList.ContainsKey(key))
        {
            // A key stored with a null value gives "".
            return Uri.UnescapeDataString(searchModifierList[key] ?? "");
        }
        return "";
    }

    public string GetJSONString()
    {
        return JsonConvert.SerializeObject(this);
    }


}
