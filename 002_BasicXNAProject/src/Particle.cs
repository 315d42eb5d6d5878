using Microsoft.Xna.Framework;

public sealed class Particle
{
    public Vector2 Position;
    public Vector2 Velocity;
    public Vector2 Acceleration;
    public Vector2 Size;
    public float Rotation;
    public Vector4 Tint;
    public bool IsAlive;
}
