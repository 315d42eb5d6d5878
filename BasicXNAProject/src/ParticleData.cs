using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Texture-based effect
/// </summary>
public sealed class ParticleData
{
    /// <summary>
    /// Contains our particle info
    /// </summary>
    public Vector2 position;

    /// <summary>
    /// Contains our particle info
    /// </summary>
    public Vector2 origin;

    /// <summary>
    /// Contains our particle info
    /// </summary>
    public Vector2 target;

    /// <summary>
    /// Contains our particle info
    /// </summary>
    public float speed;

    /// <summary>
    /// Contains our particle info
    /// </summary>
    public Vector2 velocity;

    /// <summary>
    /// Contains our particle info
    /// </summary>
    public Vector4 tint;

    /// <summary>
    /// Contains our particle info
    /// </summary>
    public bool isActive;

    /// <summary>
    /// Contains our particle info
    /// </summary>
    public Texture2D texture;
}
