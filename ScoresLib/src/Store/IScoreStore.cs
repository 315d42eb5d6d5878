/*
 * Declares the score storage contract. Scores are put, found and removed per board and user;
 * boards are added, listed, paged and removed; CurrentException exposes a stored failure.
 */
using Npgsql;
using Newtonsoft.Json;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Xml.XPath;
using ScoresLib.Model;
using System.Data.Common;
namespace ScoresLib.Store 
{
    public interface IScoreStore : IService, IDisposable
    {
        void Put(string boardName, Score score);
        LeaderBoard GetBoard(string boardId, int pageNo, int count);
        LeaderBoardCollection GetBoards();
        Exception CurrentException { get; }
        void RemoveScore(string boardId, string userId);
        void PutBoard(string boardId, string boardName);
        void RemoveBoard(string boardid);
        Score FindScore(string boardId, string userid);
    }
}
