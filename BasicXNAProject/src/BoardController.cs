/// <summary>
/// Holds the board. voiceTimerMs is a counter that the boss code moves.
/// </summary>
public sealed class BoardController
{
    public float voiceTimerMs;
    GameContext game;
    GameBoard board;

    public BoardController(GameContext context)
    {
        game = context;
        board = new GameBoard(context);
    }

    public GameBoard GetBoard()
    {
        return board;
    }

    public void ScatterTiles(Tile.TileType kind)
    {
        ScatterTiles(kind, true, 1f);
    }

    /// <summary>
    /// Unless keep is set, every tile of the kind becomes a Gem; then (int)count random tiles
    /// become the kind.
    /// </summary>
    public void ScatterTiles(Tile.TileType kind, bool keep, float count)
    {
        if (!keep)
        {
            foreach (Tile tile in board.tiles)
            {
                if (tile.kind == kind)
                    tile.kind = Tile.TileType.Gem;
            }
        }
        for (int i = 0; i < (int)count; i++)
            board.tiles[game.random.Next(0, board.BoardSize), game.random.Next(0, board.BoardSize)].kind = kind;
    }
}
