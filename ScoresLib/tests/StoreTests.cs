/*
 * Shared tests for every IScoreStore, run once for each subclass below. The subclass passes in its
 * store, and the constructor starts it. Each test instance gets a fresh board id, and Dispose
 * removes that board before disposing the store, so runs don't share data even against a lasting
 * database. A board is read back as a page: GetBoard(id, pageNo, count) takes a zero-based page
 * number. Each entry keeps its rank on the whole board, and Count is the size of the whole board.
 */
using System;
using System.IO;
using System.Linq;
using Npgsql;
using ScoresLib.Model;
using ScoresLib.Store;
using Xunit;

// The same jobs and rules for each store; a test class below opens the store.
public abstract class StoreTests : IDisposable
{
    protected IScoreStore store;
    /// <summary>
    /// "b" plus a 32-digit hex Guid, unique to this test instance.
    /// </summary>
    protected string id = "b" + Guid.NewGuid().ToString("N");

    protected StoreTests(IScoreStore store)
    {
        this.store = store;
        store.Start();
    }

    public void Dispose()
    {
        // StoreCalls has already removed its board, so this call must also cope with a board that
        // is missing.
        store.RemoveBoard(id);
        store.Dispose();
    }

    protected static string Ranks(LeaderBoard board)
    {
        // Formats a board as, for example, "ann:70:1 bob:50:2 of 2"; an empty board gives " of 0".
        return string.Join(" ", board.Select(s => s.UserId + ":" + s.Value + ":" + s.Ranking)) + " of " + board.Count;
    }

    /// <summary>
    /// User "u"+i gets values[i], so PutBoard(10, 50) stores u0=10 and u1=50.
    /// </summary>
    void PutBoard(params int[] values)
    {
        store.PutBoard(id, "Boss one");
        for (int i = 0; i < values.Length; ++i)
            store.Put(id, new Score { UserId = "u" + i, FriendlyName = "U" + i, Value = values[i].ToString() });
    }

    [Fact]
    public void StoreCalls()
    {
        PutBoard();
        Assert.Equal(" of 0", Ranks(store.GetBoard(id, 0, 10)));
        store.Put(id, new Score { UserId = "ann", FriendlyName = "Ann", Value = "30" });
        store.Put(id, new Score { UserId = "bob", FriendlyName = "Bob", Value = "50" });
        // A second Put for ann replaces her 30, so the board still holds two users.
        store.Put(id, new Score { UserId = "ann", FriendlyName = "Ann", Value = "70" });

        var board = store.GetBoard(id, 0, 10);
        Assert.Equal((id, "Boss one"), (board.BoardId, board.BoardName));
        Assert.Equal("ann:70:1 bob:50:2 of 2", Ranks(board));
        Assert.Equal(2, store.GetBoards().Single(b => b.BoardId == id).Count);
        var bob = store.FindScore(id, "bob");
        Assert.Equal(("Bob", "50", 2), (bob.FriendlyName, bob.Value.ToString(), bob.Ranking));

        store.RemoveScore(id, "ann");
        Assert.Null(store.FindScore(id, "ann"));
        // Ranks are worked out again after a removal, so bob moves from 2 to 1.
        Assert.Equal("bob:50:1 of 1", Ranks(store.GetBoard(id, 0, 10)));

        store.RemoveBoard(id);
        Assert.DoesNotContain(store.GetBoards(), b => b.BoardId == id);
    }

    [Fact]
    public void PagesHoldTheirRanks()
    {
        PutBoard(10, 50, 30, 20, 40);
        // Values u0=10, u1=50, u2=30, u3=20, u4=40 sort to u1, u4, u2, u3, u0. Page 0 of size 2
        // holds ranks 1 and 2, and page 2 holds rank 5 alone.
        Assert.Equal("u1:50:1 u4:40:2 of 5", Ranks(store.GetBoard(id, 0, 2)));
        Assert.Equal("u0:10:5 of 5", Ranks(store.GetBoard(id, 2, 2)));
        // Page 3 starts past the fifth score, so it is empty, but the count still reports 5.
        Assert.Equal(" of 5", Ranks(store.GetBoard(id, 3, 2)));
    }

    [Fact]
    public void RemovedBoardTakesItsScores()
    {
        PutBoard(10, 20);
        store.RemoveBoard(id);
        Assert.Null(store.FindScore(id, "u0"));
        PutBoard(30);
        // The new u0 is the only score, so none of the scores from before the removal come back.
        Assert.Equal("u0:30:1 of 1", Ranks(store.GetBoard(id, 0, 10)));
    }
}

public class MemoryStoreTests : StoreTests
{
    public MemoryStoreTests() : base(new MemoryScoreStore()) { }

    [Fact]
    public void MissingBoardIsNull()
    {
        Assert.Null(store.GetBoard(id, 0, 10));
        Assert.Null(store.FindScore(id, "ann"));
    }

    [Fact]
    public void BoardsListWhileAnotherThreadAddsBoards()
    {
        var putting = System.Threading.Tasks.Task.Run(() =>
        {
            for (int i = 0; i < 5000; ++i)
                store.Put(id + i, new Score { UserId = "u" + i, Value = i.ToString() });
        });
        while (!putting.IsCompleted)
            store.GetBoards();
        putting.Wait();
        Assert.Equal(5000, store.GetBoards().Sum(b => b.Count));
    }
}

public class PgStoreTests : StoreTests
{
    static string ConnectionString
    {
        // PG_CONNECTION wins when it is set; otherwise a local server with default credentials is
        // used.
        get { return Environment.GetEnvironmentVariable("PG_CONNECTION") ?? "Host=127.0.0.1;Port=5432;Username=postgres;Database=postgres"; }
    }

    static PgScoreStore Open()
    {
        using (var connection = new NpgsqlConnection(ConnectionString))
        using (var command = new NpgsqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")), connection))
        {
            connection.Open();
            // The schema script runs before each store opens.
            command.ExecuteNonQuery();
        }
        // The unique Application Name lets the connection-break test find this store's own server
        // sessions in pg_stat_activity.
        return new PgScoreStore { ConnectionString = ConnectionString + ";Application Name=t" + Guid.NewGuid().ToString("N") };
    }

    public PgStoreTests() : base(Open()) { }

    [Fact]
    public void MissingBoardIsEmpty()
    {
        var board = store.GetBoard(id, 0, 10);
        // Unlike the memory store, this store answers an unknown board with an empty board whose
        // BoardId is null.
        Assert.Equal((null, " of 0"), (board.BoardId, Ranks(board)));
        Assert.Null(store.FindScore(id, "ann"));
    }

    [Fact]
    public void StartedStoreOpensAgainAfterItsConnectionBreaks()
    {
        store.PutBoard(id, "Boss one");
        using (var connection = new NpgsqlConnection(ConnectionString))
        using (var command = new NpgsqlCommand("SELECT pg_terminate_backend(pid) FROM pg_stat_activity WHERE application_name = @name", connection))
        {
            connection.Open();
            // The name is read back from the store's own connection string through
            // NpgsqlConnectionStringBuilder.
            command.Parameters.AddWithValue("name", new NpgsqlConnectionStringBuilder(((PgScoreStore)store).ConnectionString).ApplicationName);
            command.ExecuteNonQuery();
        }
        // The first call after the sessions are killed fails; the call after it must open a new
        // connection and find the board still there.
        Assert.ThrowsAny<Exception>(() => store.GetBoards());
        Assert.Equal("Boss one", store.GetBoard(id, 0, 10).BoardName);
    }
}

// The MongoDB stand-in (stubs/mongo), which .ci/run starts on localhost:27017.
public class MongoStoreTests : StoreTests
{
    public MongoStoreTests() : base(new MongoScoreStore()) { }

    [Fact]
    public void MissingBoardIsNullAndStoreStartsAgain()
    {
        Assert.Null(store.GetBoard(id, 0, 10));
        // Stop followed by Start must leave the store usable again.
        store.Stop();
        store.Start();
        Assert.Null(store.FindScore(id, "ann"));
    }
}
