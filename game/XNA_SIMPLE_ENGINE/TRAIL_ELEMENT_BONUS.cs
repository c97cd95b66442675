/*
 * A bonus item that is thrown out along a direction, slows to a stop, then waits out a fixed
 * lifetime before marking itself destroyed. Update advances it through SPAWN, ACTIVE and
 * DESTROYED. The world matrix and collision sphere follow the position only while it is moving.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA_SIMPLE_ENGINE
{
    public class TRAIL_ELEMENT_BONUS
    {
        public Vector3 position;
        public Vector3 direction;
        public float speed;
        public float scale;
        public Matrix world;
        public BoundingSphere collisionSphere;
        public float lifeMillisec;
        public float elapsedLifeMillisec;
        /// <summary>
        /// The constructor does not assign it, so it starts at the enum's default value.
        /// </summary>
        public TrailElementBonusStates currentState;

        public Vector4 color;
        public Vector4 borderColor;

        public Vector4 distortionColor;
        public float distortionScale;
        public float distortionMaxScale;
        

        public TRAIL_ELEMENT_BONUS(ref Vector3 startPosition, ref Vector3 movementDir, ref Vector4 color, ref Vector4 borderColor, 
            float movementSpeed)
        {
            // Update does not change the distortion fields; they keep the values set here.
            this.distortionColor = Vector4.One;
            this.scale = 2.0f;
            this.distortionMaxScale = 3.0f;
            this.distortionScale = this.distortionMaxScale;
            this.color = color;
            this.borderColor = borderColor;
            this.position = startPosition;
            this.direction = movementDir;
            this.speed = movementSpeed;
            this.lifeMillisec = 10000.0f;
            this.elapsedLifeMillisec = 0.0f;
            this.collisionSphere = new BoundingSphere(this.position, 6.0f);
        }

        public void Update(float timeDelta)
        {
            switch (this.currentState)
            {
                case TrailElementBonusStates.SPAWN:
                    if (this.speed > 0f)
                    {
                        // Each call moves speed units without scaling by timeDelta, while speed
                        // drops 0.5 per second. A start speed of 2 keeps it moving for about 4 s.
                        // A start speed of zero or less goes straight to ACTIVE on the first call.
                        this.position += this.direction * this.speed;
                        this.speed -= 0.5f * timeDelta;
                    }
                    else
                    {
                        this.speed = 0f;
                        this.currentState = TrailElementBonusStates.ACTIVE;
                    }
                    this.BuildWorldMatrix();
                    this.collisionSphere.Center = this.position;
                    break;
                case TrailElementBonusStates.ACTIVE:
                    if (this.elapsedLifeMillisec >= this.lifeMillisec)
                    {
                        this.Destroy();
                    }
                    else
                    {
                        // 1000 × timeDelta converts seconds to milliseconds, so the item expires
                        // 10 s after it stops.
                        this.elapsedLifeMillisec += 1000f * timeDelta;
                    }
                    break;
                case TrailElementBonusStates.DESTROYED:
                default:
                    break;
            }
        }

        public void BuildWorldMatrix()
        {
            // Uniform scale of 2 and no rotation; the item only moves.
            this.world = Matrix.CreateScale(this.scale) * Matrix.CreateTranslation(this.position);
        }

        public void Destroy()
        {
            this.currentState = TrailElementBonusStates.DESTROYED;
        }
    }
}
