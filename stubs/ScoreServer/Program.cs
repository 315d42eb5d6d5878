// Stand-in for the game's score server (the HTTP service that ScoresLib's AsyncHttpScoreStore calls),
// which can't be had here. It keeps the scores in ScoresLib's own MemoryScoreStore and answers with the
// library's own ToXml/ToJson, under the url's path:
//   POST {url}/score?boardId&userId&value&friendlyName&apikey   puts a score (value kept as a number)
//   GET  {url}/score?boardId&pageNo&count                       the board's XML (an empty board when unknown)
//   GET  {url}/board/                                           the boards' JSON
//   GET  {url}/score/RemoveScore?boardId&userId                 removes the user's score
// Usage: ScoreServer [url]; without it SCORES_URL, else http://127.0.0.1:5080/.
// It listens on 127.0.0.1 only, at the url's port and path.
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using ScoresLib.Model;
using ScoresLib.Store;

namespace ScoreServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0]
                : Environment.GetEnvironmentVariable("SCORES_URL") ?? "http://127.0.0.1:5080/";
            Console.WriteLine("Score server stand-in listening on {0}", Listen(url));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Serves a new MemoryScoreStore at the url's port and path on 127.0.0.1, from a background thread.
        /// Returns the prefix it listens on.
        /// </summary>
        public static string Listen(string url)
        {
            var uri = new Uri(url);
            string root = uri.AbsolutePath.TrimEnd('/');
            string prefix = String.Format("http://127.0.0.1:{0}{1}/", uri.Port, root);
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var store = new MemoryScoreStore();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    var res = context.Response;
                    try
                    {
                        byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request, res, store, root));
                        res.OutputStream.Write(body, 0, body.Length);
                        res.Close();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        res.Abort();
                    }
                }
            }) { IsBackground = true }.Start();
            return prefix;
        }

        static string Answer(HttpListenerRequest req, HttpListenerResponse res, IScoreStore store, string root)
        {
            var q = req.QueryString;
            string path = req.Url.AbsolutePath.Substring(root.Length).Trim('/');
            if (path == "score" && req.HttpMethod == "POST")
            {
                if (String.IsNullOrEmpty(q["apikey"]))
                {
                    res.StatusCode = 401;
                    return "apikey missing";
                }
                store.Put(q["boardId"], new Score
                {
                    UserId = q["userId"],
                    FriendlyName = q["friendlyName"],
                    Value = Double.Parse(q["value"], CultureInfo.InvariantCulture)
                });
                return "";
            }
            if (path == "score")
            {
                var board = store.GetBoard(q["boardId"], Int32.Parse(q["pageNo"]), Int32.Parse(q["count"]))
                    ?? new LeaderBoard { BoardId = q["boardId"] };
                res.ContentType = "text/xml; charset=utf-8";
                return board.ToXml();
            }
            if (path == "board")
            {
                res.ContentType = "application/json";
                return store.GetBoards().ToJson();
            }
            if (path == "score/RemoveScore" && store.FindScore(q["boardId"], q["userId"]) != null)
            {
                store.RemoveScore(q["boardId"], q["userId"]);
                return "";
            }
            res.StatusCode = 404;
            return "not found";
        }
    }
}
