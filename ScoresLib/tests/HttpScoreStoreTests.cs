/*
 * Runs AsyncHttpScoreStore against a score server started in this process on a free loopback port,
 * in both synchronous and ASync modes. A second, synchronous store checks what the server holds.
 * Until polls until an ASync call's effect shows.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ScoresLib.Model;
using ScoresLib.Store;
using Xunit;

// AsyncHttpScoreStore against the score server's stand-in (stubs/ScoreServer), started here on a free port.
public class HttpScoreStoreTests
{
    /// <summary>
    /// Static, so the server starts once, the first time the class is used.
    /// </summary>
    static readonly string Url = Start();
    /// <summary>
    /// Each test instance gets its own board, so tests sharing the server don't see each other's
    /// scores; the space and &amp; check that the name survives the trip to the server.
    /// </summary>
    string id = "b &" + Guid.NewGuid().ToString("N");

    static string Start()
    {
        // Port 0 lets the system choose a free port; the listener is then stopped so the server
        // can bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string url = "http://127.0.0.1:" + port + "/rest/open";
        ScoreServer.Program.Listen(url);
        return url;
    }

    static AsyncHttpScoreStore Open(bool async, string apiKey = "key")
    {
        return new AsyncHttpScoreStore { ServerUrl = Url, APIKey = apiKey, ASync = async };
    }

    // An ASync call returns at once and finishes on another thread: wait until its effect shows.
    static void Until(Func<bool> done)
    {
        // Fails the test if the condition isn't met within a minute.
        Assert.True(SpinWait.SpinUntil(done, TimeSpan.FromMinutes(1)));
    }

    static string Ranks(LeaderBoard board)
    {
        return string.Join(" ", board.Select(s => s.UserId + ":" + s.Value + ":" + s.Ranking)) + " of " + board.Count;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PutReadListAndRemove(bool async)
    {
        var store = Open(async);
        var check = Open(false);
        store.Put(id, new Score { UserId = "ann", FriendlyName = "Ann & Co=1", Value = 50 });
        store.Put(id, new Score { UserId = "bob", FriendlyName = "Bob", Value = 70.5 });
        Until(() => check.GetBoard(id, 0, 10).Count == 2);

        var board = store.GetBoard(id, 0, 10);
        Until(() => board.Count == 2);
        // Higher values rank first: bob's 70.5 ranks 1 and ann's 50 ranks 2.
        Assert.Equal((id, "bob:70.5:1 ann:50:2 of 2"), (board.BoardName, Ranks(board)));
        var page = store.GetBoard(id, 1, 1);
        Until(() => page.Count == 2);
        // Page 1 of size 1 lists only ann, yet Count still reports the board's 2.
        Assert.Equal(("ann:50:2 of 2", "Ann & Co=1"), (Ranks(page), page[0].FriendlyName));

        var boards = store.GetBoards();
        LeaderBoard listed = null;
        Until(() => (listed = boards.Find(b => b != null && b.BoardId == id)) != null);
        Assert.Equal(2, listed.Count);

        store.RemoveScore(id, "ann");
        Until(() => check.GetBoard(id, 0, 10).Count == 1);
        Assert.Equal("bob:70.5:1 of 1", Ranks(check.GetBoard(id, 0, 10)));
        Assert.Null(store.CurrentException);
    }

    [Fact]
    public void EmptyApiKeyThrowsAndPutsNothing()
    {
        // The empty key throws before anything reaches the board, which stays empty.
        Assert.Throws<ArgumentException>(() => Open(false, "").Put(id, new Score { UserId = "ann", Value = 50 }));
        Assert.Equal(" of 0", Ranks(Open(false).GetBoard(id, 0, 10)));
    }

    [Fact]
    public void UnknownBoardIsEmptyAndCannotLoseAScore()
    {
        var board = Open(false).GetBoard(id, 0, 10);
        Assert.Equal((id, " of 0"), (board.BoardId, Ranks(board)));
        // Removing from an unknown board throws WebException synchronously; an ASync store reports
        // the failure in CurrentException instead.
        Assert.Throws<WebException>(() => Open(false).RemoveScore(id, "ann"));
        var store = Open(true);
        store.RemoveScore(id, "ann");
        Until(() => store.CurrentException != null);
    }
}
