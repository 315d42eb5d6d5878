using System;
using Microsoft.Xna.Framework;

namespace XNACommon
{
    /// <summary>
    /// Angle and direction helpers
    /// </summary>
    public class XNAUVCoord
    {
        /// <summary>
        /// Unit vector pointing along the angle (radians)
        /// </summary>
        public Vector2 AngleToVector(float lrAngle)
        {
            return new Vector2((float)Math.Cos(lrAngle), (float)Math.Sin(lrAngle));
        }
    }
}
