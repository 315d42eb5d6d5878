/*
 * Overrides the query properties of SqlScoreStore with PostgreSQL text and passes
 * NpgsqlFactory.Instance to the base constructor. Every table and column name is double-quoted
 * because PostgreSQL folds unquoted identifiers to lower case. Concatenated fragments carry
 * padding spaces so that keywords from adjacent pieces never run together. Scores live in
 * tblScore, keyed by UserId and BoardId, and boards live in tblBoard. Ranks are computed when read
 * rather than stored.
 */
using Npgsql;
using Newtonsoft.Json;
using System.Xml.XPath;
using ScoresLib.Model;
namespace ScoresLib.Store
{
    public class PgScoreStore : SqlScoreStore
    {
        /// <summary>
        /// NpgsqlFactory.Instance is Npgsql's DbProviderFactory singleton.
        /// </summary>
        public PgScoreStore() : base(NpgsqlFactory.Instance) { }
        /// <summary>
        /// An upsert in two statements. The UPDATE changes Value when the user already has a row on
        /// the board, and the INSERT ... SELECT ... WHERE NOT EXISTS adds a row only when none
        /// exists, so a put run on its own either updates or inserts but not both. FriendlyName is
        /// written only on insert, so later puts change Value alone.
        /// </summary>
        private string _putQuery = " UPDATE \"tblScore\" SET \"Value\"=@p_value WHERE \"UserId\"=@p_userid AND \"BoardId\"=@p_boardid;       " +
                  "                   INSERT INTO \"tblScore\" (\"UserId\", \"FriendlyName\", \"BoardId\", \"Value\")                                 " +
                  "                                            SELECT @p_userid, @p_friendlyname, @p_boardid, @p_value                        " +
                  "                                                            WHERE NOT EXISTS " +
                  "(SELECT 1 FROM \"tblScore\" WHERE \"UserId\"=@p_userid AND \"BoardId\"=@p_boardid);        ";
        protected override string PutQuery { get { return _putQuery; } }
        /// <summary>
        /// Ranks every score on the board with row_number over Value cast to int, highest first,
        /// then keeps one page: ranks above pageNo*count up to pageNo*count+count. For example,
        /// pageNo 2 and count 10 keep ranks 21 to 30, and pageNo 0 keeps 1 to count. Tied values
        /// get distinct consecutive ranks in no guaranteed order. A Value that is not an integer
        /// makes the cast fail the whole query.
        /// </summary>
        private string _getBoardQuery = " WITH scores as (                                                             " +
                  "SELECT                                                                           " +
                  "row_number() OVER (ORDER BY (CAST(\"Value\" as int)) DESC) as \"Rank\",      \"Value\",                                                                   " +
                  "\"UserId\",                                                                  " +
                  "\"FriendlyName\"                                                         " +
                  "FROM                                                                             " +
                  "\"tblScore\"                                                         " +
                  "WHERE                                                                            " +
                  "\"BoardId\"=@p_boardid                                                   " +
                  ")                                                                            " +
                  "SELECT                                                                           " +
                  "\"UserId\",                                                                  " +
                  "\"FriendlyName\",                                                            " +
                  "\"Rank\",                                                                    " +
                  "\"Value\"                                                                " +
                  "FROM                                                                         " +
                  "\tscores                                                                     " +
                  "WHERE                                                                            " +
                  "\"Rank\" > (@p_pageNo * @p_count)                                            " +
                  "AND                                                                          " +
                  "\"Rank\" <= (@p_pageNo * @p_count) + @p_count                            ";
        protected override string GetBoardQuery { get { return _getBoardQuery; } }

        /// <summary>
        /// Counts scores per board in the CTE, then RIGHT JOINs tblBoard so every board is listed.
        /// A board with no scores gets a null Count rather than 0, because the CTE has no row for
        /// it.
        /// </summary>
        private string _getBoardsQuery = " WITH scoreCounts as                             " +
                  "(                                               " +
                  "SELECT                                              " +
                  "\"BoardId\" as \"BoardId\",                     " +
                  "count(1) as \"Count\"                       " +
                  "FROM                                                " +
                  "\"tblScore\"                            " +
                  "GROUP BY                                            " +
                  "\"BoardId\"                                 " +
                  ")                                               " +
                  "SELECT                                              " +
                  "B.\"BoardId\",                                  " +
                  "B.\"BoardName\",                                " +
                  "SC.\"Count\"                                " +
                  "FROM                                                " +
                  "scoreCounts SC                              " +
                  "RIGHT JOIN                                          " +
                  "\"tblBoard\" B                              " +
                  "ON                                                  " +
                  "SC.\"BoardId\"=B.\"BoardId\"               ";
        protected override string GetBoardsQuery { get { return _getBoardsQuery; } }

        /// <summary>
        /// The LEFT OUTER JOIN keeps the board when it has no scores, and count over us.UserId
        /// skips the null-extended row, so such a board reports 0. An unknown BoardId returns no
        /// row at all.
        /// </summary>
        private string _getBoardDetailQuery = "      SELECT                                       " +
                  "\tb.\"BoardId\",                                " +
                  "\tb.\"BoardName\",                              " +
                  "\tcount(us.\"UserId\") as \"Count\"              " +
                  "FROM                                             " +
                  "\t\"tblBoard\" as b                             " +
                  "LEFT OUTER JOIN                                  " +
                  "\t\"tblScore\" as us                        " +
                  "ON                                               " +
                  "\tus.\"BoardId\" = b.\"BoardId\"                " +
                  "WHERE b.\"BoardId\" = @p_boardid                 " +
                  "GROUP BY                                         " +
                  "\tb.\"BoardId\",                                " +
                  "\tb.\"BoardName\"                               ";
        protected override string GetBoardDetailsQuery { get { return _getBoardDetailQuery; } }

        /// <summary>
        /// Deletes the user's scores on that board. If none match, nothing changes and no error
        /// arises.
        /// </summary>
        private string _removeScoreQuery = "DELETE FROM \"tblScore\" WHERE \"UserId\" = @p_userid AND \"BoardId\" = @p_boardid";
        protected override string RemoveScoreQuery { get { return _removeScoreQuery; } }

        /// <summary>
        /// A plain INSERT with no existence check, so a repeated BoardId is handled only by
        /// whatever constraints the table has.
        /// </summary>
        private string _putBoardQuery = "INSERT INTO \"tblBoard\"(     \"BoardId\", \"BoardName\")   " +
                  "VALUES (@p_boardid, @p_boardname)";
        protected override string PutBoardQuery { get { return _putBoardQuery; } }

        /// <summary>
        /// Two statements run in one command: the board row goes first, then all of that board's
        /// scores. The scores are deleted even when no board row existed.
        /// </summary>
        private string _removeBoardQuery = "DELETE FROM \"tblBoard\" WHERE \"BoardId\" = @p_boardid;" +
                  "DELETE FROM \"tblScore\" WHERE \"BoardId\" = @p_boardid;";
        protected override string RemoveBoardQuery { get { return _removeBoardQuery; } }

        /// <summary>
        /// Uses the same board-wide ranking as the page query and only then filters to the user, so
        /// Rank is the user's position on the whole board. Filtering first would rank the user
        /// alone and always give 1. No row comes back if the user has no score on that board.
        /// </summary>
        private string _findScoreQuery = " WITH scores as (                                                             " +
                  "SELECT                                                                           " +
                  "row_number() OVER (ORDER BY (CAST(\"Value\" as int)) DESC) as \"Rank\",      \"Value\",                                                                   " +
                  "\"UserId\",                                                                  " +
                  "\"FriendlyName\"                                                         " +
                  "FROM                                                                             " +
                  "\"tblScore\"                                                         " +
                  "WHERE                                                                            " +
                  "\"BoardId\"=@p_boardid                                                   " +
                  ")                                                                            " +
                  "SELECT                                                                           " +
                  "\"UserId\",                                                                  " +
                  "\"FriendlyName\",                                                            " +
                  "\"Rank\",                                                                    " +
                  "\"Value\"                                                                " +
                  "FROM                                                                         " +
                  "\tscores                                                                     " +
                  "WHERE                                                                            " +
                  "\"UserId\" = @p_userid                                                  ";
        protected override string FindScoreQuery { get { return _findScoreQuery; } }

    }
}
