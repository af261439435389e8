/*
 * Keeps a web leaderboard and remembers the player's name and score on disk. Start registers the
 * singleton, loads the saved name and score, then downloads the board. AddScore uploads a score
 * through the private URL, and the reply goes through the same parsing as the public download.
 * parsingText turns the pipe-delimited lines into ScoreMap entries, finds the player's own entry
 * by name, and passes both to CreateRankingDataScript.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;

public class HighServiceScores : MonoBehaviour
{
	public const string FILE_SAVEDATA = "appsave.v1";
	public static HighServiceScores instance;

	internal ScoreMap myscoremap;
	internal float myScore;
	
	string PRIVATEURL = "http://dreamlo.com/lb/YOUR_PRIVATE_CODE";
	string PUBLICURL = "http://dreamlo.com/lb/YOUR_PUBLIC_CODE";
	
	internal ArrayList scoreMapList = new ArrayList();
	internal string myRankingName = string.Empty;
	
	public int rankingNumber = 100;

	void Start() 
	{
		instance = this;
		// Loading comes before the download so that parsingText can match myRankingName against
		// the board.
		loadFile();
		StartCoroutine(GetScores());
	}
	
	internal void AddScore(string name, float score) 
	{
		myRankingName = name;
		myScore = score;
		
		StartCoroutine(AddScoreWithPipe());
		
	} 
    
    internal IEnumerator AddScoreWithPipe() 
	{	
		WWW www = new WWW(PRIVATEURL + "/add-pipe/" + WWW.EscapeURL(myRankingName) + "/" + Mathf.RoundToInt(myScore));
        yield return www;
		
		parsingText(www.text);
        
        print(www.text);
    }
	
	
	internal IEnumerator GetScores() 
	{	
        WWW www = new WWW(PUBLICURL + "/pipe");
		yield return www;
		
		parsingText(www.text);
	}
	
	void parsingText(string textstr)
	{
		scoreMapList.Clear();
		
		// Each line is expected as name|score|..., so entries without a '|' throw on the [1]
		// index.
		string[] entries = textstr.Trim().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		// maxNames counts every line, even when the loop below breaks early.
		int maxNames = entries.Length;
		for(int i = 0 ; i < entries.Length ; i++)
		{
			ScoreMap scmap = new ScoreMap();
			scmap.ranking = i+1;
			scmap.name = entries[i].Split('|')[0];
			scmap.score = float.Parse(entries[i].Split('|')[1]);
			
			if(myRankingName == scmap.name)
			{
				// If the name is not found, myscoremap keeps its earlier value because it is never
				// cleared.
				myscoremap = scmap;
				
				if(i > rankingNumber)
				{
					break;
				}
			}
			
			// With rankingNumber 100, indices 0–99 are kept, which are ranks 1–100.
			if(i < rankingNumber)
			{
				scoreMapList.Add(scmap);
			}
		}
		
		CreateRankingDataScript.instance.loadingData(scoreMapList, maxNames, myscoremap);
	}
	
	//--- Save Open and Load Files
	
	public static string SaveFilesPath {
		get {
			return Application.persistentDataPath;
		}
	}
	
	public static string SaveDataPath(string file)
	{
		return pathCombine(SaveFilesPath, string.Format("/{0}", file));
	}
	
	public static string pathCombine(string mainPath, string path)
	{
		return mainPath+path;
	}
	
	public bool loadFile()
	{
		string fileName = SaveDataPath(FILE_SAVEDATA);
		if(!File.Exists(fileName)) return false;
		
		byte[] bytes = File.ReadAllBytes(fileName);
		if(bytes == null) return false;
		
		string data = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
		
    	// The split is at the last ';', so names containing ';' load intact, e.g. "a;b;120" gives
    	// "a;b" and 120.
    	myRankingName = data.Remove(data.LastIndexOf(';'));
		myScore = float.Parse(data.Substring(data.LastIndexOf(';') + 1));
		
		return true;
	}
	
	public bool saveFile()
	{
		string fileName = SaveDataPath(FILE_SAVEDATA);
		StringBuilder sb = new StringBuilder(16384);
		
		// Writes the "name;score" format that loadFile reads.
		sb.AppendFormat("{0};{1}", myRankingName, myScore);
		
		
		try
		{
			if (File.Exists(fileName))
				File.Delete(fileName);
			
			byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
			
			using (FileStream fs = File.OpenWrite(fileName))
			{
				fs.Write(bytes, 0, bytes.Length);
				fs.Flush();
				fs.Close();
			}
		}
		catch (IOException e)
		{
			Debug.LogError(e);
		}
		// Returns true even when an IOException was caught and logged.
		return true;
	}
}
