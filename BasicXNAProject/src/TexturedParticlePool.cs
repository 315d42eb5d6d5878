using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// The particle controller henceforth manages the control of textured particle effects.
/// </summary>
public sealed class TexturedParticlePool
{
    GameContext _gInst;
    ParticleData[] _Particles;
    int[] _FreeSlots;
    int _FreeSlotTop;
    int _MaxParticles = 512;

    /// <summary>
    /// Creates A New Instance Of The Particle Controller.
    /// </summary>
    public TexturedParticlePool(GameContext gInst)
    {
        _gInst = gInst;
        _Particles = new ParticleData[_MaxParticles];
        _FreeSlots = new int[_MaxParticles];
        for (int e = 0; e < _MaxParticles; e++)
        {
            _Particles[e] = new ParticleData();
            _Particles[e].isActive = false;
            _FreeSlots[e] = _MaxParticles - 1 - e;
        }
        _FreeSlotTop = _MaxParticles - 1;
    }

    /// <summary>
    /// Moves the active particles and leaves a trail behind them.
    /// </summary>
    /// <param name="deltaTime">The ellapsed time by game.</param>
    public void Update(float deltaTime)
    {
        if (deltaTime == 0)
            return;

        for (int i = 0; i < _MaxParticles; i++)
        {
            if (_Particles[i].isActive)
            {
                // Move the particle, handling direction calculation
                ParticleData p = _Particles[i];
                // Handle smooth direction transition
                Vector2 desiredDirectionFacing = p.target - p.position;
                p.velocity.X += (desiredDirectionFacing.X - p.velocity.X) / 50;
                p.velocity.Y += (desiredDirectionFacing.Y - p.velocity.Y) / 50;
                // Move the particle
                p.position.X += p.velocity.X * p.speed * deltaTime;
                p.position.Y += p.velocity.Y * p.speed * deltaTime;
                // Generate a random Vector2 component.
                Vector2 trailMomentum = new Vector2(_gInst.random.Next(-25, 25), _gInst.random.Next(-25, 25));
                // Add the new particle.
                _gInst.particleEngine.AddDirectionalExpandingParticle(p.position, trailMomentum, _gInst.contentLoader.ParticleTexture, false, true, 0.1f, 1f, p.tint, 0f, 10f, 0.01f, 0f);
                // Handle Kills
                if ((p.position - p.target).Length() < 16)
                {
                    Release(i);
                }
            }
        }
    }

    /// <summary>
    /// Draws the textures of all the Active Particles.
    /// </summary>
    public void Draw()
    {
        for (int i = 0; i < _MaxParticles; i++)
        {
            if (_Particles[i].isActive == true)
            {
                _gInst.spriteBatch.Draw(_Particles[i].texture, _Particles[i].position, Color.White);
            }
        }
    }

    /// <summary>
    /// Adds a new instance of a expanding particle effect for a given Texture reference.
    /// </summary>
    /// <param name="startLocation">The starting location of this item. This particle will expand from this point.<paramref name="startLocation"/></param>
    /// <param name="endLocation">The ending location of this item. This particle will explode upon arrival at this destination point.<paramref name="endLocation"/></param>
    /// <param name="particleSpeed">The speed at which this particle will travel on the screen.<paramref name="particleSpeed"/></param>
    /// <param name="particleColor">The color with which to produce this particle.<paramref name="particleColor"/></param>
    /// <param name="targetTexture">The Target texture component of this particle.<paramref name="targetTexture"/></param>
    public void Spawn(Vector2 startLocation, Vector2 endLocation, float particleSpeed, Vector4 particleColor, Texture2D targetTexture)
    {
        int newParticleSlot = GetParticSlot();
        if (newParticleSlot != -1)
        {
            Vector2 direction = endLocation - startLocation;
            ParticleData particle = _Particles[newParticleSlot];
            // Set Up some defaults.
            particle.position = startLocation;
            particle.origin = startLocation;
            particle.target = endLocation;
            particle.velocity = direction;
            particle.speed = particleSpeed;
            particle.isActive = true;
            particle.tint = particleColor;
            particle.texture = targetTexture;
        }
    }

    /// <summary>
    /// Adds a new instance of a expanding particle effect for a given Texture reference.
    /// </summary>
    /// param: <param name="startLocation">The starting location of this item. This particle will expand from this point.<paramref name="startLocation"/></param>
    /// param: <param name="endLocation">The ending location of this item. This particle will explode upon arrival at this destination point.<paramref name="endLocation"/></param>
    /// param: <param name="particleDirectionFacing">The initial direction that this particle is facing. This in turn adjusts at an interpolated manner until the particle is using this direction In order To travel from the start vector To the end vector.<paramref name="particleDirectionFacing"/></param>
    /// param: <param name="particleSpeed">The speed at which this particle will travel on the screen.<paramref name="particleSpeed"/></param>
    /// param: <param name="particleColor">The color With which to render This particle.<paramref name="particleColor"/></param>
    /// param: <param name="targetTexture">The texture to be fired as the prticle.<paramref name="targetTexture"/></param>
    public void SpawnWithVelocity(Vector2 startLocation, Vector2 endLocation, Vector2 particleDirectionFacing, float particleSpeed, Vector4 particleColor, Texture2D targetTexture)
    {
        int newParticleSlot = GetParticSlot();
        if (newParticleSlot != -1)
        {
            ParticleData particle = _Particles[newParticleSlot];
            // Set Up some defaults.
            particle.position = startLocation;
            particle.origin = startLocation;
            particle.target = endLocation;
            particle.velocity = particleDirectionFacing;
            particle.speed = particleSpeed;
            particle.isActive = true;
            particle.tint = particleColor;
            particle.texture = targetTexture;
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
        _Particles[particleIndex].isActive = false;
        // Free slot above...
        _FreeSlotTop += 1;
        // Offer As A candidate...
        _FreeSlots[_FreeSlotTop] = particleIndex;
    }
}
