using Xunit;

public class GameStartTests
{
    [Fact]
    public void StartsThroughLoadingToTheTitleMenuAndQuits()
    {
        bool reached = GameDriver.Run((game, frame) =>
        {
            if (frame == 1)
                game.es.playerName = "Tester";
            return game.em.IsLoadComplete && game.titleMenu.IsOpen;
        });

        Assert.True(reached);
    }
}
