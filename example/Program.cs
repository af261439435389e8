// The start: plays the host's part. It builds each scene as the Unity scene holds it, runs the
// frames and is the keyboard and mouse, reading one command a line from stdin.
using System;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Default score when no command-line argument is given; GamePlay copies it into ScoreText when
	/// the scene is built, and the tests set it before loading.
	/// </summary>
	public static string score = "0";
	/// <summary>
	/// The static fields keep pointing at objects after a level change destroys them, so Show tests
	/// them with the implicit bool, which is false once destroyed.
	/// </summary>
	public static GUITexture titleText;
	public static CreateRankingDataScript ranking;

	/// <summary>
	/// Installed as Host.loadLevel, so Application.LoadLevel calls it after destroying every root
	/// object; an unknown level name builds nothing.
	/// </summary>
	public static void Load(string level)
	{
		Debug.Log("Scene " + level);
		if (level == "Title") Title();
		if (level == "GamePlay") GamePlay();
	}

	public static void Title()
	{
		new GameObject("Title").AddComponent<ControlScene>().sfxButton = new AudioClip { name = "button (blank placeholder)" };
		var text = new GameObject("TitleText");
		titleText = text.AddComponent<GUITexture>();
		text.AddComponent<AlphaText>().speedFade = 2f;
	}

	public static void GamePlay()
	{
		new GameObject("HighServiceScores").AddComponent<HighServiceScores>();
		var r = new GameObject("Ranking");
		ranking = r.AddComponent<CreateRankingDataScript>();
		ranking.rankingCamera = new GameObject("RankingCamera").AddComponent<Camera>();
		ranking.rankingCamera.enabled = false;
		ranking.dpContents = Child<UIDraggablePanel>("Panel", r);
		ranking.table = Child<UIGrid>("Table", ranking.dpContents.gameObject).transform;
		ranking.table.localPosition = new Vector3(0, -100, 0);
		// Template row: its labels are made in the order mingci, name, score, which is the order
		// Rows joins them in; inactive, it gets no Start or Update and Find skips it.
		var tr = new GameObject("tr") { tag = "tr" };
		tr.AddComponent<UIDragPanelContents>();
		foreach (var name in new[] { "mingci", "name", "score" }) Child<UILabel>(name, tr);
		tr.SetActive(false);
		ranking.trObject = tr;
		ranking.mouseObject = new GameObject("Mouse");
		ranking.guiPlayer = new GameObject("GuiPlayer");
		ranking.scoreText = new GameObject("ScoreText").AddComponent<GUIText>();
		ranking.scoreText.text = score;
		ranking.pageMessageLable = Child<UILabel>("PageMessage", r);
		ranking.useRanking = Child<UILabel>("UseRanking", r);
		ranking.useName = Child<UILabel>("UseName", r);
		ranking.useScore = Child<UILabel>("UseScore", r);
	}

	/// <summary>
	/// The new object sits at the origin, and setting the parent keeps its world position, so its
	/// localPosition becomes the parent's position negated: zero under a root at the origin.
	/// </summary>
	static T Child<T>(string name, GameObject parent) where T : Component, new()
	{
		var g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g.AddComponent<T>();
	}

	public static void Show()
	{
		if (titleText) Console.WriteLine("title alpha " + titleText.color.a);
		if (!ranking) return;
		Console.WriteLine("ranking camera " + (ranking.rankingCamera.enabled ? "on" : "off") + ", guiPlayer " + (ranking.guiPlayer.activeSelf ? "shown" : "hidden"));
		Console.WriteLine("page message: " + ranking.pageMessageLable.text);
		foreach (var row in Rows()) Console.WriteLine("row: " + row);
		Console.WriteLine("player: " + Player());
		Console.WriteLine("table y " + ranking.table.localPosition.y);
	}

	// Each row of the ranking table, its labels joined by " | ".
	public static string[] Rows()
	{
		// GetComponentsInChildren returns a row's own labels first and then its children's,
		// depth-first, so a row reads in child order, e.g. "1 | Ann | 500".
		return ranking.table.Cast<Transform>().Select(t => string.Join(" | ", t.gameObject.GetComponentsInChildren<UILabel>().Select(l => l.text))).ToArray();
	}

	public static string Player() { return ranking.useRanking.text + " | " + ranking.useName.text + " | " + ranking.useScore.text; }

	static void Run(int frames)
	{
		// Stops early once Application.Quit has set Host.quit; the sleep paces frames to real
		// time, 20 ms each at the stub's fixed deltaTime.
		for (int i = 0; i < frames && !Host.quit; i++)
		{
			Host.Frame();
			Thread.Sleep((int)(Time.deltaTime * 1000));
		}
	}

	public static void Main(string[] args)
	{
		if (args.Length > 0) score = args[0];
		Host.loadLevel = Load;
		Load("Title");
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null)
		{
			var w = line.Trim().Split(' ');
			KeyCode key;
			if (w[0] == "type") GUI.typed = line.Trim().Substring(5);
			else if (w[0] == "click") GUI.clicked = w[1];
			else if (w[0] == "send") GameObject.Find(w[1]).SendMessage(w[2]);
			else if (w[0] == "show") Show();
			else if (w[0] == "wait") Run((int)(float.Parse(w[1]) / Time.deltaTime));
			else if (w[0] == "drag")
			{
				// Arguments are x1 y1 x2 y2: press at the first point, hold while moving to the
				// second, and the release is delivered by the frame run after the command.
				var p = w.Skip(1).Select(float.Parse).ToArray();
				Input.mousePosition = new Vector3(p[0], p[1], 0);
				Input.down = Input.held = true;
				Run(1);
				Input.mousePosition = new Vector3(p[2], p[3], 0);
				Run(1);
				Input.held = false;
				Input.up = true;
			}
			else if (Enum.TryParse(w[0], out key)) Input.keys.Add(key);
			else Console.WriteLine("unknown command: " + line);
			// Every command gets one frame, so input it sets is seen for exactly that frame before
			// Host.Frame clears it.
			Run(1);
		}
	}
}
