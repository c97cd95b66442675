/*
 * Animates an expanding ring through three states: ACTIVE grows it and fades it in until it
 * reaches maxScale, DISAPPEARING keeps growing it while fading its alpha and its gray light
 * colour, and INACTIVE leaves it unchanged. Each Update ends by rebuilding the world matrix of the
 * ring and a smaller one for its light.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA_SIMPLE_ENGINE
{
    public class SHOCKWAVE
    {
        private const float maxScale = 0.3f;

        public Vector3 position;
        public float scale;

        public Matrix world;
        public Matrix lightWorld;
        Matrix rotationMatrix;

        public ShockwaveStates currentState;

        public Vector4 lightColor;
        public Vector4 color;

        public SHOCKWAVE( ref Vector3 startPosition )
        {
            this.position = startPosition;
            this.scale = 0.0f;
            // Alpha starts at zero, so the ring fades in from invisible.
            this.color = new Vector4(1, 1, 1, 0);
            this.lightColor = Vector4.One;
            this.currentState = ShockwaveStates.ACTIVE;

            this.rotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(90.0f)) *
                                  Matrix.CreateRotationY(MathHelper.ToRadians(90.0f));
        }

        public void Update( float timeDelta )
        {
            switch (currentState)
            {
                case ShockwaveStates.ACTIVE:
                    // At 60 updates per second, scale grows about 0.077 per frame, so it passes
                    // 0.3 on the fourth frame (about 0.307, with alpha near 0.19) and is set back
                    // to 0.3 on the fifth.
                    if (this.scale < maxScale)
                    {
                        color.W += 2.9f * timeDelta;
                        this.scale += 4.6f * timeDelta;
                    }
                    else
                    {
                        scale = maxScale;
                        currentState = ShockwaveStates.DISAPPEARING;
                    }
                    break;
                case ShockwaveStates.DISAPPEARING:
                    if (this.color.W > 0.0f)
                    {
                        // Scale grows by 4.6 plus 0.5, 5.1 per second in all, while alpha falls by
                        // 0.5 per second, so starting from about 0.19 this phase lasts roughly
                        // 0.39 seconds.
                        this.scale += 4.6f * timeDelta;

                        this.lightColor.X -= 3.0f * timeDelta;
                        this.lightColor.Y = this.lightColor.Z = lightColor.X;
                        this.color.W -= 0.5f * timeDelta;
                        this.scale += 0.5f * timeDelta;
                    }
                    else
                    {
                        this.lightColor.X =  this.lightColor.Y = this.lightColor.Z = 0.0f;
                        this.color.W = 0.0f;

                        currentState = ShockwaveStates.INACTIVE;
                    }
                    break;
            }

            BuildWorldMatrix();
        }

        public void BuildWorldMatrix()
        {
            this.world = Matrix.CreateScale(this.scale) * this.rotationMatrix * 
                         Matrix.CreateTranslation(this.position);

            this.lightWorld = Matrix.CreateScale(this.scale*0.7f) * this.rotationMatrix *
                              Matrix.CreateTranslation(this.position);
        }
    }
}
