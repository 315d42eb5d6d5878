/// <summary>
/// Holds the board (GameContext.fy). nw is a counter that the boss code moves.
/// </summary>
public sealed class BoardController
{
    public float nw;
    GameContext game;
    GameBoard board;

    public BoardController(GameContext context)
    {
        game = context;
        board = new GameBoard(context);
    }

    public GameBoard nx()
    {
        return board;
    }

    public void nx(Tile.TileType kind)
    {
        nx(kind, true, 1f);
    }

    /// <summary>
    /// Unless keep is set, every tile of the kind becomes a Gem; then (int)count random tiles
    /// become the kind.
    /// </summary>
    public void nx(Tile.TileType kind, bool keep, float count)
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
            board.tiles[game.fu.Next(0, board.BoardSize), game.fu.Next(0, board.BoardSize)].kind = kind;
    }
}
