/*
 * Implements the score store over HTTP. Each operation builds a URL from ServerUrl and query
 * parameters and sends one WebRequest. A single board comes back as XML and the board list as
 * JSON. When ASync is true, Put, GetBoard, GetBoards and RemoveScore run the request on a
 * background task and return at once, and a faulted task stores its exception in CurrentException
 * instead of throwing. Start and Stop only set the reported State, and PutBoard, RemoveBoard and
 * FindScore throw NotSupportedException.
 */
using Npgsql;
using Newtonsoft.Json;
using System;
using System.Xml;
using System.Xml.XPath;
using ScoresLib.Model;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using System.Text;
namespace ScoresLib.Store
{
    public class AsyncHttpScoreStore : IScoreStore
    {

        public bool ASync = false;

        public string APIKey { get; set; }

        public string ServerUrl { get; set; }

        /// <summary>
        /// Milliseconds. putInner and getScoresInner apply it as WebRequest.Timeout, so 10000 means
        /// ten seconds.
        /// </summary>
        private int _timeout = 10000;
        private ServiceState _state = ServiceState.Stopped;
        public int Timeout
        {
            get { return this._timeout; } set { this._timeout = value; }
        }
        public void Put(string boardName, Score score)
        {
            // The key is checked before the mode switch, so a missing key throws synchronously
            // even when ASync is set.
            if (String.IsNullOrEmpty(APIKey))
            {
                throw new ArgumentException("The API Key must be set, contact Norrovik for API Key", "APIKey");
            }
            if (ASync)
            {
                Task.Factory.StartNew(() =>
                {
                    this.putInner(boardName, score);
                }).ContinueWith(t =>
                {
                    // t.Exception is an AggregateException wrapping what putInner threw, and the
                    // caller gets no other signal of the failure.
                    CurrentException = t.Exception;
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                this.putInner(boardName, score); //sync logic
            }
        }

        private void putInner(string boardId, Score score)
        {
            // Everything rides in the query string with an empty POST body, which is why
            // ContentLength is 0. The board id, user id, name and key are escaped with
            // Uri.EscapeDataString.
            string url = string.Format("{0}/score?boardId={1}&userId={2}&value={3}&friendlyName={4}&apikey={5}",
                this.ServerUrl, Uri.EscapeDataString(boardId), Uri.EscapeDataString(score.UserId), score.Value,
                Uri.EscapeDataString(score.FriendlyName), Uri.EscapeDataString(APIKey));
            var req = WebRequest.Create(url);
            req.ContentLength = 0;
            req.Timeout = this.Timeout;
            req.Method = "POST";
            // GetResponse sends the request and throws WebException on an error status or timeout.
            // The body is discarded, and disposing the response frees the connection.
            using (var res = req.GetResponse()) { }
           
        }
        /// <summary>
        /// Holds the wrapped exception of the most recent faulted background call. Synchronous
        /// calls throw directly and leave it untouched.
        /// </summary>
        public Exception CurrentException { get; private set; }
        public LeaderBoard GetBoard(string boardId, int pageNo = 0, int count = int.MaxValue)
        {
            // The board is created before the request so the same instance can be returned
            // immediately in async mode and filled by the task afterwards, possibly after the
            // caller has already read it.
            LeaderBoard board = new LeaderBoard { BoardId = boardId };

            if (ASync)
            {
                Task.Factory.StartNew(() =>
                {
                    this.getScoresInner(board, boardId, pageNo, count);
                }).ContinueWith(t =>
                {
                    CurrentException = t.Exception;
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                this.getScoresInner(board, boardId, pageNo, count);
            }
            return board;
        }
        private void getScoresInner(LeaderBoard board, string boardId, int pageNo = 0, int count = int.MaxValue)
        {
            // pageNo and count go to the server unchanged. With the defaults of 0 and
            // int.MaxValue, the whole board is requested.
            string url = string.Format("{0}/score?boardId={1}&pageNo={2}&count={3}", this.ServerUrl, Uri.EscapeDataString(boardId), pageNo, count);
            var req = WebRequest.Create(url);
            req.Timeout = this.Timeout;
            using (var res = req.GetResponse())
            {
                readBoard(board, res.GetResponseStream());
            }
        }
        private void readBoard(LeaderBoard board, Stream stream)
        {
            // DTD processing is ignored and no resolver is set, so the response cannot pull in
            // external entities.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            XPathDocument doc = new XPathDocument(XmlReader.Create(stream, settings));
            XPathNavigator nav = doc.CreateNavigator();

            var iterator = nav.Select("//leaderboard");
            // Only the first leaderboard element anywhere in the document is read. If there is
            // none, or its boardid differs from the requested one, the board keeps just its id.
            if (!iterator.MoveNext()) return;
            var lboard = iterator.Current;
            if (lboard.GetAttribute("boardid", "") != board.BoardId) return;
            board.BoardName = lboard.GetAttribute("boardname", "");
            foreach (XPathNavigator score in lboard.Select("scores/score"))
            {
                // A missing attribute comes back as an empty string. An empty or non-numeric
                // ranking makes Convert.ToInt32 throw FormatException, which stops the read after
                // the earlier scores were already added.
                board.Add(new Score
                {
                    FriendlyName = score.GetAttribute("friendlyname", ""),
                    Ranking = Convert.ToInt32(score.GetAttribute("ranking", "")),
                    UserId = score.GetAttribute("userid", ""),
                    Value = score.GetAttribute("value", "")
                });
            }
            // Count comes from the leaderboard attribute rather than from the number of score
            // elements, and it is set only after every score was added.
            board.Count = Convert.ToInt32(lboard.GetAttribute("count", ""));
        }

        public LeaderBoardCollection GetBoards()
        {
            var collection = new LeaderBoardCollection();
            if (ASync)
            {
                Task.Factory.StartNew(() =>
                {
                    this.getBoardsInner(collection);
                }).ContinueWith(t =>
                {
                    CurrentException = t.Exception;
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                this.getBoardsInner(collection);
            }
            return collection;
        }

        private void getBoardsInner(LeaderBoardCollection collection)
        {
            var sb = new StringBuilder();
            sb.Append(this.ServerUrl);
            sb.AppendFormat("/board/", 0, 0);
            var req = WebRequest.Create(sb.ToString());
            using (var res = req.GetResponse())
            using (var reader = new StreamReader(res.GetResponseStream()))
            {
                // The board list arrives as JSON and is parsed by LeaderBoardCollection.FromJson
                // through a JsonTextReader over the response stream.
                collection.FromJson(new JsonTextReader(reader));
            }
        }

        public ServiceState State { get { return _state; } }

        public void Start()
        {
            this._state = ServiceState.Started;
        }

        public void Stop()
        {
            this._state = ServiceState.Stopped;
        }

        public void Dispose()
        {

        }


        public void RemoveScore(string boardId, string userId)
        {
            if (ASync)
            {
                Task.Factory.StartNew(() =>
                {
                    removeScoreInner(boardId, userId);
                }).ContinueWith(t =>
                {
                    CurrentException = t.Exception;
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                removeScoreInner(boardId, userId);
            }
        }

        private void removeScoreInner(string boardId, string userId)
        {
            // The score is removed through a GET to the RemoveScore path, since WebRequest uses
            // GET when Method is not set.
            string url = String.Format("{0}/score/RemoveScore?boardId={1}&userId={2}", this.ServerUrl, Uri.EscapeDataString(boardId), Uri.EscapeDataString(userId));
            var req = (HttpWebRequest)WebRequest.Create(url);
            using (var res = req.GetResponse()) { }
        }

        public void PutBoard(string boardId, string boardName)
        {
            // Board creation is not offered over HTTP, so callers get NotSupportedException
            // immediately.
            throw new NotSupportedException("PutBoard is not supported by the HTTP score store.");
        }

        public void RemoveBoard(string boardid)
        {
            throw new NotSupportedException("RemoveBoard is not supported by the HTTP score store.");
        }

        public Score FindScore(string boardId, string userid)
        {
            throw new NotSupportedException("FindScore is not supported by the HTTP score store.");
        }
    }
}
