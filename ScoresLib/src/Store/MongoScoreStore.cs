/*
 * Stores boards in a MongoDB database named LeaderBoardData: one collection per board id holds
 * score documents keyed by UserId, and a metadata collection holds each board's id and name. Every
 * score write is an upsert followed by rankBoard, which reloads the whole board, orders it by
 * integer value descending and writes rankings back one document at a time. Reads page through
 * documents by their stored Ranking. Start and Stop connect to or drop the localhost server
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver;
using ScoresLib.Model;
using MongoDB.Driver.Builders;
using MongoDB.Bson;

namespace ScoresLib.Store
{
    public class MongoScoreStore : IScoreStore
    {
        /// <summary>
        /// Created when the store is constructed; Stop sets it to null and Start recreates it.
        /// </summary>
        MongoServer _server = new MongoServer(new MongoServerSettings() { Server = new MongoDB.Driver.MongoServerAddress("localhost") });
        bool _isDisposed = false;
        ServiceState _state = ServiceState.Stopped;

        #region IScoreStore implementation
        public System.Exception CurrentException
        {
            get;
            private set;
        }

        /// <summary>
        /// Registers the board in metadata on first use, with the id as its name, then replaces or
        /// inserts the user's document by _id before re-ranking the board.
        /// </summary>
        public void Put(string boardId, Score score)
        {
            if (_server["LeaderBoardData"]["metadata"].FindOneAs<BsonDocument>(Query.EQ("_id", boardId)) == null) this.PutBoard(boardId, boardId);
            var coll = _server["LeaderBoardData"][boardId];
            var doc = scoreToDocument(score);
            coll.Update(Query.EQ("_id",score.UserId), Update.Replace(doc), new MongoUpdateOptions() { Flags = UpdateFlags.Upsert });
            rankBoard(boardId);
        }

        /// <summary>
        /// Loads every document, sorts by Value parsed as an integer, highest first, and saves each
        /// one with its new rank; values "5", "12" and "7" receive rankings 3, 1 and 2. Value must
        /// be stored as integer text, because AsString fails on other BSON types and
        /// Convert.ToInt32 throws on strings that are not integers. Each call reads and rewrites
        /// every document of the board.
        /// </summary>
        private void rankBoard(string boardId)
        {
            var coll = _server["LeaderBoardData"][boardId];
            int ranking = 0;
            foreach (var doc in coll.FindAllAs<BsonDocument>().OrderByDescending(d => Convert.ToInt32(d["Value"].AsString)).ToList())
            {
                doc["Ranking"] = ++ranking;
                coll.Update(Query.EQ("_id", doc["_id"]), Update.Replace(doc));
            }
        }

        private void ensureBoardMetadata(string boardId)
        {
            var doc = new BsonDocument();
            doc.Add("_id", boardId);
            doc.Add("BoardName", boardId);
            var coll = _server["LeaderBoardData"]["metadata"];
            coll.Update(Query.EQ("_id", boardId),Update.Replace(doc), new MongoUpdateOptions() { Flags = UpdateFlags.Upsert });
        }

        /// <summary>
        /// Value is stored as its ToString text so rankBoard can read it with AsString; the ranking
        /// of 1 is overwritten by the rankBoard call that follows the upsert in Put.
        /// </summary>
        private BsonDocument scoreToDocument(Score score)
        {
            var doc = new BsonDocument();

            doc["_id"] = score.UserId;
            doc["FriendlyName"] = score.FriendlyName;
            doc["Value"] = score.Value.ToString();
            doc["Ranking"] = 1;

            return doc;
        }

        /// <summary>
        /// Returns null when the board has no metadata entry. The query keeps rankings above
        /// pageNo*count and up to pageNo*count+count, so pageNo 1 with count 20 yields ranks 21 to
        /// 40. Documents are taken in the order the query returns them, with no sorting here.
        /// </summary>
        public LeaderBoard GetBoard(string boardId, int pageNo, int count)
        {
            var board = new LeaderBoard();
            var metaCol = _server["LeaderBoardData"]["metadata"];
            var md = metaCol.FindOneAs<BsonDocument>(Query.EQ("_id", boardId));
            if (md == null)
                return null;

            board.BoardId = md["_id"].AsString;
            board.BoardName = md["BoardName"].AsString;

            var col = _server["LeaderBoardData"][boardId];
            var query = Query.And(new[] {
                Query.GT("Ranking", pageNo*count),
                Query.LTE("Ranking", pageNo*count + count)
            });

            foreach( var doc in col.FindAs<BsonDocument>(query) )
            {
                var userid = doc["_id"].AsString;
                var friendlyname = doc["FriendlyName"].AsString;
                int ranking = doc["Ranking"].AsInt32;
                string value = doc["Value"].AsString;

                board.Add(new Score() { UserId = userid, FriendlyName = friendlyname, Ranking = ranking, Value = value });
            }
            // Replaces the count built up by Add with the number of documents in the board's
            // collection, so Count is the board total while SubsetCount is the page size.
            board.Count = (int)col.Count();

            return board;
        }

        /// <summary>
        /// Builds one entry per metadata document with id, name and document count, without loading
        /// any scores.
        /// </summary>
        public LeaderBoardCollection GetBoards()
        {
            var boards = new LeaderBoardCollection();
            var metaCol = _server["LeaderBoardData"]["metadata"];

            var docs = metaCol.FindAllAs<BsonDocument>();

            foreach(var doc in docs)
            {
                var board = new LeaderBoard();
                board.BoardId = doc["_id"].AsString;
                board.BoardName = doc["BoardName"].AsString;
                board.Count = (int)_server["LeaderBoardData"][board.BoardId].Count();
                boards.Add(board);
            }
            return boards;
        }
        #endregion

		#region IDisposable implementation
		/// <summary>
		/// Runs Stop at most once; later calls do nothing.
		/// </summary>
		public void Dispose ()
		{
            if (!_isDisposed)
            {
                _isDisposed = true;
                Stop();
            }
		}
		#endregion

        #region IService implementation
        public ServiceState State 
        { 
            get
            {
                return _state; 
            }
        }

        /// <summary>
        /// Recreates the server object if Stop cleared it, connects, and records Started; a second
        /// call while started does nothing.
        /// </summary>
        public void Start()
        {
            if (State != ServiceState.Started)
            {
                if (_server == null) _server = new MongoServer(new MongoServerSettings() { Server = new MongoDB.Driver.MongoServerAddress("localhost") });
                _server.Connect();                
                _state = ServiceState.Started;
            }
        }

        /// <summary>
        /// Disconnects and drops the server object, so the data methods have no server object to
        /// use until Start runs again.
        /// </summary>
        public void Stop()
        {
            if (State != ServiceState.Stopped)
            {
                _server.Disconnect();
                _server = null;
                _state = ServiceState.Stopped;
            }
        }
        #endregion

        /// <summary>
        /// Deletes the user's document by _id and re-ranks the documents that remain.
        /// </summary>
        public void RemoveScore (string boardId, string userId)
		{
			_server["LeaderBoardData"][boardId].Remove(Query.EQ("_id",userId));
			rankBoard(boardId);
		}

		/// <summary>
		/// Upserts the metadata document, so calling it again with a new name renames the board
		/// without touching its scores.
		/// </summary>
		public void PutBoard (string boardId, string boardName)
		{
            var doc = new BsonDocument();
            doc.Add("_id", boardId);
            doc.Add("BoardName", boardName);
            var coll = _server["LeaderBoardData"]["metadata"];
            coll.Update(Query.EQ("_id", boardId), Update.Replace(doc), new MongoUpdateOptions() { Flags = UpdateFlags.Upsert });
		}

		/// <summary>
		/// Drops the board's score collection, then deletes its metadata entry.
		/// </summary>
		public void RemoveBoard (string boardid)
		{
			_server["LeaderBoardData"].DropCollection(boardid);
			_server["LeaderBoardData"]["metadata"].Remove(Query.EQ("_id", boardid));
		}
		
		/// <summary>
		/// Returns null when no document has this user id; Ranking must be stored as a 32-bit
		/// integer for AsInt32 to succeed, which rankBoard provides.
		/// </summary>
		public Score FindScore(string boardId, string userid)
		{
			var doc = _server["LeaderBoardData"][boardId].FindOneAs<BsonDocument>(Query.EQ("_id", userid));
			if (doc == null)
				return null;
			return new Score() { UserId = doc["_id"].AsString, FriendlyName = doc["FriendlyName"].AsString, Ranking = doc["Ranking"].AsInt32, Value = doc["Value"].AsString };
		}		

	}
}
