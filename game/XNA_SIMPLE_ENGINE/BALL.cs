/*
 * Holds the state of one ball and moves it by simple Euler steps: Initialize sets the starting
 * values, Update applies the stored acceleration to the velocity, caps the horizontal speed, moves
 * the position and both bounding spheres, then stores a drag acceleration for the next step, and
 * BuildWorldMatrix turns the new position into world matrices for the ball and its shadow. Because
 * BALL is a struct it is copied on assignment, so Update and BuildWorldMatrix must be called on
 * the stored instance for their changes to last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA_SIMPLE_ENGINE
{
    public struct BALL
    {
        public const float minEnergyHaloSize = 14.0f;
        public const float maxEnergyHaloSize = 16.0f;
        /// <summary>
        /// Static and mutable, so one value is shared by every ball; Initialize copies it into each
        /// ball's energyHaloColor.
        /// </summary>
        static public Color startEnergyHaloColor = new Color(0, 0, 0, 255);
        public Vector3 position;
        public Vector3 velocity;
        public Vector3 acceleration;

        public Vector3 additionalForces;

        public Side oldSide;
        public Side currentSide;
        public float sideTime;

        public bool goal;
        public float goalSpeed;
        public int goalsCount;

        public bool hit;
        public bool bumperHit;
        public float hitSpeed;

        public bool canPlayBurningSound;

        public float energyHaloSize;
        public Color energyHaloColor;
        public bool increasingHaloSize;
        public int score;
        public Vector3 color;

        public bool superFast;
        public float superFastSpeed;
        public float minSpeedToBeSuperFast;
        public int lastHitPlayerIndex;

        public Matrix world;
        public Matrix shadowWorld;
        public Vector3 shadowOffset;
        public Vector4 shadowColor;

        public BoundingSphere collisionSphere;
        public BoundingSphere surroundingArea;

        public void Initialize()
        {
            //general stuff
            this.goal = false;
            this.goalsCount = 0;
            this.sideTime = 0.0f;
            this.currentSide = Side.LEFT;
            this.oldSide = Side.RIGHT;

            this.bumperHit = false;
            this.hit = false;

            this.canPlayBurningSound = true;

            this.increasingHaloSize = true;
            this.lastHitPlayerIndex = -1;

            //collision energy section
            this.energyHaloSize = minEnergyHaloSize;
            this.energyHaloColor = startEnergyHaloColor;

            this.superFast = false;
            this.superFastSpeed = 104;
            this.minSpeedToBeSuperFast = 50;

            this.score = 0;

            //world data
            this.position = new Vector3(0.0f, -2.6f, 0.0f);
            this.velocity = Vector3.Zero;
            this.acceleration = Vector3.Zero;

            this.additionalForces = Vector3.Zero;

            this.color = Vector3.One;
            this.shadowColor = Vector4.One;

            this.shadowOffset = new Vector3(0.0f, -16.4f, 0.0f);
            // model collision sphere set with model
            this.collisionSphere = new BoundingSphere(this.position, 16.5f);
            // The outer sphere is 200 units wider than the collision sphere, e.g. 16.5 + 200 =
            // 216.5, and Update recentres both spheres on position.
            this.surroundingArea = new BoundingSphere(this.position, this.collisionSphere.Radius + (200.0f));
        }
        public void Update(float timeDelta)
        {
            this.velocity += this.acceleration * timeDelta;
            // Compares squared lengths to avoid a square root, so with the threshold of 50 set in
            // Initialize any speed under 50 (squared 2500) clears superFast; the test sees the
            // velocity before the caps below.
            if (this.velocity.LengthSquared() < this.minSpeedToBeSuperFast * this.minSpeedToBeSuperFast)
            {
                this.superFast = false;
            }
            // X and Z are each capped to -60..60 on their own, so diagonal speed can still reach
            // about 84.9, and Y has no cap.
            if (velocity.Z > 60.0f)
            {
                velocity.Z = 60.0f;
            }
            else if (velocity.Z < -60.0f)
            {
                velocity.Z = -60.0f;
            }

            if (velocity.X > 60.0f)
            {
                velocity.X = 60.0f;
            }
            else if (velocity.X < -60.0f)
            {
                velocity.X = -60.0f;
            }

            this.position += this.velocity * timeDelta;
            this.collisionSphere.Center = this.position;
            this.surroundingArea.Center = this.position;
            // Drag for the next Update, proportional to the current velocity: a velocity of (50,
            // 0, 0) gives (-0.1, 0, 0), slowing it by 0.1 per second on the next step.
            this.acceleration = -this.velocity * 0.002f;
        }
        public void BuildWorldMatrix()
        {
            this.world = Matrix.CreateTranslation(this.position);
            // The shadow is scaled to a tenth first and then moved to position + shadowOffset,
            // which Initialize places 16.4 units below the ball.
            this.shadowWorld = Matrix.CreateScale(0.1f) * Matrix.CreateTranslation(this.position + this.shadowOffset);
        }
    }
}
