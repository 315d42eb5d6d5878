/*
 * Starts the game through loading and passes once the title menu opens; returning true then quits
 * it.
 */
using Xunit;

public class GameStartTests
{
    [Fact]
    public void StartsThroughLoadingToTheTitleMenuAndQuits()
    {
        bool reached = GameDriver.Run((game, frame) =>
        {
            if (frame == 1)
                game.highScoreManager.playerName = "Tester";
            return game.contentLoader.IsLoadComplete && game.titleMenu.IsOpen;
        });

        Assert.True(reached);
    }
}
