/*
 * Command-line tool that opens one of the score stores and applies the commands after it, printing
 * what the read commands return. Main keeps one index into args: Open moves it past the store's
 * own arguments, then each command advances it past its name and operands. The store is started
 * before the first command and disposed when Main leaves the using, including on an unknown
 * command.
 */
using System;
using System.IO;
using Npgsql;
using ScoresLib.Model;
using ScoresLib.Store;

// Opens the store named first on the command line, then runs the commands that follow it in turn:
//   memory | pg CONNECTION | http URL APIKEY | mongo
//   put BOARD USER VALUE NAME, board BOARD PAGE COUNT, boards, find BOARD USER,
//   remove BOARD USER, putboard BOARD NAME, removeboard BOARD, xml, json (how boards print; xml first)
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: ScoresExample memory|pg CONNECTION|http URL APIKEY|mongo COMMAND...");
            return 2;
        }
        // args[0] names the store; Open advances i past any arguments that store takes.
        int i = 1;
        using (IScoreStore store = Open(args, ref i))
        {
            store.Start();
            bool json = false;
            while (i < args.Length)
            {
                // i already points past the command name here. Each case reads its operands from
                // args[i] on and then skips them, so a missing operand throws
                // IndexOutOfRangeException.
                switch (args[i++])
                {
                    case "put":
                        store.Put(args[i], new Score { UserId = args[i + 1], Value = args[i + 2], FriendlyName = args[i + 3] });
                        i += 4;
                        break;
                    case "board":
                        // int.Parse throws FormatException on a page or count that isn't a whole
                        // number.
                        Print(store.GetBoard(args[i], int.Parse(args[i + 1]), int.Parse(args[i + 2])), json);
                        i += 3;
                        break;
                    case "boards":
                        Print(store.GetBoards(), json);
                        break;
                    case "find":
                        var score = store.FindScore(args[i], args[i + 1]);
                        Console.WriteLine(score == null ? "no score" : score.ToJson());
                        i += 2;
                        break;
                    case "remove":
                        store.RemoveScore(args[i], args[i + 1]);
                        i += 2;
                        break;
                    case "putboard":
                        store.PutBoard(args[i], args[i + 1]);
                        i += 2;
                        break;
                    case "removeboard":
                        // The board's name is the command's only operand.
                        store.RemoveBoard(args[i++]);
                        break;
                    case "xml":
                        json = false;
                        break;
                    case "json":
                        json = true;
                        break;
                    default:
                        // args[i - 1] is the unknown word, because i has already moved past it.
                        Console.Error.WriteLine("unknown command: " + args[i - 1]);
                        return 2;
                }
            }
        }
        return 0;
    }

    static IScoreStore Open(string[] args, ref int i)
    {
        switch (args[0])
        {
            case "memory":
                return new MemoryScoreStore();
            case "pg":
                // Creates the tables from schema.sql beside the program before the store uses this
                // connection string; the connection closes once the script has run.
                var connectionString = args[i++];
                using (var connection = new NpgsqlConnection(connectionString))
                using (var command = new NpgsqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")), connection))
                {
                    connection.Open();
                    command.ExecuteNonQuery();
                }
                return new PgScoreStore { ConnectionString = connectionString };
            case "http":
                // The URL and API key are read from fixed places, args[1] and args[2], and i is
                // moved past them.
                i += 2;
                return new AsyncHttpScoreStore { ServerUrl = args[1], APIKey = args[2] };
            case "mongo":
                return new MongoScoreStore();
            default:
                // Escapes Main uncaught, ending the program with the exception.
                throw new ArgumentException("unknown store: " + args[0]);
        }
    }

    static void Print(object board, bool json)
    {
        // The value is cast to the interface of the chosen format, so a value that doesn't
        // implement it throws InvalidCastException.
        if (board == null)
            Console.WriteLine("no board");
        else
            Console.WriteLine(json ? ((ScoresLib.IJsonable)board).ToJson() : ((IToXml)board).ToXml());
    }
}
