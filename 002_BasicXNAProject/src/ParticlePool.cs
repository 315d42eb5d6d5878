using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class ParticlePool
{
    GameContext _gameInstance;
    Particle[] _Particles;
    int[] _ActiveParticlesFlags;
    int _ParticlesActive;
    int _CurrentTime;
    int _MaxParticles = 512;

    /// <summary>
    /// Creates A New Instance Of The Particle Controller.
    /// </summary>
    public ParticlePool(GameContext gameInstance)
    {
        _gameInstance = gameInstance;
        _Particles = new Particle[_MaxParticles];
        _ActiveParticlesFlags = new int[_MaxParticles];
        for (int e = 0; e < _MaxParticles; e++)
        {
            _Particles[e] = new Particle();
            _Particles[e].IsAlive = false;
            _ActiveParticlesFlags[e] = _MaxParticles - 1 - e;
        }
        _ParticlesActive = _MaxParticles - 1;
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
                Vector2 desiredDirectionFacing = p.Acceleration - p.Position;
                p.Size.X += (desiredDirectionFacing.X - p.Size.X) / 50;
                p.Size.Y += (desiredDirectionFacing.Y - p.Size.Y) / 50;
                // Move the particle
                p.Position.X += p.Size.X * p.Rotation * deltaTime;
                p.Position.Y += p.Size.Y * p.Rotation * deltaTime;
                // Handle Kills
                if ((p.Position - p.Acceleration).Length() < 16)
                {
                    Release(i);
                }
                if (_Particles[i].Position.X >= 0 && _Particles[i].Position.Y >= 0 && _Particles[i].Position.X <= 1280 && _Particles[i].Position.Y <= 720 && !(_gameInstance.gameRunning > 0) && (_CurrentTime + i) % 4 == 0)
                {
                    // Generate a random Vector2 component.
                    Vector2 pp = new Vector2(_gameInstance.fu.Next(-25, 25), _gameInstance.fu.Next(-25, 25));
                    // Based on the direction the particle Is heading In, we Change tHe posiTion Of the "random" Component.
                    pp.X -= p.Size.X / 10f;
                    pp.Y -= p.Size.Y / 10f;
                    // Add the new particle.
                    _gameInstance.er.AddDirectionalExpandingParticle(p.Position, pp, _gameInstance.em.ParticleTexture, false, true, 2.5E-03f, 1f, p.Tint, 0f, 0.35f, 1.1f, 0f);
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
            Vector2 pp = endLocation - startLocation;
            Particle pat = _Particles[newParticleSlot];
            // Set Up some defaults.
            pat.Position = startLocation;
            pat.Velocity = startLocation;
            pat.Acceleration = endLocation;
            pat.Size = pp;
            pat.Rotation = particleSpeed;
            pat.IsAlive = true;
            pat.Tint = particleColor; 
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
            Particle pat = _Particles[newParticleSlot];
            // Set Up some defaults.
            pat.Position = startLocation;
            pat.Velocity = startLocation;
            pat.Acceleration = endLocation;
            pat.Size = particleDirectionFacing;
            pat.Rotation = particleSpeed;
            pat.IsAlive = true;
            pat.Tint = particleColor;
        }
    }

    /// <summary>
    /// Indicates the particlezIndex of a new particle slot If tHe controller can accommodate for a new particle; else, -1 Is returned.
    /// </summary>
    private int GetParticSlot()
    {
        // Look For Next Active Slot
        if (_ParticlesActive < 0)
        {
            return -1;
        }
        else
        {
            // Get the free slot at the end of the array.
            int f = _ActiveParticlesFlags[_ParticlesActive];
            _ParticlesActive -= 1;

            return f;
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
        _ParticlesActive += 1;
        // Offer As A candidate...
        _ActiveParticlesFlags[_ParticlesActive] = particleIndex;
    }
}
