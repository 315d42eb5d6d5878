/*
 * Keeps every board in a process-local concurrent dictionary keyed by board id, creating a board
 * on the first Put and re-ranking it after each change. Pages are cut by filtering on the rankings
 * that SortAndRank assigned. The IService members report Started and have nothing to start or
 * stop.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using ScoresLib.Model;

namespace ScoresLib.Store
{
    /// <summary>
    /// A simple ScoreStore that uses an in memory dictionary.
    /// </summary>
    public class MemoryScoreStore : IScoreStore
    {
        ConcurrentDictionary<string,LeaderBoard> _leaderBoards = new ConcurrentDictionary<string,LeaderBoard>();
		
        #region IScoreStore implementation
        /// <summary>
        /// The check, lock and re-check create the board only once when two callers race on a new
        /// name, with id and name both set to boardName. After the Add the whole board is sorted
        /// again, so rankings are current before Put returns.
        /// </summary>
        public void Put (string boardName, Score score)
        {
        	if(!_leaderBoards.ContainsKey(boardName))
            {
            	lock(_leaderBoards)
                {
            		if(!_leaderBoards.ContainsKey(boardName))
                	{
						_leaderBoards[boardName] = new LeaderBoard() { BoardId = boardName, BoardName = boardName};
                	}
                }
            }
            _leaderBoards[boardName].Add(score);
            _leaderBoards[boardName].SortAndRank();
        }
        /// <summary>
        /// Returns null for an unknown board. With pageNo 0 and count Int32.MaxValue the stored
        /// board itself comes back, so callers share the live object. Any other pair yields a new
        /// board holding rankings above count*pageNo and up to count*pageNo+count, e.g. pageNo 2
        /// and count 10 give rankings 21 to 30, with Count copied from the full board.
        /// </summary>
        public LeaderBoard GetBoard (string boardId, int pageNo, int count)
        {
            if( !_leaderBoards.ContainsKey(boardId) )
                return null;

            var board = _leaderBoards[boardId];
            if(pageNo != 0 || count != Int32.MaxValue)
            {
                var scores = from score in board
                             where (score.Ranking > (count*pageNo) && (!(score.Ranking > (count*pageNo + count)) ))
                             select score;

                return new LeaderBoard(scores) { BoardId = boardId, BoardName = board.BoardName, Count = board.Count };
            }
            return board;
        }
        /// <summary>
        /// Each board is fetched with pageNo 0 and count 0, which selects rankings greater than 0
        /// and not greater than 0, so every entry carries id, name and total Count but no scores.
        /// </summary>
        public LeaderBoardCollection GetBoards ()
        {
            var lbs = new LeaderBoardCollection();
            foreach(var name in _leaderBoards.Keys)
            {
                lbs.Add( GetBoard(name,0,0) );
            }
            return lbs;
        }
        #endregion

		#region IDisposable implementation
		public void Dispose ()
		{
		}
		#endregion

        #region IService implementation
        public ServiceState State
        {
            get
            {
                return ServiceState.Started;
            }
        }
        public void Start ()
        {
        }
        public void Stop ()
        {
        }
        public System.Exception CurrentException
        {
            get;
            private set;
        }
        #endregion

		/// <summary>
		/// Finds the user's score, removes it by UserId and re-ranks the rest; an unknown board id
		/// throws KeyNotFoundException from the dictionary indexer.
		/// </summary>
		public void RemoveScore (string boardId, string userId)
		{
			_leaderBoards[boardId].Remove(_leaderBoards[boardId].Where(s => s.UserId == userId).FirstOrDefault());
			_leaderBoards[boardId].SortAndRank();
		}

		/// <summary>
		/// Creates the board only if the id is absent, so an existing board keeps its name.
		/// </summary>
		public void PutBoard (string boardId, string boardName)
		{
        	if(!_leaderBoards.ContainsKey(boardId))
            {
            	lock(_leaderBoards)
                {
            		if(!_leaderBoards.ContainsKey(boardId))
                	{
						_leaderBoards[boardId] = new LeaderBoard() { BoardId = boardId, BoardName = boardName};
                	}
                }
            }			
		}

		/// <summary>
		/// An id that is not present is ignored.
		/// </summary>
		public void RemoveBoard (string boardid)
		{
			_leaderBoards.TryRemove(boardid, out _);
		}
		
		/// <summary>
		/// Returns null when either the board or the user is absent; otherwise it returns the
		/// stored Score object itself.
		/// </summary>
		public Score FindScore(string boardId, string userid)
		{
			if(!_leaderBoards.ContainsKey(boardId))
				return null;
			return _leaderBoards[boardId].Where(s => s.UserId == userid).FirstOrDefault();
		}
    }
}
