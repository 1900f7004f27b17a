/*
 * Loads the Levels text resource once, on first use, and keeps each level's letters and answers.
 * Every non-empty line is one level: the first word is its letters and the rest are its answers.
 * The line ABC CAB BAC gives letters ABC and answers CAB and BAC. Level numbers count from 1, so
 * level 1 is index 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WebLevel
{
	private static WebLevel instance;

	private List<string> characters = new List<string>();

	private List<List<string>> answers = new List<List<string>>();

	public static WebLevel GetSingleton()
	{
		if (instance == null)
		{
			instance = new WebLevel();
		}
		return instance;
	}

	private WebLevel()
	{
		// Both line-break characters are split on and empties dropped, so CRLF files and blank
		// lines add no levels.
		string[] lines = Resources.Load<TextAsset>("Levels").text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; i++)
		{
			List<string> words = new List<string>(lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			characters.Add(words[0]);
			words.RemoveAt(0);
			answers.Add(words);
		}
	}

	public string getCharactersOfLevel(int level)
	{
		return characters[level - 1];
	}

	public List<string> getAnswersOfLevel(int level)
	{
		return answers[level - 1];
	}

	public int getNumberOfLevels()
	{
		return characters.Count;
	}
}
