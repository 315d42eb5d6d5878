using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class ParticlePool
{
    GameContext _gameInstance;
    Particle[] _Particles;
    int[] _FreeSlots;
    int _FreeSlotTop;
    int _CurrentTime;
    int _MaxParticles = 512;

    /// <summary>
    /// Creates A New Instance Of The Particle Controller.
    /// </summary>
    public ParticlePool(GameContext gameInstance)
    {
        _gameInstance = gameInstance;
        _Particles = new Particle[_MaxParticles];
        _FreeSlots = new int[_MaxParticles];
        for (int e = 0; e < _MaxParticles; e++)
        {
            _Particles[e] = new Particle();
            _Particles[e].IsAlive = false;
            _FreeSlots[e] = _MaxParticles - 1 - e;
        }
        _FreeSlotTop = _MaxParticles - 1;
    }

    /// <summary>
    /// Moves the active particles.
    /// </summary>
    /// <param name="deltaTime">The ellapsed time by game.</param>
    public void Update(float deltaTime)
    {
        if (deltaTime == 0)
            return;

        _CurrentTime++;
        for (int i = 0; i < _MaxParticles; i++)
        {
            if (_Particles[i].IsAlive)
            {
                // Move the particle, handling direction calculation
                Particle p = _Particles[i];
                // Handle smooth direction transition
                Vector2 desiredDirectionFacing = p.Target - p.Position;
                p.Direction.X += (desiredDirectionFacing.X - p.Direction.X) / 50;
                p.Direction.Y += (desiredDirectionFacing.Y - p.Direction.Y) / 50;
                // Move the particle
                p.Position.X += p.Direction.X * p.Speed * deltaTime;
                p.Position.Y += p.Direction.Y * p.Speed * deltaTime;
                // Handle Kills
                if ((p.Position - p.Target).Length() < 16)
                {
                    Release(i);
                }
                if (_Particles[i].Position.X >= 0 && _Particles[i].Position.Y >= 0 && _Particles[i].Position.X <= _gameInstance.screenWidth && _Particles[i].Position.Y <= _gameInstance.screenHeight && !(_gameInstance.gameRunning > 0) && (_CurrentTime + i) % 4 == 0)
                {
                    // Generate a random Vector2 component.
                    Vector2 trailMomentum = new Vector2(_gameInstance.random.Next(-25, 25), _gameInstance.random.Next(-25, 25));
                    // Based on the direction the particle Is heading In, we Change tHe posiTion Of the "random" Component.
                    trailMomentum.X -= p.Direction.X / 10f;
                    trailMomentum.Y -= p.Direction.Y / 10f;
                    // Add the new particle.
                    _gameInstance.particleEngine.AddDirectionalExpandingParticle(p.Position, trailMomentum, _gameInstance.contentLoader.ParticleTexture, false, true, 2.5E-03f, 1f, p.Tint, 0f, 0.35f, 1.1f, 0f);
                }
            }
        }
    }

    public void ScanActive()
    {
    }

    /// <summary>
    /// Adds a new instance of a expanding particle effect.
    /// </summary>
    /// <param name="startLocation">The starting location of this item. This particle will expand from this point.</param>
    /// <param name="endLocation">The ending location of this item. This particle will explode upon arrival at this destination point.<paramref name="endLocation"/></param>
    /// <param name="particleSpeed">The speed at which this particle will travel on the screen.<paramref name="particleSpeed"/></param>
    /// <param name="particleColor">The color with which to produce this particle.<paramref name="particleColor"/></param>
    public void Spawn(Vector2 startLocation, Vector2 endLocation, float particleSpeed, Vector4 particleColor)
    {
        int newParticleSlot = GetParticSlot();
        if (newParticleSlot != -1)
        {
            Vector2 direction = endLocation - startLocation;
            Particle particle = _Particles[newParticleSlot];
            // Set Up some defaults.
            particle.Position = startLocation;
            particle.Origin = startLocation;
            particle.Target = endLocation;
            particle.Direction = direction;
            particle.Speed = particleSpeed;
            particle.IsAlive = true;
            particle.Tint = particleColor; 
        }
    }

    /// <summary>
    /// Adds a new instance of a expanding particle effect.
    /// </summary>
    /// param: <param name="startLocation">The starting location of this item. This particle will expand from this point.<paramref name="startLocation"/></param>
    /// param: <param name="endLocation">The ending location of this item. This particle will explode upon arrival at this destination point.<paramref name="endLocation"/></param>
    /// param: <param name="particleSpeed">The speed at which this particle will travel on the screen.<paramref name="particleSpeed"/></param>
    /// param: <param name="particleDirectionFacing">The initial direction that this particle is facing. This in turn adjusts at an interpolated manner until the particle is using this direction In order To travel from the start vector To the end vector.<paramref name="particleDirectionFacing"/></param>
    /// param: <param name="particleColor">The color With which to render This particle.<paramref name="particleColor"/></param>
    public void SpawnWithVelocity(Vector2 startLocation, Vector2 endLocation, Vector2 particleDirectionFacing, float particleSpeed, Vector4 particleColor)
    {
        int newParticleSlot = GetParticSlot();
        if (newParticleSlot != -1)
        {
            Particle particle = _Particles[newParticleSlot];
            // Set Up some defaults.
            particle.Position = startLocation;
            particle.Origin = startLocation;
            particle.Target = endLocation;
            particle.Direction = particleDirectionFacing;
            particle.Speed = particleSpeed;
            particle.IsAlive = true;
            particle.Tint = particleColor;
        }
    }

    /// <summary>
    /// Indicates the particlezIndex of a new particle slot If tHe controller can accommodate for a new particle; else, -1 Is returned.
    /// </summary>
    private int GetParticSlot()
    {
        // Look For Next Active Slot
        if (_FreeSlotTop < 0)
        {
            return -1;
        }
        else
        {
            // Get the free slot at the end of the array.
            int slot = _FreeSlots[_FreeSlotTop];
            _FreeSlotTop -= 1;

            return slot;
        }
    }

    /// <summary>
    /// Removes a particle from the controller pool.
    /// </summary>
    /// <param name="particleIndex">The particlezIndex of the particle to be removed from the pool.</param>
    public void Release(int particleIndex)
    {
        _Particles[particleIndex].IsAlive = false;
        // Free slot above...
        _FreeSlotTop += 1;
        // Offer As A candidate...
        _FreeSlots[_FreeSlotTop] = particleIndex;
    }
}
