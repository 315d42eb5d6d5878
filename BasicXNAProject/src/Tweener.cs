using System;

/// <summary>
/// The tweener: Ease raises a value to the exponent of an easing curve, so Linear
/// hands the value back unchanged.
/// </summary>
public sealed class Tweener
{
    public enum EasingMode
    {
        Linear,
        Easy,
        Medium,
        Hard
    }

    public float abilityScale = 1f;

    public float CurveExponent(EasingMode mode)
    {
        return (float)mode + 1f;
    }

    public float Ease(float value, EasingMode mode)
    {
        return (float)Math.Pow(value, CurveExponent(mode));
    }

    public float EaseLinear(float value)
    {
        return Ease(value, EasingMode.Linear);
    }
}
