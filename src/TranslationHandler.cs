/*
 * Holds UI text for one language as a key-to-text dictionary behind a lazily created shared
 * instance. SetLanguage rebuilds the dictionary from the XML resource languages/<code>, reading
 * every line element with a key attribute under the lang root, and also loads that language's
 * conversations. AppendLanguageFile merges extra entries from a file on disk. Translate and
 * TranslateRichText look keys up, turn literal backslash-n sequences into newlines and return the
 * key itself when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;
using System.Xml.Linq;


public class TranslationHandler
{
	public string language = string.Empty;

	internal Dictionary<string, string> dictionary = new Dictionary<string, string>();
	
	#region singleton
	// The shared instance of this class
	private static TranslationHandler activeHandler = null;
	
	// Constructor as a private member to avoid instantiation of this class
	// externally
	private TranslationHandler()
	{
	}
	// Function to get the shared instance of this class
	public static TranslationHandler getInstance()
	{
		if (activeHandler == null)
		{
			activeHandler = new TranslationHandler();
			
		
		}
		
		return activeHandler;
	}
	#endregion
	
	//Parse Xml to put into dictionary
	public void SetLanguage(String _lang_val)
	{
		// A call with the code that is already set returns without reloading.
		if(language == _lang_val) { return; } //Language already set.
		language = _lang_val;   
        //instantiate a new one using the settings of our current translation
        dictionary = new Dictionary<string, string>();

		string xml = Resources.Load<TextAsset>("languages/" + language).text;
		XDocument languageFile = XDocument.Parse(xml);
		
		
		if (languageFile != null)
		{

			XElement element = languageFile.Element("lang");
			var lines = element.Descendants("line");
			//Read all the lines
			foreach (XElement line in lines)
			{
				try{ 
					// A duplicate key makes Add throw; the error is logged and the first text is
					// kept.
					dictionary.Add(line.Attribute("key").Value, line.Value);
				}catch(Exception e){
                    UnityEngine.Debug.LogError("Failed to add " + line.Attribute("key") + " key to dictionary:" + e.Message);
				}
			}
		}
		
        //ALSO Load Conversations
        ConversationManager.getInstance ().LoadConversations ("conversations_" + _lang_val);
	}

    /// <summary>
    /// A missing or unparsable file is ignored. Existing keys keep their text unless
    /// replaceExisting is true, and new keys are always added.
    /// </summary>
    public void AppendLanguageFile(string fname, bool replaceExisting=false)
    {
        if(!System.IO.File.Exists(fname))
        {
            return;
        }
        XDocument xDoc = null;
        try
        {
            xDoc = XDocument.Load(fname);
        }catch(Exception)
        {
            xDoc = null;
        }
        if (xDoc != null)
        {
            XElement element = xDoc.Element("lang");
            var lines = element.Descendants("line");
            foreach(XElement line in lines)
            {
                if (this.dictionary.ContainsKey(line.Attribute("key").Value))
                {
                    if (replaceExisting)
                    {
                        this.dictionary[line.Attribute("key").Value] = line.Value;
                    }
                }
                else
                {
                    this.dictionary.Add(line.Attribute("key").Value, line.Value);
                }
            }
        }
    }
	
	public static string Translate(string key){
        // An empty key returns empty text without a lookup.
        if(key.Length == 0)
        {
            return string.Empty;
        }
		if(getInstance().dictionary.ContainsKey(key)){
            return (getInstance().dictionary[key]).Replace("\\n", "\n");
		}
		return key;
	}

    public static string TranslateRichText(string key)
    {
        if (key.Length == 0)
        {
            return string.Empty;
        }
        if (getInstance().dictionary.ContainsKey(key))
        {
            string val = (getInstance().dictionary[key]).Replace("\\n", "\n");
            // Turns [cHEX]text[/c] into Unity rich text, so [cff0000]Hi[/c] becomes
            // <color=#ff0000>Hi</color>; the lazy match with Singleline lets a span cross lines
            // and keeps neighbouring spans separate.
            string re = @"\[c([0-9a-fA-F]+)\](.*?)\[\/c]";
            Regex reg = new Regex(re, RegexOptions.Singleline);
            val = reg.Replace(val, "<color=#$1>$2</color>");
            Debug.Log(val);
            return val;
        }
        return key;
    }
}
