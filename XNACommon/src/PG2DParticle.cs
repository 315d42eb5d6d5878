/*
 * Holds one particle's state and moves it by a time step in seconds. Activate resets every field
 * to a start state. The owner may then change fields such as mrScaleRate, mrDelay or
 * mbBounceOffZeroY before calling Update each frame. Update waits out any delay, then applies
 * gravity, friction, the floor bounce, scale, rotation and fading, in that order. Update leaves
 * mbActive as it is.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNACommon
{
    /// <summary>
    /// One 2D particle of a PG2DParticleSystem.
    /// </summary>
    public class PG2DParticle
    {
        #region Class members
        public int mArrayIndex = 0;
        public bool mbActive = false;
        public Vector3 mPos = Vector3.Zero;
        public Vector3 mMomentum = Vector3.Zero;
        /// <summary>
        /// Gravity adds along +Y, which points down in screen space, at 500 units per second
        /// squared.
        /// </summary>
        public Vector3 mGravityDir = new Vector3(0, 500, 0);
        public bool mbGravity = false;
        /// <summary>
        /// Applied once per Update call, whatever the step size.
        /// </summary>
        public float mrFriction = 1.0f;
        // 0-255
        public float mrAlpha = 255.0f;
        public float mrBaseAlpha = 0.0f;
        public Vector4 mColor = Vector4.One;
        public Color mDrawColor = Color.White;
        public Texture2D mSpriteTexture = null;
        public Rectangle? mSourceRectangle = null;
        public Vector2 mSpriteTextureOrigin = Vector2.Zero;
        public float mrRotation = 0.0f;
        public float mRotSpeed = 0.0f;
        public float mrScale = 1.0f;
        public float mrScaleRate = 0.0f;
        public float mrMaxScale = 1.0f;
        public float mrFadeAfter = 0.0f;
        public float mrDelay = 0.0f;
        public bool mbHadUpdate = false;
        public bool mbFaceDir = false;
        public bool mbBounceOffZeroY = false;
        public float WhereIsZeroY = 0.0f;
        /// <summary>
        /// Seconds alpha takes to go from 255 to 0 once fading starts.
        /// </summary>
        private float mrLifeSpan = 1.0f;
        private float mrAge = 0.0f;
        #endregion

        /// <summary>
        /// Start the particle off; every other setting goes back to its default
        /// </summary>
        /// <param name="lrLifeSpan">Seconds the particle takes to fade out once it starts fading</param>
        public void Activate(Vector3 lPos, Vector3 lMom, bool lbGravity, bool lbFriction, float lrLifeSpan, Texture2D lTexture, float lrScale)
        {
            mPos = lPos;
            mMomentum = lMom;
            mbGravity = lbGravity;
            mGravityDir = new Vector3(0, 500, 0);
            mrFriction = lbFriction ? 0.95f : 1.0f;
            mrLifeSpan = lrLifeSpan;
            mrAge = 0.0f;
            mSpriteTexture = lTexture;
            mSourceRectangle = null;
            // The origin is the texture's centre, so lTexture must not be null.
            mSpriteTextureOrigin = new Vector2(lTexture.Width / 2.0f, lTexture.Height / 2.0f);
            mrScale = lrScale;
            mrScaleRate = 0.0f;
            // Max scale starts at the start scale, so an owner who later sets a positive
            // mrScaleRate must also raise mrMaxScale, or growth stops at once.
            mrMaxScale = lrScale;
            mrFadeAfter = 0.0f;
            mrDelay = 0.0f;
            mrAlpha = 255.0f;
            mrBaseAlpha = 0.0f;
            mColor = Vector4.One;
            mrRotation = 0.0f;
            mRotSpeed = 0.0f;
            mbFaceDir = false;
            mbBounceOffZeroY = false;
            WhereIsZeroY = 0.0f;
            mbHadUpdate = false;
            mbActive = true;
        }

        public void SetFaceDirOn()
        {
            mbFaceDir = true;
        }

        public void Update(float lrStep)
        {
            // wait before starting
            if (mrDelay > 0.0f)
            {
                mrDelay -= lrStep;
                // The Update that runs the delay down to zero or below still returns here, so
                // motion begins on the next call, and mbHadUpdate stays false until then.
                return;
            }

            if (mbGravity)
                mMomentum += mGravityDir * lrStep;
            // With friction 0.95, a momentum of 100 becomes 95 after one Update.
            mMomentum *= mrFriction;
            mPos += mMomentum * lrStep;

            // bounce back with half the speed
            if (mbBounceOffZeroY && mPos.Y > WhereIsZeroY && mMomentum.Y > 0.0f)
            {
                mPos.Y = WhereIsZeroY;
                // The particle is moving down past the floor line: a Y momentum of 200 becomes
                // -100 and the particle sits on the line.
                mMomentum.Y = -mMomentum.Y * 0.5f;
            }

            mrScale += mrScaleRate * lrStep;
            // The cap holds only while growing; a shrinking scale stops at zero instead.
            if (mrScale > mrMaxScale && mrScaleRate > 0.0f)
                mrScale = mrMaxScale;
            if (mrScale < 0.0f)
                mrScale = 0.0f;

            if (mbFaceDir)
            {
                if (mMomentum.X != 0.0f || mMomentum.Y != 0.0f)
                    mrRotation = (float)Math.Atan2(mMomentum.Y, mMomentum.X);
            }
            else
                mrRotation += mRotSpeed;

            mrAge += lrStep;
            if (mrAge > mrFadeAfter)
                mrAlpha -= 255.0f * lrStep / mrLifeSpan;

            mbHadUpdate = true;
        }
    }
}
