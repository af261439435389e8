/*
 * Drives the example's Title and GamePlay scenes in-process by calling Host.Frame and setting
 * Input and GUI fields directly. Each test gets its own in-memory leaderboard on a free port and a
 * fresh temp save folder. Engine state is static and shared, so the constructor resets loadLevel,
 * quit and score. GamePlay seeds the board and the save file, loads the scene and waits for the
 * board to arrive; Opened builds on it with the ranking already submitted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The jobs, each through the example's scenes and a leaderboard stand-in of its own.
public class GameTests : IDisposable
{
	readonly HttpListener board;
	readonly string save;

	public GameTests()
	{
		// Port 0 lets the OS pick a free port; the probe is stopped so Dreamlo can bind it.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		board = Dreamlo.Start(port);
		// The proxy is process-wide, so requests that every later HttpClient makes to dreamlo.com
		// reach the local listener, keeping the /lb/... path.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		save = Path.Combine(Application.persistentDataPath, HighServiceScores.FILE_SAVEDATA);
		Host.loadLevel = Scenes.Load;
		Host.quit = false;
		Scenes.score = "120";
	}

	public void Dispose() { board.Stop(); }

	/// <summary>
	/// Rounding keeps the count exact: 0.4 s gives 20 frames rather than a float quotient just
	/// under it.
	/// </summary>
	static void Frames(float seconds) { for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Host.Frame(); }

	static void Until(Func<bool> done)
	{
		// At most 500 tries, sleeping 10 ms each so pending HTTP tasks can finish; it fails if
		// still not done.
		for (int i = 0; i < 500 && !done(); i++) { Thread.Sleep(10); Host.Frame(); }
		Assert.True(done());
	}

	static void Add(string name, int score) { new HttpClient().GetStringAsync("http://dreamlo.com/lb/code/add-pipe/" + name + "/" + score).Wait(); }

	CreateRankingDataScript GamePlay(string saved, params string[] entries)
	{
		foreach (var e in entries) Add(e.Split('|')[0], int.Parse(e.Split('|')[1]));
		if (saved != null) File.WriteAllText(save, saved);
		Application.LoadLevel("GamePlay");
		// A non-empty page message marks the board as loaded.
		Until(() => Scenes.ranking.pageMessageLable.text != "");
		return Scenes.ranking;
	}

	CreateRankingDataScript Opened()
	{
		// Eve's save has score 0; ScoreText 250.4 is submitted rounded, giving the row "2 | Eve |
		// 250".
		var r = GamePlay("5_Eve;0", "1_Bob|300");
		r.scoreText.text = "250.4";
		r.gameObject.SendMessage("openRanking");
		Until(() => Scenes.Rows().Length == 2);
		return r;
	}

	[Fact]
	public void TitleKeyPlaysSoundStartsAdAndLoadsGamePlayOnceAndEscapeQuits()
	{
		var output = new StringWriter();
		Console.SetOut(output);
		Application.LoadLevel("Title");
		var loaded = new List<string>();
		// Loads are only recorded from here on, so the title objects stay alive and repeated loads
		// can be counted.
		Host.loadLevel = loaded.Add;
		Input.keys.Add(KeyCode.Space);
		Frames(0.4f);
		Assert.Empty(loaded);
		Input.keys.Add(KeyCode.A);
		Frames(0.2f);
		Assert.Equal(new[] { "GamePlay" }, loaded);
		Frames(1);
		Assert.Single(loaded);
		Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("PlayClipAtPoint"));
		Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("AirScript"));

		Host.loadLevel = Scenes.Load;
		Application.LoadLevel("Title");
		Host.loadLevel = loaded.Add;
		Input.keys.Add(KeyCode.Escape);
		Frames(1);
		Assert.True(Host.quit);
		Assert.Single(loaded);
	}

	[Fact]
	public void TitleTextAlphaFollowsSine()
	{
		Application.LoadLevel("Title");
		Frames(1);
		var color = Scenes.titleText.color;
		Assert.Equal(new[] { 0.5f, 0.5f, 0.5f }, new[] { color.r, color.g, color.b });
		Frames(1);
		// After 2 s of frames the expected alpha is sin(4) × 0.5 ≈ −0.378, checked to 4 places.
		Assert.Equal(Math.Sin(2 * 2) * 0.5, Scenes.titleText.color.a, 4);
	}

	[Fact]
	public void NameEntrySavesTimedNameAndScore()
	{
		var r = GamePlay(null, "1_Bob|300");
		r.gameObject.SendMessage("openRanking");
		GUI.typed = "Ann;Lee";
		GUI.clicked = "OK";
		Host.Frame();
		Assert.False(r.rankingCamera.enabled);
		// The save holds number_name;score, and the ';' inside the typed name is kept.
		Assert.Matches("^[0-9]+_Ann;Lee;120$", File.ReadAllText(save));
		HighServiceScores.instance.myRankingName = "";
		Assert.True(HighServiceScores.instance.loadFile());
		Assert.EndsWith("_Ann;Lee", HighServiceScores.instance.myRankingName);
	}

	[Fact]
	public void BoardOnStartShowsRankedRowsAndThePlayer()
	{
		// The saved name "2_Ann" matches Ann's board entry, so the player row shows Ann's rank;
		// three entries give "Article 3 the data".
		var r = GamePlay("2_Ann;120", "1_Bob|300", "2_Ann|500", "3_Cy|100");
		Assert.Equal(new[] { "1 | Ann | 500", "2 | Bob | 300", "3 | Cy | 100" }, Scenes.Rows());
		Assert.Equal("Article 3 the data", r.pageMessageLable.text);
		Assert.Equal("1 | Ann | 500", Scenes.Player());

		// Zed is not on the board, so the rank reads NoRanking and the score comes from
		// Scenes.score.
		r = GamePlay("9_Zed;77");
		Assert.Equal("NoRanking | Zed | 120", Scenes.Player());
	}

	[Fact]
	public void PlayerPastRankingNumberStillSeesTopListAndOwnRow()
	{
		Add("1_A", 400); Add("2_B", 300); Add("3_C", 200); Add("4_D", 100);
		File.WriteAllText(save, "4_D;100");
		Application.LoadLevel("GamePlay");
		// Set before any frame runs Start, so only one row is listed while the player's own rank
		// of 4 is still shown.
		GameObject.Find("HighServiceScores").GetComponent<HighServiceScores>().rankingNumber = 1;
		Until(() => Scenes.ranking.pageMessageLable.text == "Article 4 the data");
		Assert.Equal(new[] { "1 | A | 400" }, Scenes.Rows());
		Assert.Equal("4 | D | 100", Scenes.Player());
	}

	[Fact]
	public void OpenRankingSubmitsRoundedScoreAndShowsNewTable()
	{
		var r = Opened();
		Assert.True(r.rankingCamera.enabled);
		Assert.False(r.guiPlayer.activeSelf);
		Assert.Equal(new[] { "1 | Bob | 300", "2 | Eve | 250" }, Scenes.Rows());
		Assert.Equal("2 | Eve | 250", Scenes.Player());
	}

	[Fact]
	public void DragPastTopLimitSlidesBackAndSnaps()
	{
		var r = Opened();
		Input.mousePosition = new Vector3(0, 300, 0);
		Input.down = Input.held = true;
		Host.Frame();
		Input.mousePosition = new Vector3(0, 250, 0);
		Host.Frame();
		Input.held = false;
		Input.up = true;
		Host.Frame();
		// Dragging 50 units down moves the table from −100 to −150; it then slides back to about
		// −130 after 1 s and snaps to −100.
		Assert.InRange(r.table.localPosition.y, -150f, -149f);
		Frames(1);
		Assert.InRange(r.table.localPosition.y, -131f, -129f);
		Frames(2);
		Assert.Equal(-100f, r.table.localPosition.y);
	}

	[Fact]
	public void EscapeClosesRanking()
	{
		var r = Opened();
		// A single frame with Escape closes the ranking and shows the player again.
		Input.keys.Add(KeyCode.Escape);
		Host.Frame();
		Assert.False(r.rankingCamera.enabled);
		Assert.True(r.guiPlayer.activeSelf);
	}
}
