using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using AUX_LIBRARY;

namespace XNA_SIMPLE_ENGINE
{
    /// <summary>
    /// questa classe rappresenta un player.
    /// essa lo suddivide implicitamente in collision spheres per eventuali collisioni
    /// </summary>
    public class PLAYER
    {
        private delegate void UpdatePositionMethod(ref float timeDelta, ref KeyboardState currentKeyboardState, ref KeyboardState oldKeyboardState,
            ref GamePadState oldPadState, ref GamePadState currentPadState, ref CAMERA camera);

        #region variables
        //se è CPU controlled non risente degli input del pad 
        public bool cpuControlled = false;
        /// <summary>
        /// When cpuControlled is true this must index ENGINE_GLOBALS.cpuPad, and -1 does not.
        /// </summary>
        public int cpuPadIndex = -1;
        
        //si muove considerando la rotation e non cambiando le propieta sulla z e la x in modo assoluto
        public Vector3 position = new Vector3(0, 6, 0);
        public Vector3 trailPosition;
        public float rotationY, newRotationY;
        /// <summary>
        /// This is about 0.873 rad. hitPower scales with abs(rotationY) over this value.
        /// </summary>
        public float maxAbsoluteRotationY = MathHelper.ToRadians(50);
        public float minHitPower = 1, maxHitPower = 10000;
        public float hitPower;
        public bool leftSide;
        public bool isSuperFast = false;
        public float boostPoints;
        //-1,-1 perchè non indicizzati come indice effettivo
        public int modelIndex = -1;
        public int materialIndex = -1;
        public Vector3 forward;
        public Vector3 trasformedForward;
        public PlayerStates oldState, currentState;
        public float lifePoints;
        public bool died = false;
        public float timeOfDeath;
        public bool visible = true;
        public int score = 0;
        public int comboCount = 0;

        public bool collidable = true;
        Vector3 collisionNormal;
        Vector3 inputVector = new Vector3(0, 0, 0);
        //due sfere che compongono il player(bound spheres)
        BoundingSphere sphere1 = new BoundingSphere(new Vector3(0, 0, -80), 15);
        BoundingSphere trasformedSphere1;
        BoundingSphere sphere2 = new BoundingSphere(new Vector3(0, 0, 80), 15);
        BoundingSphere trasformedSphere2;
        // dallla fusione delle due sopra si genera un array ti sfere suddividendo la distanza tra i due centri in un numero di parti specifico.
        // array usato per collision detection 
        //20 es. è il numero di collision spheres
        public BoundingSphere[] collisionSpheres = new BoundingSphere[20];
        // sfera che confina il field di azione del player
        public BoundingSphere surroundingArea;
        float spheresLerpAmount = 0;
        float spheresLerpStep;

        public Matrix world;
        public Matrix trailWorld;
        public Matrix shadowWorld;
        public Vector3 shadowOffset = new Vector3(-5, -19.5f, 0);
        public Vector4 shadowColor = new Vector4(0, 0, 0, 1);
        public Vector4 distortionColor = new Vector4(1, 1, 0, 0);

        // PHYSIC AND MOVEMENT AND COLLISIONS
        UpdatePositionMethod UpdatePositionDelegate;
        #region FISICA
        private float movementSpeed;
        float minSpeed;
        float maxSpeed;
        public Vector3 velocity;
        public Vector3 acceleration;
        public Vector3 additionalForces;
        public float frictionAmount;
        public float time;
        private float speed;
        #endregion

        #endregion

        #region public methods
        /// <summary>
        /// costruttore generale che definisce molte propietà di base di un player.
        /// non riceve parametri la configurazione è sempre uguale ad ogni creazione di una nuova istanza di player
        /// </summary>
        public PLAYER()
        {
            trailPosition = position;
            rotationY = 0;
            newRotationY = rotationY;
            currentState = PlayerStates.PLAYING;
            oldState = currentState;

            visible = true;
            lifePoints = 100;

            died = false;

            score = 0;
            comboCount = 0;

            isSuperFast = false;
            boostPoints = 0;

            #region COLLISIONS_INIT
            collidable = true;
            // These copies give the transformed spheres their radius. Later only their centers are
            // overwritten.
            trasformedSphere1 = sphere1;
            trasformedSphere2 = sphere2;

            spheresLerpAmount = 0;

            // With 20 spheres the step is 0.05, so the lerp amounts run 0, 0.05 … 0.95. The amount
            // 1.0 is never passed.
            spheresLerpStep = 1.0f / collisionSpheres.Length;

            for (int i = 0; i < collisionSpheres.Length; i++)
            {
                AuxLibrary.LerpSpheres(ref sphere1, ref sphere2, spheresLerpAmount, out collisionSpheres[i]);

                spheresLerpAmount += spheresLerpStep;
            }

            surroundingArea = sphere1;
            // The centers are 160 apart with radius 15, so the merged sphere has radius (160 + 30)
            // / 2 = 95 and is centered on the origin.
            BoundingSphere.CreateMerged(ref surroundingArea, ref sphere2, out surroundingArea);
            #endregion

            #region PHYSIC AND MOVEMENT AND FORCES
            minSpeed = 250000;
            maxSpeed = 652000;

            movementSpeed = minSpeed;

            inputVector = new Vector3(0, 0, 0);

            velocity = Vector3.Zero;
            acceleration = Vector3.Zero;
            additionalForces = Vector3.Zero;

            frictionAmount = 10;
            
            UpdatePositionDelegate = new UpdatePositionMethod(UpdatePositionNormal);
            #endregion
        }
        /// <summary>
        /// permette di settare lo state del player
        /// </summary>
        /// <param name="state"></param>
        public void SetState(PlayerStates state)
        {
            if (state == PlayerStates.PLAYING)
            {
                currentState = state;
                return;
            }
            else
            {
                currentState = state;
            }
        }
        /// <summary>
        ///  permette di ricaricare la vita di un player incrementando il suo livello
        /// </summary>
        /// <param name="healPoints"></param>
        public void Heal(float healPoints)
        {
            lifePoints += healPoints;

            // The result always stays in 0 to 100. A negative amount acts as damage floored at 0.
            lifePoints = MathHelper.Clamp(lifePoints, 0, 100);
        }
        /// <summary>
        /// permette di danneggiare un player diminuendo il suo LifePoints 
        /// </summary>
        /// <param name="damagePoints"></param>
        public void Damage(float damagePoints)
        {
            lifePoints -= damagePoints;

            // Only a floor is applied, so a negative amount can push lifePoints above 100. Neither
            // died nor timeOfDeath is touched here.
            if (lifePoints <= 0)
            {
                lifePoints = 0;
            }
        }
        /// <summary>
        /// aggiorna la posizione del player e delle bounding spheres e si occupa del suo movenment e input
        /// </summary>
        /// <param name="timeDelta">tempo trascorso</param>
        /// <param name="currentKeyboardState"> stato corrente della tastiera</param>
        /// <param name="oldKeyboardState">stato precedente della tastiera</param>
        /// <param name="oldPadState">stato precedente del gamepad</param>
        /// <param name="currentPadState">stato corrente del gamepad</param>
        /// <param name="camera">camera</param>
        public void Update(ref float timeDelta, ref KeyboardState currentKeyboardState, ref KeyboardState oldKeyboardState, ref GamePadState oldPadState, ref GamePadState currentPadState, ref CAMERA camera)
        {
            // The input methods read this field, not timeDelta, for boost, movement and rotation
            // rates.
            time = timeDelta;
            // oldState differs from currentState only between a SetState call and the next Update.
            oldState = currentState;
            switch (currentState)
            {
                case PlayerStates.PLAYING:
                    UpdatePositionDelegate(ref timeDelta, ref currentKeyboardState, ref oldKeyboardState, ref oldPadState, ref currentPadState, ref camera);

                    // Acceleration already carries one factor of time from the input code, so time
                    // is applied twice. At full stick, 1/60 s and minSpeed, velocity grows by
                    // about 250000 / 3600 ≈ 69 per frame.
                    velocity += acceleration * time;
                    // additionalForces moves the player for this frame only, because it is cleared
                    // right after. It never enters velocity.
                    position += (velocity + additionalForces) * time;

                    // The factor is about 0.33 at 1/60 s and reaches 1 at 0.05 s. Above that, Lerp
                    // goes past position.
                    Vector3.Lerp(ref trailPosition, ref position, 20 * time, out trailPosition);

                    additionalForces = new Vector3(0, 0, 0);

                    // Acceleration is zeroed every frame, so the input methods must set it again
                    // on each update.
                    acceleration = new Vector3(0, 0, 0);

                    // attrito fittizio del pianeta dove si avvengono le collisioni sulla x e sulla z
                    // tale da rallentare il player fino a fermarlo
                    if (velocity.X != 0 || velocity.Z != 0)
                    {
                        // At 1/60 s the factor is about 0.17, so X and Z lose about a sixth of
                        // their value per frame. Y is never damped.
                        velocity.X = MathHelper.Lerp(velocity.X, 0, frictionAmount * timeDelta);
                        velocity.Z = MathHelper.Lerp(velocity.Z, 0, frictionAmount * timeDelta);
                    }

                    break;

                default:
                    break;
            }

            //trasformazione delle sfere del player in relazione alla sua world matrix attuale
            TrasformCollisionSpheres();
        }
        //il metodo costruisce la world della ship
        public void BuildWorldMatrix()
        {
            // Rotation comes before translation, so the ship turns about its own origin.
            world = Matrix.CreateRotationY(rotationY) * Matrix.CreateTranslation(position);
            //costruisce la world matrix basandosi che il player si troverà a sinistra o a destra
            if (leftSide)
            {
                // The scale is applied in model space before rotation. The right side adds 180
                // degrees so its shadow faces the other way.
                shadowWorld = Matrix.CreateScale(0.43f, 1.0f, 0.32f) * Matrix.CreateRotationY(rotationY) * Matrix.CreateTranslation(position + shadowOffset);
            }
            else
            {
                shadowWorld = Matrix.CreateScale(0.43f, 1.0f, 0.32f) * Matrix.CreateRotationY(rotationY + MathHelper.ToRadians(180)) * Matrix.CreateTranslation(position + shadowOffset);
            }
        }
        /// <summary>
        /// trasforma le sfere in relazione alla world matrix risultante
        /// </summary>
        public void TrasformCollisionSpheres()
        {
            // Only the centers are moved. The radii of 15 stay as copied from sphere1 and sphere2
            // in the constructor. The world matrix is not rebuilt here, so the spheres follow the
            // world from the last BuildWorldMatrix call.
            Vector3.Transform(ref sphere1.Center, ref world, out trasformedSphere1.Center);
            Vector3.Transform(ref sphere2.Center, ref world, out trasformedSphere2.Center);

            spheresLerpAmount = 0;

            for (int i = 0; i < collisionSpheres.Length; i++)
            {
                AuxLibrary.LerpSpheres(ref trasformedSphere1, ref trasformedSphere2, spheresLerpAmount, out collisionSpheres[i]);

                spheresLerpAmount += spheresLerpStep;
            }

            // Only the center follows the player. Rotation is ignored because the area is centered
            // on the model origin.
            surroundingArea.Center = position;
        }
        #endregion

        #region private methods
        /// <summary>
        /// metodo per l'update della posizione del player tipico di una singola partita.
        /// </summary>
        /// <param name="timeDelta"></param>
        /// <param name="currentKeyboardState"></param>
        /// <param name="oldKeyboardState"></param>
        /// <param name="oldPadState"></param>
        /// <param name="currentPadState"></param>
        /// <param name="camera"></param>
        private void UpdatePositionNormal(ref float timeDelta, ref KeyboardState currentKeyboardState, ref KeyboardState oldKeyboardState, ref GamePadState oldPadState, ref GamePadState currentPadState, ref CAMERA camera)
        {
            if (cpuControlled)
            {
                // The CPU path returns before any pad input is read. Keyboard states are not read
                // on either path.
                UpdateUsingVirtualPad();
                return;
            }

            if (boostPoints > 0)
            {
                // boost vero e proprio
                if (currentPadState.Triggers.Left > 0)
                {
                    // The left trigger takes precedence over the right. A trigger of 0.5 gives
                    // 250000 + 0.5 * 402000 = 451000.
                    movementSpeed = MathHelper.Lerp(minSpeed, maxSpeed, (currentPadState).Triggers.Left);
                }
                else if (currentPadState.Triggers.Right > 0)
                {
                    movementSpeed = MathHelper.Lerp(minSpeed, maxSpeed, (currentPadState).Triggers.Right);
                }
                else
                {
                    movementSpeed = minSpeed;
                }
            }
            else
            {
                movementSpeed = minSpeed;
            }
            #region TRIGGERS & MOVEMENT
            // update delle triggers
            if (currentPadState.Triggers.Left > 0 || currentPadState.Triggers.Right > 0)
            {
                // Boost drains at 80 per second, so a full 100 lasts 1.25 s. isSuperFast is set
                // even when boostPoints is already 0.
                if (!ENGINE_GLOBALS.infiniteBoost)
                {
                    boostPoints -= 80 * time;
                    if (boostPoints < 0)
                    {
                        boostPoints = 0;
                    }
                }
                isSuperFast = true;
            }
            else
            {
                // Refill is 100 per second. One step can pass 100, and the excess is only cut on
                // the next frame without triggers.
                if (boostPoints > 100)
                {
                    boostPoints = 100;
                }
                else if (boostPoints < 100)
                {
                    boostPoints += 100 * time;
                }
                isSuperFast = false;
            }
            // update del vettore distorsione grafica V4.W valore opacità.
            // distorsione = 1- opacità per i pixel
            distortionColor.W = currentPadState.Triggers.Left;
            //velocità forward o backward
            inputVector.Z = -(movementSpeed * time * currentPadState.ThumbSticks.Left.Y);

            //strafe velocity di un fattore di 0.5
            inputVector.X = movementSpeed * 0.5f * time * currentPadState.ThumbSticks.Left.X;

            acceleration = inputVector;
            #endregion

            // rotazione della spaceship e definizione della rotazione massima 

            if (leftSide)
            {
                // un valore maggiore restituisce una potenza maggiore del colpo, un valore minore è lo minimo di media potenza nel ping pong virtuale.
                hitPower = MathHelper.Lerp(minHitPower, maxHitPower, Math.Abs(rotationY) / maxAbsoluteRotationY);

                if (currentPadState.Buttons.A == ButtonState.Pressed)
                {
                    if (rotationY < maxAbsoluteRotationY)
                    {
                        // At 20 rad/s the 50 degree limit (about 0.873 rad) is reached in about
                        // 0.044 s. The check comes before the add, so rotationY can pass the limit
                        // by one step and push the ratio above 1.
                        rotationY += 20 * time;

                        hitPower = MathHelper.Lerp(minHitPower, maxHitPower, Math.Abs(rotationY) / maxAbsoluteRotationY);

                    }
                    else
                    {
                        // Holding the button at the limit gives the minimum power, not the
                        // maximum.
                        hitPower = minHitPower;
                    }

                }
                else if (currentPadState.Buttons.Y == ButtonState.Pressed || currentPadState.Buttons.X == ButtonState.Pressed)
                {
                    if (rotationY > -maxAbsoluteRotationY)
                    {
                        rotationY -= 20 * time;
                        hitPower = MathHelper.Lerp(minHitPower, maxHitPower, Math.Abs(rotationY) / maxAbsoluteRotationY);
                    }
                    else
                    {
                        hitPower = minHitPower;
                    }

                }
                else
                {
                    // Releasing all rotation buttons eases rotationY back toward 0 at the same 20
                    // * time factor.
                    rotationY = MathHelper.Lerp(rotationY, 0, 20 * time);
                }
            }
            else
            {
                // On this side hitPower is not recomputed after a rotation step, so it uses the
                // angle from before the step.
                hitPower = MathHelper.Lerp(minHitPower, maxHitPower, Math.Abs(rotationY) / maxAbsoluteRotationY);

                // The buttons are mirrored compared with the left side, so the same input turns
                // the other way.
                if (currentPadState.Buttons.Y == ButtonState.Pressed || currentPadState.Buttons.X == ButtonState.Pressed)
                {
                    if (rotationY < maxAbsoluteRotationY)
                    {
                        rotationY += 20 * time;

                    }
                    else
                    {
                        hitPower = minHitPower;
                    }

                }
                else if (currentPadState.Buttons.A == ButtonState.Pressed)
                {
                    if (rotationY > -maxAbsoluteRotationY)
                    {
                        rotationY -= 20 * time;
                    }
                    else
                    {
                        hitPower = minHitPower;
                    }
                }
                else
                {
                    rotationY = MathHelper.Lerp(rotationY, 0, 20 * time);
                }
            }
        }
        /// <summary>
        /// aggiorna la posizione del player e le bounding spheres in relazione all'uso di un cpu e utilizzando il suo virtual pad.
        /// </summary>
        private void UpdateUsingVirtualPad()
        {
            // cpuPadIndex must be set to a valid index into ENGINE_GLOBALS.cpuPad, because the
            // default of -1 is not one. Speed comes from the left trigger whatever boostPoints
            // holds.
            movementSpeed = MathHelper.Lerp(minSpeed, maxSpeed, (ENGINE_GLOBALS.cpuPad[cpuPadIndex]).leftTrigger);



            speed = velocity.Length();

            // CPU boost is judged from the actual velocity length, not from a trigger.
            if (speed > 380)
            {
                if (!ENGINE_GLOBALS.infiniteBoost)
                {
                    boostPoints -= 80 * time;
                }
                // Unlike the pad path, this floor runs even with infiniteBoost set.
                if (boostPoints < 0)
                {
                    boostPoints = 0;
                }
                isSuperFast = true;
            }
            else
            {
                if (boostPoints > 100)
                {
                    boostPoints = 100;
                }
                else if (boostPoints < 100)
                {
                    boostPoints += 100 * time;
                }
                isSuperFast = false;
            }

            // update del vettore distorsione grafica V4.W valore opacità.
            // distorsione = 1- opacità per i pixel
            distortionColor.W = (ENGINE_GLOBALS.cpuPad[cpuPadIndex]).leftTrigger;
            //velocità forward o backward
            inputVector.Z = -(movementSpeed * time * (ENGINE_GLOBALS.cpuPad[cpuPadIndex]).leftThumbStick.Y);

            //strafe velocity di un fattore di 0.5
            inputVector.X = movementSpeed * 0.5f * time * (ENGINE_GLOBALS.cpuPad[cpuPadIndex]).leftThumbStick.X;

            acceleration = inputVector;

            #region ROTATION
            // rotazione della spaceship e definizione della rotazione massima 

            if (leftSide)
            {
                // un valore maggiore restituisce una potenza maggiore del colpo, un valore minore è lo minimo di media potenza nel ping pong virtuale.
                hitPower = MathHelper.Lerp(minHitPower, maxHitPower, Math.Abs(rotationY) / maxAbsoluteRotationY);

                //A
                if ((ENGINE_GLOBALS.cpuPad[cpuPadIndex]).buttons.A == ButtonState.Pressed)
                {
                    if (rotationY < maxAbsoluteRotationY)
                    {
                        rotationY += 20 * time;

                        hitPower = MathHelper.Lerp(minHitPower, maxHitPower, Math.Abs(rotationY) / maxAbsoluteRotationY);

                    }
                    else
                    {
                        hitPower = minHitPower;
                    }

                }
                else if ((ENGINE_GLOBALS.cpuPad[cpuPadIndex]).buttons.Y == ButtonState.Pressed)
                {
                    if (rotationY > -maxAbsoluteRotationY)
                    {
                        rotationY -= 20 * time;
                        hitPower = MathHelper.Lerp(minHitPower, maxHitPower, Math.Abs(rotationY) / maxAbsoluteRotationY);
                    }
                    else
                    {
                        hitPower = minHitPower;
                    }

                }
                else
                {
                    rotationY = MathHelper.Lerp(rotationY, 0, 20 * time);
                }
            }
            else
            {
                hitPower = MathHelper.Lerp(minHitPower, maxHitPower, Math.Abs(rotationY) / maxAbsoluteRotationY);

                //Y
                if ((ENGINE_GLOBALS.cpuPad[cpuPadIndex]).buttons.Y == ButtonState.Pressed)
                {
                    if (rotationY < maxAbsoluteRotationY)
                    {
                        rotationY += 20 * time;

                    }
                    else
                    {
                        hitPower = minHitPower;
                    }

                }
                else if ((ENGINE_GLOBALS.cpuPad[cpuPadIndex]).buttons.A == ButtonState.Pressed)
                {
                    if (rotationY > -maxAbsoluteRotationY)
                    {
                        rotationY -= 20 * time;
                    }
                    else
                    {
                        hitPower = minHitPower;
                    }
                }
                else
                {
                    rotationY = MathHelper.Lerp(rotationY, 0, 20 * time);
                }
            }
            #endregion
        }
        #endregion 
    }
}
