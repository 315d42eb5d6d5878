using System;
using System.Linq;
using ScoresLib.Model;
using ScoresLib.Store;
using Xunit;

// MongoScoreStore against the MongoDB stand-in (stubs/mongo), which .ci/run starts on localhost:27017.
public class MongoScoreStoreTests
{
    [Fact]
    public void StoreCalls()
    {
        string id = "b" + Guid.NewGuid().ToString("N");
        using (var store = new MongoScoreStore())
        {
            store.Start();
            store.PutBoard(id, "Boss one");
            store.Put(id, new Score { UserId = "ann", FriendlyName = "Ann", Value = "30" });
            store.Put(id, new Score { UserId = "bob", FriendlyName = "Bob", Value = "50" });
            store.Put(id, new Score { UserId = "ann", FriendlyName = "Ann", Value = "70" });

            var board = store.GetBoard(id, 0, 10);
            Assert.Equal((id, "Boss one"), (board.BoardId, board.BoardName));
            Assert.Equal("ann:70 bob:50", string.Join(" ", board.Select(s => s.UserId + ":" + s.Value).OrderBy(s => s)));
            Assert.Contains(store.GetBoards(), b => b.BoardId == id && b.BoardName == "Boss one");
            var bob = store.FindScore(id, "bob");
            Assert.Equal(("Bob", "50"), (bob.FriendlyName, bob.Value.ToString()));

            store.RemoveScore(id, "bob");
            Assert.Null(store.FindScore(id, "bob"));
            store.RemoveBoard(id);
            Assert.Null(store.FindScore(id, "ann"));
            Assert.DoesNotContain(store.GetBoards(), b => b.BoardId == id);
        }
    }
}
