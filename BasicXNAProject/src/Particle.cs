/*
 * Plain mutable data holder for one particle, with no behaviour of its own.
 */
using Microsoft.Xna.Framework;

public sealed class Particle
{
    public Vector2 Position;
    public Vector2 Origin;
    public Vector2 Target;
    public Vector2 Direction;
    public float Speed;
    public Vector4 Tint;
    public bool IsAlive;
}
