/*
 * Tests for the ScoresLib model types. They check that a LeaderBoard keeps one entry per UserId,
 * ranks entries by value after SortAndRank, and removes entries by UserId. They also check that
 * Score, LeaderBoard and LeaderBoardCollection come back unchanged through ToJson and FromJson,
 * and that ToXml writes the board and its scores as attributes.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using ScoresLib.Model;
using Xunit;

public class ModelTests
{
    [Fact]
    public void LeaderBoardCountsUsersAndRanksByValue()
    {
        var board = new LeaderBoard();
        board.Add(new Score { UserId = "ann", Value = "30" });
        board.Add(new Score { UserId = "bob", Value = 50.0 });
        // A second Add for "ann" still leaves one entry for her, and the count below stays 2; that
        // entry holds 70, not 30.
        board.Add(new Score { UserId = "ann", Value = "70" });
        board.SortAndRank();

        Assert.Equal(2, board.Count);
        Assert.Equal(new[] { "ann:70:1", "bob:50:2" }, board.Select(s => s.UserId + ":" + s.Value + ":" + s.Ranking));
        // The probe Score carries only a UserId, so Remove finds the entry by UserId alone.
        Assert.True(board.Remove(new Score { UserId = "ann" }));
        Assert.Equal((1, "bob"), (board.Count, board.Single().UserId));
    }

    static LeaderBoard Sample()
    {
        var board = new LeaderBoard { BoardId = "b1", BoardName = "Boss one" };
        board.Add(new Score { UserId = "ann", FriendlyName = "Ann", Value = "70", Ranking = 1 });
        board.Add(new Score { UserId = "bob", FriendlyName = "Bob", Value = "50", Ranking = 2 });
        return board;
    }

    /// <summary>
    /// FromJson is given a reader already moved onto the first token, so Read calls reader.Read
    /// once before handing it over.
    /// </summary>
    static T Read<T>(string json) where T : ScoresLib.IJsonable, new()
    {
        var item = new T();
        var reader = new JsonTextReader(new StringReader(json));
        reader.Read();
        item.FromJson(reader);
        return item;
    }

    [Fact]
    public void JsonRoundTripsScoreBoardAndBoardList()
    {
        var score = Read<Score>(Sample()[1].ToJson());
        Assert.Equal(("bob", "Bob", "50", 2), (score.UserId, score.FriendlyName, (string)score.Value, score.Ranking));
        // The JSON reader turns a whole number into a long, so an int Value of 50 comes back as
        // 50L, while the string "50" above stays a string.
        Assert.Equal(50L, Read<Score>(new Score { UserId = "bob", Value = 50 }.ToJson()).Value);

        var board = Read<LeaderBoard>(Sample().ToJson());
        // The board is compared by its JSON text, so field order and every field must survive the
        // trip.
        Assert.Equal(Sample().ToJson(), board.ToJson());

        var list = new LeaderBoardCollection { Sample(), new LeaderBoard { BoardId = "b2", BoardName = "Boss two" } };
        Assert.Equal(list.ToJson(), Read<LeaderBoardCollection>(list.ToJson()).ToJson());
    }

    [Fact]
    public void XmlHoldsBoardAndScores()
    {
        // Any leading byte order mark is trimmed off the ToXml text first, because XElement.Parse
        // would reject it.
        var board = XElement.Parse(Sample().ToXml().TrimStart('\uFEFF'));
        Assert.Equal(("b1", "Boss one", "2"), ((string)board.Attribute("boardid"), (string)board.Attribute("boardname"), (string)board.Attribute("count")));
        Assert.Equal(new[] { "ann Ann 1 70", "bob Bob 2 50" }, board.Element("scores").Elements("score")
            .Select(s => $"{s.Attribute("userid").Value} {s.Attribute("friendlyname").Value} {s.Attribute("ranking").Value} {s.Attribute("value").Value}"));

        var list = XElement.Parse(new LeaderBoardCollection { Sample(), Sample() }.ToXml().TrimStart('\uFEFF'));
        Assert.Equal(2, list.Elements("leaderboard").Count());
    }
}
