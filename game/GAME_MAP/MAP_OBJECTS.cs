/*
 * Holds movable map objects, spawn points and trigger messengers. A MOVER walks a list of
 * waypoints by linear interpolation. Each frame, Update runs whichever step method its private
 * delegate holds. Messages from a MESSENGER, or from the mover's own destruction, can swap that
 * step, toggle enabled or reset the mover. Damage lowers life points, picks a model and material
 * from the status table whose life range holds the new value, and at zero or below sends the
 * mover's onDestroyedMessage back into its own OnMessage. Initialize must run only after positions
 * and transitionSpeeds are filled, because it reads their first entries.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
namespace GAME_MAP
{
    public class MOVER
    {
        public string name;
        /// <summary>
        /// Model and material indices captured at load, so Initialize can undo the model and
        /// material changes made by Damage through the status table.
        /// </summary>
        public int initialModelIdx;
        public int initialMaterialIdx;
        public int modelIndex;
        public int materialIndex;
        public int lifePoints;
        public int initialLifePoints;

        public Vector3[] positions;
        public int positionsCount;
        public float rotationX;
        public float rotationY;
        public float rotationZ;
        public Vector3 scale;
        public Matrix world;

        /// <summary>
        /// One speed per waypoint, indexed like positions; the speed of the waypoint being left
        /// governs the leg that starts there.
        /// </summary>
        public float[] transitionSpeeds;

        public float currentTransitionSpeed;
        public int currentPositionIndex;
        public int nextPositionIndex;
        /// <summary>
        /// Start of the current leg. Lerp runs from here to nextPosition, so this must stay fixed
        /// while a leg is in progress rather than follow currentPosition.
        /// </summary>
        public Vector3 referencePosition;
        public Vector3 currentPosition;
        public Vector3 nextPosition;
        /// <summary>
        /// Fraction of the current leg covered, kept between 0 and 1 and grown by
        /// currentTransitionSpeed times timeDelta on each step.
        /// </summary>
        public float percent;
        
        public bool looping;
        public bool collidable;
        public bool breakable;
        public bool enabled;
        public bool destroyed;

        public MessageTypes onDestroyedMessage;

        delegate void UpdatePositionMethod(ref float timeDelta);
        /// <summary>
        /// Step that Update runs: PlayAnimation normally, MoveToStartPosition after that message.
        /// Only the constructor, Initialize and OnMessage assign it.
        /// </summary>
        UpdatePositionMethod UpdateDelegate;

        public STATUS[] status;
        public int statusCount;
        public int currentStatusIndex;

        public BoundingBox worldBox;
        public BoundingBox trasformedWorldBox;
        public MOVER()
        {
            initialLifePoints = lifePoints = 100;
            scale = new Vector3(1.0F);
            rotationX = MathHelper.ToRadians(0);
            rotationY = MathHelper.ToRadians(0);
            rotationZ = MathHelper.ToRadians(0);
            currentPosition = Vector3.Zero;
            nextPosition = Vector3.Zero;
            currentTransitionSpeed = 0;
            currentPositionIndex = 0;
            nextPositionIndex = 0;
            UpdateDelegate = PlayAnimation;
            collidable = true;
            breakable = false;
            looping = false;
            enabled = true;
            destroyed = false;
            percent = 0;
            // The default local box is a 2-unit cube centred on the origin; UpdateWorldBox offsets
            // it by the current position.
            worldBox = new BoundingBox(new Vector3(-1.0F,-1.0F,-1.0F), new Vector3(1.0F,1.0F,1.0F));
            trasformedWorldBox = worldBox;
            BuildWorldMatrix();
        }

        public void Initialize()
        {
            lifePoints = initialLifePoints;
            destroyed = false;
            modelIndex = initialModelIdx;
            materialIndex = initialMaterialIdx;
            // Putting nextPosition on the first waypoint as well sends the first PlayAnimation
            // call into its else branch, which sets up the leg from waypoint 0 to waypoint 1.
            currentPosition = positions[0];
            referencePosition = currentPosition;
            nextPosition = currentPosition;
            currentPositionIndex = 0;
            nextPositionIndex = 0;
            currentTransitionSpeed = transitionSpeeds[0];
            percent = 0;
            currentStatusIndex = 0;
            BuildWorldMatrix();
            UpdateWorldBox();
            UpdateDelegate = PlayAnimation;
        }

        public void BuildWorldMatrix()
        {
            // XNA multiplies row vectors, so the model is scaled first, then rotated about X, Y
            // and Z in that order, then moved to currentPosition.
            world = Matrix.CreateScale(scale) * // <-- scalatura
                               Matrix.CreateRotationX(rotationX) *
                               Matrix.CreateRotationY(rotationY) *
                               Matrix.CreateRotationZ(rotationZ) *
                               Matrix.CreateTranslation(currentPosition);
        }

        public void UpdateWorldBox()
        {
            // Only translation is applied, so the box does not rotate or scale with the model.
            trasformedWorldBox.Min = worldBox.Min + currentPosition;
            trasformedWorldBox.Max = worldBox.Max + currentPosition;
        }

        public void OnMessage(MessageTypes message)
        {
            switch(message)
            {
                case MessageTypes.ENABLE:
                    enabled = true;
                    break;
                case MessageTypes.DESTROY:
                    // Passing all remaining life drives life to zero, which destroys a breakable
                    // mover. A non-breakable mover is unaffected, because Damage does nothing
                    // unless breakable is set.
                    Damage(lifePoints);
                    break;
                case MessageTypes.DISABLE:
                    enabled = false;
                    break;
                case MessageTypes.MOVE_TO_START_POSITION:
                    percent = 0.0F;
                    // The trip back starts from wherever the mover stands now and uses the first
                    // waypoint's speed.
                    referencePosition = currentPosition;
                    UpdateDelegate = MoveToStartPosition;
                    currentTransitionSpeed = transitionSpeeds[0];
                    break;
                case MessageTypes.REVERSE_ANIMATION:
                    break;
                case MessageTypes.RESET:
                    // Initialize already clears destroyed but leaves enabled as it was, so enabled
                    // is forced on here.
                    Initialize();
                    enabled = true;
                    destroyed = false;
                    break;
            }
        }

        public void OnDestroyed()
        {
            destroyed = true;
            // The mover applies its configured follow-up message to itself, for example DISABLE to
            // stop or RESET to restore.
            OnMessage(onDestroyedMessage);
        }

        public void Damage(int damagePoints)
        {
            if(breakable)
            {
                lifePoints -= damagePoints;

                // The first status whose inclusive range holds the new life value wins. For
                // example, 100 life minus 30 damage gives 70, which matches a 51–100 entry. If no
                // entry matches, the model and material stay unchanged.
                for(int j = 0; j < statusCount; ++j)
                {
                    if (status[j].minLifePoints <= lifePoints && status[j].maxLifePoints >= lifePoints)
                    {
                        currentStatusIndex = j;
                        modelIndex = status[j].modelIndex;
                        materialIndex = status[j].materialIndex;
                        break;
                    }
                }

                // Destruction is checked after the status swap, so a status covering zero or less
                // can still set the broken model first.
                if (lifePoints <= 0)
                {
                        OnDestroyed();
                }
            }
        }

        public void Update(ref float timeDelta)
        {
            UpdateDelegate(ref timeDelta);
        }

        public void PlayAnimation(ref float timeDelta)
        {
            if (enabled)
            {
                // Exact equality with the target is what ends a leg.
                if (currentPosition != nextPosition)
                {
                    // Position comes from percent before it grows, so a leg's first frame shows
                    // its start. With speed 2 and timeDelta 0.25, percent is 0, 0.5 and 1.0 on
                    // three successive frames.
                    Vector3.Lerp(ref referencePosition, ref nextPosition, percent, out currentPosition);
                    // Lerp at 1 can miss nextPosition by rounding; snapping makes the equality
                    // test pass so the next call advances to the following leg.
                    if (percent == 1.0F)
                    { currentPosition = nextPosition; }
                    percent += currentTransitionSpeed * timeDelta;
                    if (percent > 1.0F)
                    { percent = 1.0F;}
                    UpdateWorldBox();
                    BuildWorldMatrix();
                }
                else
                {
                    // On arrival, advance one leg. At the last waypoint, a looping mover heads
                    // back to index 0. Otherwise next stays equal to current, so the leg has zero
                    // length and this branch repeats every frame, holding the mover still. With
                    // three waypoints and no looping, the legs are 0→1 and 1→2, then the mover
                    // parks at 2.
                    currentPositionIndex = nextPositionIndex;
                    nextPositionIndex = currentPositionIndex + 1;
                    percent = 0;
                    if (currentPositionIndex == positionsCount - 1)
                    {
                        if (looping)
                        { nextPositionIndex = 0; }
                        else
                        { nextPositionIndex = positionsCount - 1; }
                    }
                    referencePosition = positions[currentPositionIndex];
                    nextPosition = positions[nextPositionIndex];
                    currentTransitionSpeed = transitionSpeeds[currentPositionIndex];
                }

            }
        }
        public void MoveToStartPosition(ref float timeDelta)
        {
            // Movement stops on reaching the first waypoint, but this step stays in the delegate
            // until another message or Initialize brings back PlayAnimation.
            if (enabled && currentPosition != positions[0])
            {
                Vector3.Lerp(ref referencePosition, ref positions[0], percent, out currentPosition);
                percent += currentTransitionSpeed * timeDelta;
                if (percent > 1.0F)
                { percent = 1.0F; }
                UpdateWorldBox();
                BuildWorldMatrix();

            }
        }
    }

    /// <summary>
    /// Named spawn location; the loader centres its collision sphere on position.
    /// </summary>
    public class SPAWN_POINT
    {
        public string name;
        public Vector3 position;
        public BoundingSphere collisionSphere;

        public SPAWN_POINT()
        {
            position = Vector3.Zero;
        }
    }

    /// <summary>
    /// Trigger that holds a list of messages for map objects, together with a detection sphere and
    /// a send condition.
    /// </summary>
    public class MESSENGER
    {
        public string name;
        public Vector3 position;
        public MessengerState currentState;
        public MessengerState oldState;
        
        public MESSAGE[] messages;
        public int messagesCount;
        public SendConditions sendCondition;

        public BoundingSphere detectionSphere;
        public MESSENGER()
        {
            position = Vector3.Zero;
            detectionSphere = new BoundingSphere(position, 0.1F);
            currentState = oldState = MessengerState.ENABLED;
            sendCondition = SendConditions.PLAYER_ENTER_VOLUME;
        }

        public void SetState(MessengerState state)
        {
            oldState = currentState;
            currentState = state;
        }
        
        public void SendAllMessages(ref MOVER[] movers)
        {
            // Only messages addressed to the MOVER class are delivered, and others are skipped.
            // receiverIndex indexes the movers array, so it must be within its bounds.
            for (int i = 0; i < messagesCount; ++i)
            {
                MapClasses recvClass = messages[i].receiverClass;
                if (recvClass == MapClasses.MOVER_CLASS)
                {
                    movers[messages[i].receiverIndex].OnMessage(messages[i].message);
                }
            }
        }
    }
}
