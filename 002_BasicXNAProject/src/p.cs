using System;

/// <summary>
/// The tweener (GameContext.fz): ajk raises a value to the exponent of an easing curve, so Linear
/// hands the value back unchanged.
/// </summary>
public sealed class p
{
    public enum EasingMode
    {
        Linear,
        Easy,
        Medium,
        Hard
    }

    public float xq = 1f;

    public float xy(EasingMode mode)
    {
        return (float)mode + 1f;
    }

    public float ajk(float value, EasingMode mode)
    {
        return (float)Math.Pow(value, xy(mode));
    }

    public float ajl(float value)
    {
        return ajk(value, EasingMode.Linear);
    }
}
