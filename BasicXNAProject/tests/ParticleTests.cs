/*
 * Tests 2D particles on their own and inside a particle system. The first test steps one particle
 * through its delay, movement and fade, and a ball against its floor. The second runs inside the
 * game once content has loaded. It checks that a particle past its time frees its slot for the
 * next AddParticle. It also checks that a threaded system's render count and positions are
 * complete after each asynchronous update.
 */
using Microsoft.Xna.Framework;
using XNACommon;
using Xunit;

/// <summary>
/// The 2D particles of the four particle systems: their delay, fade and bounce, and the reuse of a faded slot.
/// </summary>
public class ParticleTests
{
    [Fact]
    public void AParticleWaitsOutItsDelayFadesAfterItsTimeAndBouncesOffItsFloor()
    {
        PG2DParticle particle = new PG2DParticle { mbActive = true, mrDelay = 0.5f, mrFadeAfter = 0.5f, mMomentum = new Vector3(10f, 0f, 0f) };
        // The 0.25 and 0.5 second updates use up the 0.5 s delay; the frame that ends the delay
        // moves nothing, so the position is still zero.
        particle.Update(0.25f);
        particle.Update(0.5f);
        Assert.Equal(Vector3.Zero, particle.mPos);
        Assert.False(particle.mbHadUpdate);
        particle.Update(0.25f);
        particle.Update(0.25f);
        // Two more quarter seconds at 10 per second give 0.5 × 10 = 5; fading starts only after
        // mrFadeAfter, so alpha is still 255.
        Assert.Equal(5f, particle.mPos.X, 3);
        Assert.Equal(255f, particle.mrAlpha);
        particle.Update(0.25f);
        // A quarter second into the fade leaves three quarters of 255.
        Assert.Equal(255f * 0.75f, particle.mrAlpha, 3);

        PG2DParticle ball = new PG2DParticle { mbActive = true, mbBounceOffZeroY = true, WhereIsZeroY = 100f, mPos = new Vector3(0f, 95f, 0f), mMomentum = new Vector3(0f, 100f, 0f) };
        // Moving at 100 per second for 0.1 s would carry it from 95 to 105; instead it stops at
        // the floor at 100, and its momentum turns back at half strength.
        ball.Update(0.1f);
        Assert.Equal(100f, ball.mPos.Y);
        Assert.Equal(-50f, ball.mMomentum.Y);
    }

    [Fact]
    public void AFadedParticleFreesItsSlotForTheNext()
    {
        Assert.True(GameDriver.Run((game, frame) =>
        {
            if (!game.contentLoader.IsLoadComplete)
                return false;
            PG2DParticleSystem system = new PG2DParticleSystem();
            system.Init(1f, game.Content, game.spriteBatch, 2);
            int quick = system.AddParticle(Vector2.Zero, Vector2.Zero, game.contentLoader.ParticleTexture, false, false, 1f, 0.5f, Vector4.One);
            int slow = system.AddParticle(Vector2.Zero, Vector2.Zero, game.contentLoader.ParticleTexture, false, false, 1f, 10f, Vector4.One);
            Assert.NotEqual(quick, slow);
            // 0.6 s outlasts the 0.5 one particle was given but not the other's 10, leaving one in
            // use.
            system.Update(0.6f, Vector2.Zero);
            Assert.Equal(1, system.getNumUsedParticles());
            Assert.True(system.maParticle[slow].mbActive);
            // The next particle takes the freed slot.
            Assert.Equal(quick, system.AddParticle(Vector2.Zero, Vector2.Zero, game.contentLoader.ParticleTexture, false, false, 1f, 1f, Vector4.One));

            // a threaded system: a render right after UpdateAsync waits for that update
            PG2DParticleSystem threaded = new PG2DParticleSystem();
            threaded.InitWithThreading(game, 1f, game.Content, game.spriteBatch, 100000, "particles");
            for (int i = 0; i < 100000; i++)
                threaded.AddParticle(Vector2.Zero, new Vector2(10f, 0f), game.contentLoader.ParticleTexture, false, false, 1f, 10f, Vector4.One);
            for (int i = 1; i <= 3; i++)
            {
                threaded.UpdateAsync(0.1f);
                threaded.HoldUntilProcessingHasFinished();
                // Each update moves every particle 10 × 0.1 = 1, so after update i the last one
                // sits at i.
                Assert.Equal((100000, i), (threaded.mnNumRenderParts, (int)System.Math.Round(threaded.maParticle[99999].mPos.X)));
            }
            return true;
        }));
    }
}
