/*
 * Defines a board tile, which is a kind plus a screen position, and the square grid that creates
 * every tile with a random kind and a fixed layout.
 */
using Microsoft.Xna.Framework;

public sealed class Tile
{
    public enum TileType
    {
        Gem,
        HealingPotion,
        Skull
    }

    public TileType kind;
    public Vector2 Position;
}

/// <summary>
/// The 8x8 board of 72-px tiles between the party and the boss, its top-left tile at (354, 72).
/// </summary>
public sealed class GameBoard
{
    public readonly int BoardSize = 8;
    public Tile[,] tiles;
    GameContext game;

    public GameBoard(GameContext context)
    {
        game = context;
        tiles = new Tile[BoardSize, BoardSize];
        for (int x = 0; x < BoardSize; x++)
        {
            for (int y = 0; y < BoardSize; y++)
            {
                tiles[x, y] = new Tile();
                // Each cell is 72 px; for example, tile (1, 2) sits at (426, 216).
                tiles[x, y].Position = new Vector2(354 + 72 * x, 72 + 72 * y);
                // Next(0, 3) yields 0 to 2, one value per TileType.
                tiles[x, y].kind = (Tile.TileType)game.random.Next(0, 3);
            }
        }
    }

    public void PlaySkullSound()
    {
        game.contentLoader.ItemPickupSound.Play();
    }
}
