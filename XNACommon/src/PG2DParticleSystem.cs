/*
 * Keeps a fixed pool of 2D particles, created in Init, and recycles them through a locked free
 * queue: the Add methods take a slot from the queue and activate it. Update walks the whole pool,
 * advances each active particle, shifts it by the camera move, turns alpha into a draw colour,
 * returns dead particles to the queue and lists the survivors in maRenderIndices. Both Render
 * overloads draw only the listed particles and free those far outside the viewport. In threaded
 * mode a background thread runs Update each time UpdateAsync signals it, and Render blocks on
 * mbUpdateIsProcessing until that pass ends. Init must run before anything else, and Update must
 * run before Render has anything to draw.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;

namespace XNACommon
{
    /// <summary>
    /// This class operates much like an emitter, except it encompasses all 2D particles as one emitter.
    /// </summary>
    public class PG2DParticleSystem
    {
        #region Class members
        private float mAspectRatio;
        private ContentManager mContent;
        /// <summary>
        /// Set by GetFreeParticleSlot to the particle most recently taken from the free queue.
        /// </summary>
        public PG2DParticle mLastParticle = null;
        /// <summary>
        /// Allocated in Init; each element's mArrayIndex equals its position, which
        /// GetFreeParticleSlot relies on to turn a dequeued particle back into a slot number.
        /// </summary>
        public PG2DParticle[] maParticle = null;
        /// <summary>
        /// Number of valid entries at the front of maRenderIndices, written at the end of Update;
        /// both render loops read only this many.
        /// </summary>
        public int mnNumRenderParts = 0;
        /// <summary>
        /// Indices into maParticle of the particles still active after the last Update, in
        /// ascending order; entries past mnNumRenderParts are left over from earlier passes.
        /// </summary>
        public int[] maRenderIndices = null;
        /// <summary>
        /// Inactive particles ready for reuse; every access takes a lock on the queue because the
        /// update thread and the calling thread both enqueue into it.
        /// </summary>
        public Queue<PG2DParticle> mFreeParticles;
        private Random mRand;
        private SpriteBatch mSpriteBatch = null;
        private XNAUVCoord mCoord;
        /// <summary>
        /// Overwritten by Update and by both Render overloads; the threaded update passes this
        /// value back into Update.
        /// </summary>
        public Vector2 mCamPos = Vector2.Zero;
        /// <summary>
        /// Read only by the sort-mode Render overload, and only when mTestSecondaryCamera is set
        /// and the primary test has rejected a particle.
        /// </summary>
        public Vector2 mSecondaryCamPos = Vector2.Zero;
        public bool mTestSecondaryCamera = false;
        /// <summary>
        /// Offset added to every active particle's position on each Update; it persists until
        /// MoveCam changes it and is reset to zero by Init.
        /// </summary>
        private Vector2 mCamMove = Vector2.Zero;
        /// <summary>
        /// Counts Update passes since Init; the sort-mode Render prints a warning while it is still
        /// zero.
        /// </summary>
        private int mnUpdates = 0;
        /// <summary>
        /// Counts particles that were active when visited in the last Update, including those that
        /// died during that pass.
        /// </summary>
        public int mnActiveParticles = 0;
        public int mnPeakParticles = 0;
        public int mnLastPart = 0;
        /// <summary>
        /// Distinct textures among the active particles, rebuilt from empty on each Update.
        /// </summary>
        public List<Texture2D> mTexturesUsed = null;
        public int mnTexturesUsed = 0;
        /// <summary>
        /// Index Update is visiting; copied into mnHowFarThroughWeWereWhenWeStartedToWait when a
        /// render has to wait.
        /// </summary>
        public int mnCurrentUpdatingParticle = 0;
        /// <summary>
        /// When true, HoldUntilProcessingHasFinished records that a wait was needed but returns
        /// without blocking; Init clears it.
        /// </summary>
        public bool mbNeverHold = false;
        /// <summary>
        /// Set on every hold check; true when a threaded update was running at that moment, with
        /// the following field holding the particle index it had reached.
        /// </summary>
        public bool mbHadToWait = false;
        public int mnHowFarThroughWeWereWhenWeStartedToWait = 0;
        public SpriteSortMode mSortMode = SpriteSortMode.Texture;
        // some settings
        public int V_NUM_PARTICLES = 1024;
        /// <summary>
        /// When false, the sort-mode Render overload draws every active, updated particle without
        /// any viewport test.
        /// </summary>
        public bool mTestPrimaryCamera = true;
        /// <summary>
        /// These viewport sizes bound the culling rectangle, which both Render overloads widen by
        /// 512 pixels on every side.
        /// </summary>
        public float mCurrentViewportWidth = 1280;
        public float mCurrentViewportHeight = 720;

        // things for multicore
        public int mnThreadAffinity = 3;
        /// <summary>
        /// Update throws once the number of distinct textures in a pass exceeds this.
        /// </summary>
        public int mnMaxTextures = 99;
        /// <summary>
        /// Highest distinct-texture count seen; starting at -1 lets the first Update set it.
        /// </summary>
        public int mnMostTexturesused = -1;
        public int mnTexturedUsed = -1;
        public ThreadPriority mPriority = ThreadPriority.AboveNormal;
        /// <summary>
        /// Time step handed from UpdateAsync to the update thread; it is written before the thread
        /// is signalled.
        /// </summary>
        private volatile float mrThreadedUpdateTime;
        #endregion

        /// <summary>
        /// Needed before UpdateAsync, which throws when no update thread exists.
        /// </summary>
        public void InitWithThreading(Game game, float lAspectRatio, ContentManager lContent, SpriteBatch lSpriteBatch, int ParticleCount, string ThreadName)
        {
            Init(lAspectRatio, lContent, lSpriteBatch, ParticleCount);
            CreateUpdateThread( game, ThreadName);
        }

        /// <summary>
        /// Init all of the particles
        /// </summary>
        /// <param name="lAspectRatio">Pass in a proper aspect ratio</param>
        /// <param name="lContent"></param>
        /// <param name="lSpriteBatch"></param>
        public void Init(float lAspectRatio, ContentManager lContent, SpriteBatch lSpriteBatch, int ParticleCount)
        {
            mbNeverHold = false;
            // Waits for any running threaded update before the arrays are replaced, since that
            // pass indexes them; mbNeverHold is cleared first so the wait really blocks.
            HoldUntilProcessingHasFinished();
            V_NUM_PARTICLES = ParticleCount;
            mnUpdates = 0;
            mCamMove = Vector2.Zero;
            // store some shit
            mAspectRatio = lAspectRatio;
            mContent = lContent;

            // init particle render index lookup table
            maRenderIndices = new int[V_NUM_PARTICLES];

            // init all particles
            maParticle = new PG2DParticle[V_NUM_PARTICLES];
            mFreeParticles = new Queue<PG2DParticle>();
            // Every new particle starts in the free queue, so after Init all slots are free; for
            // example, a ParticleCount of 1024 leaves 1024 particles queued.
            for(int i=0; i<V_NUM_PARTICLES; i++)
            {
                // create a new particle
                maParticle[i] = new PG2DParticle();
                maParticle[i].mArrayIndex = i;
                // add it to the free particle list
                mFreeParticles.Enqueue(maParticle[i]);
            }

            // The check runs after the pool is rebuilt, so a null sprite batch throws with the new
            // arrays already in place.
            if(lSpriteBatch==null)
            {
                throw new Exception("Spritebatch can't be null for particle system!");
            }

            mRand = new Random();
            mSpriteBatch = lSpriteBatch;
            mCoord = new XNAUVCoord();

            // Update clears this list, so Init must have run before the first Update.
            mTexturesUsed = new List<Texture2D>();
        }

        /// <summary>
        /// Rebuilds the free queue from scratch: it clears the queue, waits for any threaded update
        /// to finish so its deactivations are seen, then enqueues each particle whose mbActive is
        /// false. Exceptions are written to the console and not rethrown.
        /// </summary>
        public void RefillFreeQueue()
        {
            Console.WriteLine("Verifying and refilling free Queue");
            try
            {

                lock (mFreeParticles)
                    mFreeParticles.Clear();

                if(mbUpdateIsProcessing)
                {
                    while (mbUpdateIsProcessing) { };
                }

                lock (mFreeParticles)
                for (int i = 0; i < V_NUM_PARTICLES; i++)
                {
                    if (maParticle[i].mbActive == false)
                        mFreeParticles.Enqueue(maParticle[i]);
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Error " + ex.Message);
            }
        }
        // put all particles back in the queue
        public void reset()
        {
            lock (mFreeParticles)
            for(int i=0; i<V_NUM_PARTICLES; i++)
            {
                if(maParticle[i].mbActive)
                {
                    maParticle[i].mbActive = false;
                    mFreeParticles.Enqueue(maParticle[i]);
                }
            }
        }
        public int getNumUsedParticles()
        {
            // Used count is the pool size minus the queued count; for example, 1024 slots with
            // 1000 queued gives 24.
            int nNum = V_NUM_PARTICLES - mFreeParticles.Count;
            if (nNum < -1)
                Console.Write("!");

            return nNum;
        }

        ///<summary>Load any external content</summary>
        public void Load()
        {

        }

        /// <summary>
        /// One pass over the whole pool: each active particle records its texture, advances by
        /// lrStep, moves by mCamMove, and gets alpha = mrAlpha + mrBaseAlpha. Alpha at or below
        /// zero deactivates it; otherwise the alpha is capped at 255 and scaled to 0..1 into the
        /// colour's W. Dead particles go back to the queue, and survivors are appended to
        /// maRenderIndices.
        /// </summary>
        public void Update(float lrStep, Vector2 lCamPos)
        {
            mTexturesUsed.Clear();

            

            mnUpdates++;

            // Only stored here; particle positions in this pass do not use it.
            mCamPos = lCamPos;
            int nCurrentInUseIndex = 0;

            mnActiveParticles = 0;
            for (int i=0; i<V_NUM_PARTICLES; i++)
            {
                mnCurrentUpdatingParticle = i;
                if(maParticle[i].mbActive)
                {
                    if(mTexturesUsed.Contains( maParticle[i].mSpriteTexture )==false)
                        mTexturesUsed.Add(maParticle[i].mSpriteTexture);

                    mnActiveParticles++;
                    maParticle[i].Update(lrStep);
                    // this should really be done in the particle class...
                    maParticle[i].mPos.X += mCamMove.X;
                    maParticle[i].mPos.Y += mCamMove.Y;
                    // hack for fading particles
                    float alpha = maParticle[i].mrAlpha + maParticle[i].mrBaseAlpha;
                    if (alpha <= 0.0f)
                        maParticle[i].mbActive = false;
                    // cap the alpha
                    if (alpha > 255.0f)
                        alpha = 255.0f;
                    // divide the alpha by 255 so we use it in the color
                    maParticle[i].mColor.W = alpha / 255.0f;
                    // create new color
                    maParticle[i].mDrawColor = new Color(maParticle[i].mColor);
                    // if it's dead
                    if (!maParticle[i].mbActive)
                    {
                        // put it back in the free queue(it can't be too big already...)
                        lock (mFreeParticles)
                            if (mFreeParticles.Count < V_NUM_PARTICLES)
                                mFreeParticles.Enqueue(maParticle[i]);
                    }
                    else
                    {
                        // else we add it to the visible indices
                        // so we don't have to loop through everything every particle render
                        maRenderIndices[nCurrentInUseIndex] = i;
                        // Survivors are packed at the front in ascending index order, and the
                        // final count becomes mnNumRenderParts.
                        nCurrentInUseIndex++;
                    }
                }
            }

            mnTexturesUsed = mTexturesUsed.Count;
            if(mTexturesUsed.Count > mnTexturesUsed)
            {
                Console.WriteLine("Performance warning; using " + mTexturesUsed.Count + " different textures! Consider instantiating more particle systems.");
            }

            if (mnTexturesUsed > mnMostTexturesused)
                mnMostTexturesused = mnTexturesUsed;

            mnTexturedUsed = mTexturesUsed.Count;
            // This throw comes after the pass has already updated every particle; in threaded mode
            // it is raised on the update thread.
            if (mnTexturesUsed > mnMaxTextures)
                throw new Exception("Too many textures!");
         


            // track the most parts rendered
            mnNumRenderParts = nCurrentInUseIndex;
            if ( mnNumRenderParts > mnPeakParticles)
                mnPeakParticles = mnNumRenderParts;
        }

        /// <summary>
        /// This call is to make movement more fluid
        /// 
        /// So we can update the particle drag around a tad faster
        /// </summary>
        /// <param name="lCam"></param>
        public void MoveCam(Vector2 lCam)
        {
            // The offset is applied on every following Update, not just once, so passing
            // Vector2.Zero stops the shift.
            mCamMove = lCam;
        }
        
        /// <summary>
        /// Dequeues under the lock, records the particle in mLastParticle and returns its
        /// mArrayIndex as the slot.
        /// </summary>
        public int GetFreeParticleSlot()
        {
            int lnSlot = 0;
            lock (mFreeParticles)
            {
                if(mFreeParticles.Count>0)
                {
                    PG2DParticle lFreePart;
                    // dequeue free particle
                    lFreePart = mFreeParticles.Dequeue();
                    if(lFreePart==null)
                        return 0;

                    mLastParticle =  maParticle[lFreePart.mArrayIndex];
                    return lFreePart.mArrayIndex;
                }
            }
            return lnSlot;
        }

        /// <summary>
        /// Blocks the caller while the update thread is mid-pass by polling mbUpdateIsProcessing;
        /// it first records whether a wait was needed and how far the pass had got, then returns at
        /// once if mbNeverHold is set.
        /// </summary>
        public void HoldUntilProcessingHasFinished()
        {
            // check if we're processing the list right now
            mbHadToWait = false;
            if (mbUpdateIsProcessing)
            {
                mbHadToWait = true;
                mnHowFarThroughWeWereWhenWeStartedToWait = mnCurrentUpdatingParticle;
                if (mbNeverHold)
                    return;

                
                // wait until it's finished
                while (mbUpdateIsProcessing)
                {
                    // A TimeSpan of 100 ticks is 10 microseconds between polls.
                    System.Threading.Thread.Sleep(new TimeSpan(100));
                };
                
            }
        }
        /// <summary>
        /// Waits for any threaded update, then draws each listed particle at (position + camera) ×
        /// lrScale. It skips delayed, inactive or not-yet-updated particles. A particle outside the
        /// widened viewport for the primary camera is not drawn. It is also deactivated and freed
        /// unless a secondary camera test is on and passes, in which case it stays active but
        /// undrawn.
        /// </summary>
        public void Render(BlendState lBlend, SpriteSortMode lSort, float lrScale, Vector2 lCamPos)
        {
            if (mSpriteBatch == null)
                return;

            if (mnUpdates == 0)
                Console.WriteLine("Warning, Particle system rendering but has had no updates - did you forget to call update?");

            HoldUntilProcessingHasFinished();

            mCamPos = lCamPos;

            mSpriteBatch.Begin(lSort, lBlend);

            // iterate through only the particles that are visible
            PG2DParticle part = null;
            Vector2 RenderPos = Vector2.Zero;
            for (int renderPart = 0; renderPart < mnNumRenderParts; renderPart++)
            {
                // get the particle from the lookup table
                part = maParticle[maRenderIndices[renderPart]];

                // if it's waiting to render, skip it...
                if (part.mrDelay > 0.0f)
                    continue;

                // if it's not visible on the screen
                bool lbDrawIt = true;
                bool doneDel = false;
                if (part.mbActive && part.mbHadUpdate)
                {
                    // For example, a position of (100, 50), a camera of (-40, 10) and a scale of 2
                    // give a screen point of (120, 120).
                    float dx = (part.mPos.X + mCamPos.X) * lrScale;
                    float dy = (part.mPos.Y + mCamPos.Y) * lrScale;

                    if (mTestPrimaryCamera)
                    {
                        
                        // With a width of 1280, x is kept only from -512 to 1792.
                        if (dx < -512 || dy < -512 || dx > mCurrentViewportWidth + 512 || dy > mCurrentViewportHeight + 512)
                        {
                            doneDel = false;
                            lbDrawIt = false;

                            if (mTestSecondaryCamera)
                            {
                                dx = (part.mPos.X + mSecondaryCamPos.X) * lrScale;
                                dy = (part.mPos.Y + mSecondaryCamPos.Y) * lrScale;

                                // no good for the secondary either
                                if (dx < -512 || dy < -512 || dx > mCurrentViewportWidth + 512 || dy > mCurrentViewportHeight + 512)
                                    doneDel = true;
                            }
                            else
                            {
                                // something i did changed and we do need the cull check (this flagged a misaligned texture test...)
                                doneDel = true;
                            }
                            // A freed particle stays in maRenderIndices until the next Update, and
                            // the mbActive test above keeps it from being drawn again meanwhile.
                            if (doneDel)
                            {
                                part.mbActive = false;
                                lock (mFreeParticles)
                                    mFreeParticles.Enqueue(part);
                                continue;
                            }
                            // tighter checks (idea: create a bounding circle around particle group and clip them all by it (remember to kick particles out after x time...
                            // do it external to renderer for multiple paricle systems.
                        }
                    }

                    if (lbDrawIt)
                    {
                        RenderPos.X = dx;
                        RenderPos.Y = dy;
                        mSpriteBatch.Draw(part.mSpriteTexture, RenderPos, part.mSourceRectangle, part.mDrawColor, part.mrRotation, part.mSpriteTextureOrigin, part.mrScale * lrScale, SpriteEffects.None, 0f);
                    }
                }
            }

            mSpriteBatch.End();
        }

        /// <summary>
        // draw the active particles - note this currently it not at all optimal!
        // lCam: camera position to draw from (in case we want to draw this underneath a parallax screen & normal screen, but w/ only 1 particle system)
        ///</summary>
        public void Render(BlendState lBlend, float lrScale, Vector2 lCamPos)
        {
            if (mSpriteBatch == null)
                return;

            HoldUntilProcessingHasFinished();

            mCamPos = lCamPos;
            
            // batch render
            mSpriteBatch.Begin(SpriteSortMode.Deferred, lBlend);

            // mCamPos keeps this scaled value after the call, until the next Update or Render
            // overwrites it.
            mCamPos.X *= lrScale;
            mCamPos.Y *= lrScale;

            Vector2 RenderPos = new Vector2();
            // iterate through only the particles that are visible
            PG2DParticle part=null;
            for (int renderPart = 0; renderPart < mnNumRenderParts; renderPart++)
            {

                // get the particle from the lookup table
                part = maParticle[maRenderIndices[renderPart]];

                // if it's waiting to render, skip it...
                if (part.mrDelay > 0.0f)
                    continue;

                // if it's not visible on the screen
                if (part.mbActive && part.mbHadUpdate)
                {
                    RenderPos = new Vector2(part.mPos.X, part.mPos.Y);
                    RenderPos.X *= lrScale;
                    RenderPos.Y *= lrScale;

                    RenderPos += mCamPos;


                    if (RenderPos.X < -512 || RenderPos.Y < -512 || RenderPos.X > mCurrentViewportWidth+512 || RenderPos.Y > mCurrentViewportHeight+512)
                    {
                        part.mbActive = false;
                        lock (mFreeParticles)
                            mFreeParticles.Enqueue(part);
                        continue;
                    }

                    mSpriteBatch.Draw(part.mSpriteTexture, RenderPos, part.mSourceRectangle, part.mDrawColor, part.mrRotation, part.mSpriteTextureOrigin, part.mrScale*lrScale, SpriteEffects.None, 0f);
                }

            }

            mSpriteBatch.End();
        }


        /// <summary>
        /// The colour is a Vector4, but Update later overwrites its W from the particle's alpha, so
        /// only the RGB parts last.
        /// </summary>
        public int AddParticle(Vector3 lPos, Vector3 lMom, Texture2D lTexture, bool lbGravity, bool lbFriction, float lrScale, float lrLifeSpan, Vector4 lColor)
        {
            int lSlot = GetFreeParticleSlot();
            maParticle[lSlot].Activate(lPos, lMom, lbGravity, lbFriction, lrLifeSpan, lTexture, lrScale);
            maParticle[lSlot].mColor = lColor;
            mnLastPart = lSlot;
            return lSlot;
        }

        /// <summary>
        /// Same as the 3D overload, with the position and momentum lifted to z = 0.
        /// </summary>
        public int AddParticle(Vector2 lPos, Vector2 lMom, Texture2D lTexture, bool lbGravity, bool lbFriction, float lrScale, float lrLifeSpan, Vector4 lColor)
        {
            int lSlot = GetFreeParticleSlot();
            maParticle[lSlot].Activate(new Vector3(lPos, 0), new Vector3(lMom, 0), lbGravity, lbFriction, lrLifeSpan, lTexture, lrScale);
            maParticle[lSlot].mColor = lColor;
            mnLastPart = lSlot;
            return lSlot;
        }

        /// <summary>
        /// The scale rate, maximum scale and fade time are written after Activate, so these values
        /// are what the particle keeps.
        /// </summary>
        public int AddExpandingParticle(Vector3 lPos, Vector3 lMom, Texture2D lTexture, bool lbGravity, bool lbFriction, float lrScale, float lrLifeSpan, Vector4 lColor, float lrFadeAfter, float lrMaxScale, float lrScaleRate)
        {
            int lSlot = GetFreeParticleSlot();
            maParticle[lSlot].Activate(lPos, lMom, lbGravity, lbFriction, lrLifeSpan, lTexture, lrScale);
            maParticle[lSlot].mrScaleRate = lrScaleRate;
            maParticle[lSlot].mrMaxScale = lrMaxScale;
            maParticle[lSlot].mrFadeAfter = lrFadeAfter;
            maParticle[lSlot].mColor = lColor;
            mnLastPart = lSlot;
            return lSlot;
        }

        public int AddDirectionalExpandingParticle(Vector3 lPos, Vector3 lMom, Texture2D lTexture, bool lbGravity, bool lbFriction, float lrScale, float lrLifeSpan, Vector4 lColor, float lrFadeAfter, float lrMaxScale, float lrScaleRate)
        {
            // Only RGB above 2.0 is rejected and alpha is not checked; for example, a red of 255
            // throws but 1.5 passes.
            if (lColor.X > 2.0f)
                throw new Exception("Pass in colours in normalised 0-1 range!");
            if (lColor.Y > 2.0f)
                throw new Exception("Pass in colours in normalised 0-1 range!");
            if (lColor.Z > 2.0f)
                throw new Exception("Pass in colours in normalised 0-1 range!");

            int lSlot = GetFreeParticleSlot();
            maParticle[lSlot].Activate(lPos, lMom, lbGravity, lbFriction, lrLifeSpan, lTexture, lrScale);
            maParticle[lSlot].mrScaleRate = lrScaleRate;
            maParticle[lSlot].mrMaxScale = lrMaxScale;
            maParticle[lSlot].mrFadeAfter = lrFadeAfter;
            maParticle[lSlot].mColor = lColor;
            maParticle[lSlot].SetFaceDirOn();

            mnLastPart = lSlot;

            return lSlot;
        }

        /// <summary>
        /// Adds an initial mrDelay; both Render overloads skip the particle while mrDelay is above
        /// zero.
        /// </summary>
        public int AddDirectionalExpandingParticle(Vector2 lPos, Vector2 lMom, Texture2D lTexture, bool lbGravity, bool lbFriction, float lrScale, float lrLifeSpan, Vector4 lColor, float lrFadeAfter, float lrMaxScale, float lrScaleRate, float lrDelay)
        {
            if (lColor.X > 2.0f)
                throw new Exception("Pass in colours in normalised 0-1 range!");
            if (lColor.Y > 2.0f)
                throw new Exception("Pass in colours in normalised 0-1 range!");
            if (lColor.Z > 2.0f)
                throw new Exception("Pass in colours in normalised 0-1 range!");

            int lSlot = GetFreeParticleSlot();
            maParticle[lSlot].Activate(new Vector3(lPos, 0), new Vector3(lMom, 0), lbGravity, lbFriction, lrLifeSpan, lTexture, lrScale);
            maParticle[lSlot].mrScaleRate = lrScaleRate;
            maParticle[lSlot].mrMaxScale = lrMaxScale;
            maParticle[lSlot].mrFadeAfter = lrFadeAfter;
            maParticle[lSlot].mColor = lColor;
            maParticle[lSlot].mrDelay = lrDelay;
            maParticle[lSlot].SetFaceDirOn();

            mnLastPart = lSlot;

            return lSlot;
        }
        

        /// <summary>
        /// Each active particle gets a momentum drawn from [minX, maxX) × [minY, maxY) with z = 0,
        /// and friction set to 1.0. For example, with min -2, max 2 and a roll of 0.75, the x
        /// momentum is 1.
        /// </summary>
        public void addRandomForceToAllParticles(float minX, float maxX, float minY, float maxY)
        {
            PG2DParticle lPart = null;
            for (int i = 0; i < V_NUM_PARTICLES; i++)
            {
                lPart = maParticle[i];
                if (lPart.mbActive)
                {
                    float rx = (float)mRand.NextDouble();
                    float ry = (float)mRand.NextDouble();
                    lPart.mMomentum = new Vector3(minX + ((maxX - minX) * rx), minY + ((maxY - minY) * ry), 0);
                    lPart.mrFriction = 1.0f;
                }
            }
        }


        public void ShrinkAllParticles(float lrRate)
        {
            PG2DParticle lPart = null;
            for (int i = 0; i < V_NUM_PARTICLES; i++)
            {
                lPart = maParticle[i];
                if (lPart.mbActive)
                {
                    lPart.mrScaleRate = lrRate;
                }
            }
        }

        /// <summary>
        /// The momentum points away from center, along the normalised offset, with a random length
        /// between minVel and maxVel and a z of 1.0; friction is set to 1.0.
        /// </summary>
        public void addRandomExpandingForceToAllParticles(float minVel, float maxVel, Vector2 center)
        {
            PG2DParticle lPart = null;
            for (int i = 0; i < V_NUM_PARTICLES; i++)
            {
                lPart = maParticle[i];
                if (lPart.mbActive)
                {
                    // find out directional vector
                    Vector2 pPos = new Vector2(lPart.mPos.X, lPart.mPos.Y);
                    Vector2 dir = pPos - center;
                    dir.Normalize();
                    float rx = (float)mRand.NextDouble();

                    float actualMag = minVel + ((maxVel - minVel) * rx);
                    // pick a random magnitude between min and max
                    lPart.mMomentum = new Vector3(dir * actualMag, 1.0f);
                    lPart.mrFriction = 1.0f;
                }
            }
        }
        /// <summary>
        /// Like the expanding-force method, but the outward vector becomes the gravity direction
        /// and gravity is switched on.
        /// </summary>
        public void addRandomExpandingGravityToAllParticles(float minVel, float maxVel, Vector2 center)
        {
            PG2DParticle lPart = null;
            for (int i = 0; i < V_NUM_PARTICLES; i++)
            {
                lPart = maParticle[i];
                if (lPart.mbActive)
                {
                    // find out directional vector
                    Vector2 pPos = new Vector2(lPart.mPos.X, lPart.mPos.Y);
                    Vector2 dir = pPos - center;
                    dir.Normalize();
                    float rx = (float)mRand.NextDouble();

                    float actualMag = minVel + ((maxVel - minVel) * rx);
                    // pick a random magnitude between min and max
                    lPart.mGravityDir = new Vector3(dir * actualMag, 1.0f);
                    lPart.mbGravity = true;
                    lPart.mrFriction = 1.0f;
                }
            }
        }

        #region ThreadedUpdate

        private Thread thread;
        /// <summary>
        /// Manual-reset event the update thread waits on: UpdateAsync sets it, and the thread
        /// resets it after each pass.
        /// </summary>
        private ManualResetEvent ewh;
        /// <summary>
        /// Shared between threads: true from UpdateAsync until the thread finishes its Update, and
        /// read by the hold checks and by UpdateAsync.
        /// </summary>
        public volatile bool mbUpdateIsProcessing;
        /// <summary>
        /// Read by the update thread only after each pass.
        /// </summary>
        public bool mbQuit = false;
        public string mThreadName;



        /// <summary>
        /// Creates the event on the first call; later calls return early. The Exiting handler sets
        /// mbQuit and signals the event, so the thread wakes, runs one last Update and leaves its
        /// loop.
        /// </summary>
        public void CreateUpdateThread( Game game, string lThreadName)
        {
            mThreadName = lThreadName;
            mbQuit = false;

            if (ewh == null)
                ewh = new ManualResetEvent(false);
            else
                return; // we're already running

            if(thread==null)
            {
                thread = new Thread(UpdateKickThread);
                game.Exiting += (sender, e) =>
                {
                    if (thread != null)
                    {
                        mbQuit = true;
                        ewh.Set();
                    }
                };
                thread.Start();
            }
            else
                throw new Exception("Thread leak??");
        }

        /// <summary>
        /// A request made while a pass is still running is dropped, so at most one update runs at a
        /// time. The time step is written before the flag and the signal so the thread reads the
        /// new value.
        /// </summary>
        public void UpdateAsync(float lrTimeStep)
        {
            if (mbUpdateIsProcessing)
            {
                return;
            }

            if (thread == null)
                throw new Exception("You cannot use multithreaded particles unless you invoke InitWithThreading!");

            // wakes up the blocked thread, busy from now on so that a render waits for this update
            mrThreadedUpdateTime = lrTimeStep;
            mbUpdateIsProcessing = true;
            ewh.Set();

          
        }

        /// <summary>
        /// Entry point of the update thread
        /// </summary>
        private void UpdateKickThread()
        {
            // Priority and name are applied from inside the thread, using the values set before it
            // started.
            thread.Priority =  mPriority;
            thread.Name = mThreadName;
          
            do
            {
                ewh.WaitOne(); // wait()
                mbUpdateIsProcessing = true;
                Update(mrThreadedUpdateTime, mCamPos);

                ewh.Reset(); // re-block, before UpdateAsync may set it again
                // Once this is false, hold checks stop blocking and UpdateAsync accepts the next
                // step.
                mbUpdateIsProcessing = false;
            } 
            while (!mbQuit);
        }

        #endregion



    }
}
