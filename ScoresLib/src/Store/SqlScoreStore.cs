/*
 * Implements the score store over a relational database. Subclasses supply the SQL text for each
 * operation, and it runs through SqlStore's shared connection and parameter helpers. Rankings are
 * not computed here: Put sends only the raw fields, and reads expect the query to return a Rank
 * column.
 */
using System;
using System.Data;
using System.Data.Common;
using ScoresLib.Model;

namespace ScoresLib.Store
{
    public abstract class SqlScoreStore : SqlStore, IScoreStore
    {
        #region IScoreStore implementation
        protected abstract string PutQuery { get; }
        protected abstract string GetBoardDetailsQuery { get; }
        protected abstract string GetBoardQuery { get; }
        protected abstract string GetBoardsQuery { get; }
        protected abstract string RemoveScoreQuery { get; }
        protected abstract string PutBoardQuery { get; }
        protected abstract string RemoveBoardQuery { get; }        
        protected abstract string FindScoreQuery { get; }

        public System.Exception CurrentException
        {
            get;
            private set;
        }

        public SqlScoreStore(DbProviderFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// Value is sent as its ToString text through the string overload, so it is bound as
        /// AnsiString; Ranking is not sent.
        /// </summary>
        public void Put (string boardId, ScoresLib.Model.Score score)
        {
            this.Exec(this.PutQuery,
                this._parameter("@p_boardid",boardId),
                this._parameter("@p_userid",score.UserId),
                this._parameter("@p_friendlyname", score.FriendlyName),
                this._parameter("@p_value", score.Value.ToString())
            );
        }
        /// <summary>
        /// Runs two queries in turn: the page query supplies the scores, and the details query
        /// supplies the board's name and total. The first reader is closed by its using block
        /// before the second query runs on the same connection.
        /// </summary>
        public LeaderBoard GetBoard (string boardId, int pageNo, int count)
        {
            var lb = new LeaderBoard();
            using (IDataReader reader = Read(GetBoardQuery,
                _parameter("@p_boardId", boardId),
                _parameter("@p_pageNo", pageNo),
                _parameter("@p_count", count)
                ))
            {
                while (reader.Read())
                {
                    lb.Add(readScore(reader));
                }
            }

            using (IDataReader reader = Read(GetBoardDetailsQuery,
                _parameter("@p_boardid", boardId)))
            {
                // With no details row, BoardId and BoardName stay null and Count is the number of
                // scores added above; otherwise Count becomes the board total. The cast to long
                // requires Count to come back as a 64-bit integer.
                if (reader.Read())
                {
                    lb.BoardId = boardId;
                    lb.BoardName = Convert.ToString(reader["BoardName"]);
                    lb.Count = Convert.ToInt32((long)reader["Count"]);
                }
            }
            return lb;
        }

        /// <summary>
        /// The direct casts require UserId, FriendlyName and Value as non-null strings and Rank as
        /// a 64-bit integer; any other type throws InvalidCastException.
        /// </summary>
        private ScoresLib.Model.Score readScore(IDataReader reader)
        {
            var userid = (string)reader["UserId"];
            var friendlyname = (string)reader["FriendlyName"];
            string value = (string)reader["Value"];
            long ranking = (long)reader["Rank"];
            return new Score() { UserId = userid, FriendlyName = friendlyname, Value = value, Ranking = (int)ranking };
        }

        public LeaderBoardCollection GetBoards ()
        {
            var boards = new LeaderBoardCollection();

            using (IDataReader reader = Read(GetBoardsQuery))
            {
                while (reader.Read())
                {
                    object oBoardId = reader["BoardId"];
                    object oBoardName = reader["BoardName"];
                    object oCount = reader["Count"];
                    var board = new LeaderBoard();
                    // A null Count becomes 0 and a null BoardName becomes an empty string through
                    // Convert.ToString, but BoardId must be a non-null string.
                    board.Count = oCount is DBNull ? 0 : Convert.ToInt32(oCount);
                    board.BoardId = (string)oBoardId;
                    board.BoardName = Convert.ToString(oBoardName);
                    boards.Add(board);
                }
            }
            return boards;
        }
        #endregion

		public void RemoveScore (string boardId, string userId)
		{
			this.Exec(RemoveScoreQuery,
                this._parameter("@p_boardid", boardId),
                this._parameter("@p_userid", userId));
		}

		public void PutBoard (string boardId, string boardName)
		{
			this.Exec(this.PutBoardQuery,
                this._parameter("@p_boardid", boardId),
                this._parameter("@p_boardname",boardName));
		}

		public void RemoveBoard (string boardid)
		{
			this.Exec(this.RemoveBoardQuery,
                this._parameter("@p_boardid", boardid));
		}
		
		/// <summary>
		/// Uses only the first row and returns null when the query returns none.
		/// </summary>
		public Score FindScore(string boardId, string userid)
		{
			using (IDataReader reader = Read(FindScoreQuery,
                _parameter("@p_userid", userid),
                _parameter("@p_boardid", boardId)))
			{
				if (reader.Read())
				{
					return readScore(reader);
				}
			}
			return null;
		}
	}
}
