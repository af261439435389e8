// Stand-in for the dreamlo leaderboard server, kept in memory: /lb/CODE/add-pipe/NAME/SCORE adds a
// score (one entry a name, the higher score kept) and answers the board; /lb/CODE/pipe answers it.
// The board is one line a player, name|score, best first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public static class Dreamlo
{
	public static HttpListener Start(int port)
	{
		var board = new Dictionary<string, int>();
		var listener = new HttpListener();
		listener.Prefixes.Add("http://+:" + port + "/");
		listener.Start();
		// Stop ends the loop: GetContext throws once the listener is closed.
		new Thread(() => { try { while (true) Answer(listener.GetContext(), board); } catch (HttpListenerException) { } }) { IsBackground = true }.Start();
		return listener;
	}

	static void Answer(HttpListenerContext context, Dictionary<string, int> board)
	{
		var path = context.Request.Url.AbsolutePath.Split('/').Select(WebUtility.UrlDecode).ToArray();
		string body = "";
		lock (board)
		{
			if (path.Length == 6 && path[3] == "add-pipe" && int.TryParse(path[5], out var score))
				board[path[4]] = board.TryGetValue(path[4], out var old) ? Math.Max(old, score) : score;
			else if (path.Length != 4 || path[3] != "pipe")
				context.Response.StatusCode = 404;
			if (context.Response.StatusCode == 200)
				body = string.Join("\n", board.OrderByDescending(e => e.Value).Select(e => e.Key + "|" + e.Value));
		}
		context.Response.Close(Encoding.UTF8.GetBytes(body), false);
	}

	static void Main(string[] args)
	{
		Start(int.Parse(args[0]));
		Console.WriteLine("dreamlo stand-in on port " + args[0]);
		Thread.Sleep(Timeout.Infinite);
	}
}
