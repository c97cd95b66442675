/*
 * A bonus pickup marker that scales in, settles and shrinks away through a small state machine.
 * Update runs it once per frame and then rebuilds the world matrix used for drawing. The
 * constructor starts it in SPAWN with zero scale and zero alpha. Update grows it to 0.16, then
 * eases it back to 0.14 in ACTIVE. After Disappear it shrinks to zero and stops in DESTROYED.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA_SIMPLE_ENGINE
{
    public class BONUS_PLACE
    {
        /// <summary>
        /// Resting scale in ACTIVE. SPAWN overshoots it to 0.16 first, so ACTIVE shrinks back down
        /// at 0.1 per second, which takes about 0.2 s.
        /// </summary>
        const float maxScale = 0.14f;
        public Vector3 position;
        public float scale;
        public float rotationY;
        public float distortionScale;
        
        public Matrix world;
        public BonusType bonusType;
        public BonusPlaceStates currentState;
        public BoundingSphere collisionSphere;
        /// <summary>
        /// color.W is the fade alpha. The constructor never assigns it, so it starts at 0 and SPAWN
        /// fades it in.
        /// </summary>
        public Vector4 color, distortionColor;

        public BONUS_PLACE(ref Vector3 startPosition,  BonusType type)
        {
            rotationY = 0.0f;
            this.position = startPosition;
            this.scale = 0.0f;
            this.distortionScale = this.scale;
            // The sphere radius is fixed at 30 and does not change with scale.
            this.collisionSphere = new BoundingSphere(this.position, 30.0f);
            this.distortionColor = new Vector4(1f, 1f, 1f, 0.0f);

            this.bonusType = type;
            switch (this.bonusType)
            {
                case BonusType.ADD_10:
                    this.color.X = 1.0f;
                    this.color.Y = 1.0f;
                    this.color.Z = 1.0f;
                    break;
                case BonusType.MULTIBALL:
                    this.color.X = 1.0f;
                    this.color.Y = 1.0f;
                    this.color.Z = 1.0f;
                    break;
                
            }

            SetState(BonusPlaceStates.SPAWN);
        }

        public void SetState(BonusPlaceStates state)
        {
            this.currentState = state;
        }

        public void Update(float timeDelta)
        {
            // Spins at 0.5 rad/s in every state, DESTROYED included.
            this.rotationY -= 0.5f * timeDelta;
            switch (this.currentState)
            {
                case BonusPlaceStates.SPAWN:
                    // Growing at 0.1 per second takes about 1.6 s to reach 0.16. Alpha rises at 1
                    // per second over the same time, so it can go past 1 here, and ACTIVE then
                    // clamps it back to 1.
                    if (this.scale < 0.16f)
                    {
                        this.scale += 0.1f * timeDelta;
                        // distortionScale follows scale only while spawning. After SPAWN it keeps
                        // its last grown value.
                        this.distortionScale = this.scale;
                        this.color.W += 1f * timeDelta;
                    }
                    else
                    {
                        this.scale = 0.16f;
                        this.SetState(BonusPlaceStates.ACTIVE);
                    }
                    break;
                case BonusPlaceStates.ACTIVE:
                    if (this.scale > maxScale)
                    {
                        this.scale -= 0.1f * timeDelta;
                    }
                    else this.scale = maxScale;

                    if (this.color.W < 1.0f)
                    {
                        this.color.W += 1 * timeDelta;
                    }
                    else
                        this.color.W = 1;
                    break;
                case BonusPlaceStates.DISAPPERAING:
                    // At 3 per second, a scale of 0.14 reaches zero in under 0.05 s, so alpha has
                    // dropped by only about 0.05 when the marker reaches zero size.
                    if (this.scale > 0.0f)
                    {
                        this.color.W -= 1f * timeDelta;
                        if (this.color.W < 0.0f)
                        {
                            this.color.W = 0.0f;
                        }
                        this.scale -= 3f * timeDelta;
                    }
                    else
                    {
                        this.scale = 0.0f;
                        // DESTROYED has no behaviour here; from then on Update only keeps spinning
                        // and rebuilding the matrix.
                        this.SetState(BonusPlaceStates.DESTROYED);
                    }
                    break;
                case BonusPlaceStates.DESTROYED:
                default:
                    break;
            }

            this.BuildWorldMatrix();
        }

        public void Disappear()
        {
            this.SetState(BonusPlaceStates.DISAPPERAING);
        }

        public void BuildWorldMatrix()
        {
            // The order is scale, then spin about Y, then move to position, so the model rotates
            // about its own origin.
            this.world = Matrix.CreateScale(this.scale) * Matrix.CreateRotationY(rotationY) * Matrix.CreateTranslation(this.position);
        }
    }
}
