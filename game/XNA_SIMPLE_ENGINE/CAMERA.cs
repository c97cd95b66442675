/*
 * A camera holding view and projection matrices, with three update modes. The first is free flight
 * steered by the gamepad sticks. The second eases position and target toward newPosition and
 * newTarget. The third frames a bounding sphere from a fixed backward direction. Shake and
 * UpdateShake add a decaying random offset and drive gamepad rumble; the offset reaches the view
 * through newPosition and newTarget, which the easing updates then chase. The projection is built
 * once in the constructor, and every Update variant rebuilds the view.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace XNA_SIMPLE_ENGINE
{
    public class CAMERA
    {
        public float rotationX;
        public float rotationY;
        public float aspectRatio;
        public float interpolationSpeed;
        /// <summary>
        /// Counts shake ticks since the last Shake call; nothing shown reads it.
        /// </summary>
        int count;

        public Viewport viewport;
        public Vector2 viewportCenter;

        public Matrix projection;
        public Matrix view;

        public Vector3 position;
        public Vector3 newPosition;
        public float distanceToCenter;

        public Vector3 target;
        public Vector3 newTarget;

        public Vector3 upVector;
        public Vector3 trasformedUp;

        public Vector3 forward;    //direzione verso cui è indirizzata la camera
        public Vector3 trasformedForward;

        public Vector3 backward;
        public Vector3 newBackward;
        public Vector3 trasformedBackward;

        public Vector3 eyeDirection;
        public Vector3 minPosition;
        public Vector3 maxPosition;
        public CameraMode mode;

        const float maxCameraDistance = 300.0f;

        #region shake
        float minShake;
        float maxShake;
        public Vector3 shakeVector;
        float shakeDissolveSpeed;
        float shakeDissolvePerc;
        float shakeUpdateRate;
        float elapsedShakeUpdateTime;
        Random random;
        bool shake;
        public Vector3 playerPos;
#endregion

        public CAMERA(int viewportWidth, int viewportHeight, float fieldOfView, float nearPlaneDistance, float farPlaneDistance)
        {
            this.position = new Vector3(0.0f, 20.0f, 60.0f);
            this.newPosition = this.position;
            this.target = new Vector3(0.0f, 0.0f, 0.0f);
            this.upVector = new Vector3(0.0f, 1.0f, 0.0f);
            this.minPosition = new Vector3(-220.0f, -20.0f, -500.0f);
            this.maxPosition = new Vector3(220.0f, 120.0f, 280.0f);

            this.forward = new Vector3(0.0f, 0.0f, -1.0f);
            this.trasformedForward = forward;
            // Normalised to about (0, 0.707, 0.707). The follow mode therefore places the camera
            // above the framed sphere and on its +Z side, at 45 degrees.
            this.backward = new Vector3(0, 0.5f, 0.5f);
            this.backward.Normalize();
            this.newBackward = backward;
            this.trasformedBackward = backward;

            this.rotationX = 0.0f;
            this.rotationY = 0.0f;

            viewport = new Viewport();
            viewport.Height = viewportHeight;
            viewport.Width = viewportWidth;

            // The cast avoids integer division; for example, 1280 by 720 gives about 1.778.
            this.aspectRatio = (float)viewport.Width / viewport.Height;

            Matrix.CreatePerspectiveFieldOfView(
                fieldOfView,        //field of view in radians
                this.aspectRatio,   //aspect ratio
                nearPlaneDistance,  //minimum Z distance to render
                farPlaneDistance,   //maximum Z distance to render
                out this.projection);

            // The initial view looks from (0, 20, 60) toward the origin.
            Matrix.CreateLookAt(
                ref this.position,
                ref this.target,
                ref this.upVector,
                out this.view);

            // In the follow mode the lerp factor is 2 × timeDelta, so at 60 fps each frame closes
            // about 3.3% of the remaining gap. The plain easing update halves that factor.
            this.interpolationSpeed = 2.0f;

            this.minShake = 0.0f;
            this.maxShake = 0.0f;
            this.shakeVector = Vector3.Zero;
            // Shake offsets are regenerated at most once per 1/60 s of accumulated time.
            this.shakeUpdateRate = 1.0f / 60.0f;
            this.elapsedShakeUpdateTime = 0.0f;
            this.random = new Random();
            // A value of 1 means fully dissolved, so no shake is active until Shake resets it to
            // 0.
            this.shakeDissolvePerc = 1.0f;
            this.shake = false;
        }

        public void SetMode(CameraMode cameraMode)
        {
            this.mode = cameraMode;
        }

        public void Shake(float minShakeAmount, float maxShakeAmount, float shakeDissolvingSpeed)
        {
            this.minShake = minShakeAmount;
            this.maxShake = maxShakeAmount;
            this.shakeDissolvePerc = 0.0f;
            this.shakeDissolveSpeed = shakeDissolvingSpeed;
            this.shake = true;
            // Setting the elapsed time equal to the rate makes the very next UpdateShake call
            // generate an offset at once.
            this.elapsedShakeUpdateTime = this.shakeUpdateRate;
            this.count = 0;
        }



#region menu
        public void Update(float timeDelta,ref GamePadState currentPadState)
        {
            
            // The right stick steers yaw and pitch at up to 1 rad/s. Pushing the stick right
            // decreases rotationY.
            rotationY = rotationY - currentPadState.ThumbSticks.Right.X * timeDelta * 1f;
            rotationX = rotationX + currentPadState.ThumbSticks.Right.Y * timeDelta * 1f;

            // Pitch is applied before yaw, so the pitch axis turns with the yaw.
            Matrix cameraRotationMatrix = Matrix.CreateRotationX(rotationX) * Matrix.CreateRotationY(rotationY);

            Vector3.Transform(ref this.forward,ref cameraRotationMatrix,out this.trasformedForward);
           

            Vector3 temp = new Vector3();
          
            // The left stick moves the camera up to 1000 units per second in camera space. The
            // vertical input is zero, but after rotation by pitch the movement still gains or
            // loses height when looking up or down.
            temp.X = currentPadState.ThumbSticks.Left.X * timeDelta * 1000f;
            temp.Y = 0f * timeDelta * 100f;
            temp.Z = -currentPadState.ThumbSticks.Left.Y * timeDelta * 1000f;


            Vector3.Transform(ref temp,ref cameraRotationMatrix,out temp);
            position.X += temp.X;
            position.Y += temp.Y;
            position.Z += temp.Z;
            // Keeping newPosition and newTarget equal to the actual values stops the easing
            // updates from pulling the camera back when the mode changes.
            newPosition = this.position;

            // Here eyeDirection points the way the camera looks, while the other updates set it
            // pointing from the target back to the camera.
            this.eyeDirection = this.trasformedForward;
            // The target is placed 100 units ahead along the rotated forward direction.
            this.target = position + (this.trasformedForward * 100);
            newTarget = this.target;
            Vector3.Transform(ref upVector, ref cameraRotationMatrix, out trasformedUp);

            Matrix.CreateLookAt(
                ref this.position,
                ref this.target,
                ref this.trasformedUp,
                out this.view);
        }
#endregion

#region Update
      
        public void Update(ref float timeDelta)
        {
            // The factor is interpolationSpeed × 0.5 × timeDelta, for example 2 × 0.5 × 1/60 ≈
            // 0.0167 of the remaining gap per frame. Motion therefore eases out and approaches the
            // goal without landing on it in a fixed number of frames.
            if (this.target != this.newTarget)
            {
                Vector3.Lerp(
                    ref this.target,
                    ref this.newTarget,
                    this.interpolationSpeed * 0.5f * timeDelta,
                    out this.target);
            }

            if (this.position != this.newPosition)
            {
                Vector3.Lerp(
                    ref this.position,
                    ref this.newPosition,
                    this.interpolationSpeed * 0.5f * timeDelta,
                    out this.position);
            }

            // Unit vector pointing from the target back toward the camera.
            eyeDirection = position - target;
            eyeDirection.Normalize();
            Matrix.CreateLookAt(
                ref this.position,
                ref this.target,
                ref this.upVector,
                out this.view);
        }

        public void Update(
            ref float timeDelta,
            ref BoundingSphere desiredVisibleSphere)
        {
            // sin(π/8) ≈ 0.383, so the distance is about 2.61 × radius. A radius of 100 gives
            // about 261. A radius of 10 gives 26 and is raised to the 50 minimum. Any radius above
            // about 344 hits the 900 cap.
            distanceToCenter = desiredVisibleSphere.Radius / (float)Math.Sin(MathHelper.Pi / 8);
            if (distanceToCenter < 50) distanceToCenter = 50;
            if (distanceToCenter > 900) distanceToCenter = 900;

            // newPosition and newTarget are rebuilt from the sphere on every call. Offsets that
            // UpdateShake adds to them therefore last only until this call, while shakeVector
            // itself is added into newPosition here.
            newPosition = desiredVisibleSphere.Center;
            newTarget = desiredVisibleSphere.Center;
            newPosition = desiredVisibleSphere.Center + this.backward * distanceToCenter + shakeVector;
            
            if (this.target != this.newTarget)
            {
                // This per-axis lerp gives the same result as Vector3.Lerp with the factor 2 ×
                // timeDelta.
                this.target.X = MathHelper.Lerp(
                    this.target.X,
                    newTarget.X,
                    interpolationSpeed * timeDelta);
                this.target.Y = MathHelper.Lerp(
                  this.target.Y,
                  newTarget.Y,
                  interpolationSpeed * timeDelta);
                this.target.Z = MathHelper.Lerp(
                  this.target.Z,
                  newTarget.Z,
                  interpolationSpeed * timeDelta);
            }

            if (this.position != this.newPosition)
            {
                Vector3.Lerp(
                    ref this.position,
                    ref this.newPosition,
                    interpolationSpeed * timeDelta,
                    out this.position);
            }

            // trasformedBackward eases toward newBackward, but the position computed above does
            // not use it.
            if (this.trasformedBackward != this.newBackward)
            {
                Vector3.Lerp(
                    ref this.trasformedBackward,
                    ref this.newBackward,
                    interpolationSpeed * timeDelta,
                    out this.trasformedBackward);
            }


            eyeDirection = position - target;
            eyeDirection.Normalize();
            Matrix.CreateLookAt(
                ref this.position,
                ref this.target,
                ref this.upVector,
                out this.view);
        }

        #endregion update
#region update shake
        public void UpdateShake(
            ref float timeDelta,
            PlayerIndex? playerIndex)
        {
            if (this.shake)
            {
                // Stops rumble on all four pads except the given player's. With a null player,
                // every pad is stopped.
                for (int playerSearch = 0; playerSearch < 4; playerSearch++)
                {
                    if (playerIndex == null || playerSearch != (int)playerIndex.Value)
                        GamePad.SetVibration((PlayerIndex)playerSearch, 0, 0);
                }
                if (playerIndex != null)
                {
                    // The given player gets full low-frequency rumble while shakeDissolvePerc is
                    // below 0.6, and none after that.
                    if (1 - shakeDissolvePerc > 0.4f)
                    {
                        GamePad.SetVibration(playerIndex.Value, 1.0f, 0.0f);
                    }
                    else
                        GamePad.SetVibration(playerIndex.Value, 0.0f, 0.0f);
                }
                // The elapsed time resets to zero on a tick and grows only on calls without a
                // tick. So if the frame time equals the rate, a tick happens on every second call.
                if (this.elapsedShakeUpdateTime >= this.shakeUpdateRate)
                {
                    // Each axis gets a random value in [minShake, maxShake]. The lerp toward zero
                    // by shakeDissolvePerc then scales it by (1 − perc); for example, perc 0.25
                    // keeps 75%.
                    shakeVector.X = MathHelper.Lerp(
                        this.minShake,
                        this.maxShake,
                        (float)this.random.NextDouble());
                    shakeVector.Y =  MathHelper.Lerp(
                        this.minShake,
                        this.maxShake,
                        (float)this.random.NextDouble());
                    shakeVector.Z = MathHelper.Lerp(
                        this.minShake,
                        this.maxShake,
                        (float)this.random.NextDouble());
                    shakeVector = Vector3.Lerp(
                        shakeVector,
                        Vector3.Zero,
                        shakeDissolvePerc);

                    if (shakeDissolvePerc < 1)
                    {
                        // Each tick's offset is added into the chase targets. With a dissolve
                        // speed of 0.1, the shake lasts ten ticks.
                        this.newTarget += this.shakeVector;
                        this.newPosition += this.shakeVector;
                        this.shakeDissolvePerc += shakeDissolveSpeed;
                        this.count++;
                    }
                    else
                    {
                        shakeDissolvePerc = 1;
                        shakeVector = Vector3.Zero;
                        this.shake = false;
                    }

                    this.elapsedShakeUpdateTime = 0.0f;
                } // end if
                else
                    this.elapsedShakeUpdateTime += timeDelta;
            }
        }
#endregion

        public float GetRotationY()
        {
            // Computes the yaw of eyeDirection about Y from atan2(X, Z); the default backward
            // direction (0, 0.707, 0.707) gives 0. It also overwrites rotationY, the value the
            // free-flight update adds to.
            this.rotationY = (float)Math.Atan2(this.eyeDirection.X, this.eyeDirection.Z);
            return rotationY;
        }

    }
}
