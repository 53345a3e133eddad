/*
 * Loads the popup_text resource once, on the first GetInstance call, and stores each line as a
 * key/value pair taken from its second and third CSV fields. getValue reads that dictionary and
 * throws KeyNotFoundException for an unknown key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConfigText {

    static ConfigText uniqueInstance;
    List<List<string>> m_catalogue;
    Dictionary<string, string> m_dictionary;
    
	// TEXT Configuration
	// Filename - popup_text.csv
	ConfigText()
	{
		// 其实是读popup_text.csv
		
		m_catalogue = new List<List<string>>();
		
		
		// Read all words in the file
		m_dictionary = new Dictionary<string, string>();
		TextAsset file = Resources.Load("StoryContentScripts/popup_text",typeof(TextAsset)) as TextAsset;
		string[] lines = file.text.Split ("\n" [0]);
		
		for (int i = 0; i < lines.Length; i ++) {
			// Column 0 is ignored. Dictionary.Add throws on a repeated key, so keys in the file
			// must be unique.
			List<string> tokens = CSV.Decode (lines [i])[0];
			
			// Create the word record in memory
			m_dictionary.Add(tokens[1], tokens[2]);
		}
		
	}

    public static ConfigText GetInstance()
    {
        if (uniqueInstance == null)
        {
            uniqueInstance = new ConfigText();
        }
        return uniqueInstance;
    }

    public string getValue(string key)
    {
        return m_dictionary[key];
    }
}
