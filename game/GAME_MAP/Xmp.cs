/*
 * Defines the data types that describe a map's assets and placed objects, plus a point-sprite
 * particle emitter that runs on the CPU. EMITTER recycles a fixed pool of particles and tracks
 * each slot through its fadeAmount: 1 or more means finished and due for reset, 0 means waiting to
 * be emitted, and anything in between means alive. Call Initialize, then
 * InitializeVertexDeclaration once particles exist, then Update each frame and
 * PopulatePointSprites before drawing the first verticesCount entries of vertices.
 * EFFECT.Initialize binds shader parameters whose semantic strings match Semantics names, and
 * MATERIAL.Initialize picks a technique by ShadingQuality and binds uniforms by name.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GAME_MAP
{
    /// <summary>
    /// One point-sprite vertex per visible particle; its memory layout must agree with
    /// VertexElements and SizeInBytes.
    /// </summary>
    public struct VertexPointSprite
    {
        public Vector3 position;
        public float pointSize;
        public float rotation;
        public Color color;

        public VertexPointSprite(Vector3 position, float pointSize, Color color)
        {
            this.position = position;
            this.pointSize = pointSize;
            this.rotation = 0f;
            this.color = color;
        }

        /// <summary>
        /// 24 bytes: three position floats, point size, rotation, and a Color packed into four
        /// bytes, the same width as a float; this equals the last element's offset of 20 plus 4.
        /// </summary>
        public static int SizeInBytes = sizeof(float) * 6;

        /// <summary>
        /// Offsets come from sizeof(float): position at 0, point size at 12, rotation at 16 exposed
        /// as texture coordinate index 1 so a shader reads it through TEXCOORD1, color at 20;
        /// reordering the struct's fields requires changing these offsets.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[]{
            new VertexElement(0,0,VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position,0),
            new VertexElement(0,sizeof(float)*3,VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.PointSize,0),
            new VertexElement(0,sizeof(float)*4,VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate,1),
            new VertexElement(0,sizeof(float)*5,VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color,0)
        };
    }

    /// <summary>
    /// Being a struct, plain assignment copies the fields but leaves the particle, type and vertex
    /// arrays shared by reference, which is why Copy rebuilds them.
    /// </summary>
    public struct EMITTER
    {
        public string name;
        /// <summary>
        /// -1 means unlimited; Update checks for that value explicitly in both lifetime tests.
        /// </summary>
        public float lifeTimeMillisec;
        /// <summary>
        /// Milliseconds since the last enable, compared with lifeTimeMillisec to stop emitting and
        /// later to disable.
        /// </summary>
        float totalTime;
        /// <summary>
        /// Set true at the start of each Update and cleared by any particle still fading, so it
        /// reports whether the last pass found no live particle.
        /// </summary>
        bool allParticlesEnded;
        public Vector3 position;
        public Microsoft.Xna.Framework.BoundingBox emitArea;
        /// <summary>
        /// The emit area placed at position; reset particles get a uniform random point inside this
        /// box.
        /// </summary>
        public Microsoft.Xna.Framework.BoundingBox trasformedEmitArea;
        /// <summary>
        /// Per-axis distances from the center, kept so TraslateEmitArea can rebuild the box around
        /// a new position without changing its size.
        /// </summary>
        public Vector3 centerToMin;
        public Vector3 centerToMax;
        /// <summary>
        /// Per-axis range; each emission lerps a random value between min and max into emitImpulse
        /// and hands it to the particle as a one-step acceleration.
        /// </summary>
        public Vector3 maxEmitImpulse;
        public Vector3 minEmitImpulse;
        public Vector3 emitImpulse;
        public EmitterStates currentState;
        /// <summary>
        /// Milliseconds since the last emission; it is reset on each emission, so with a positive
        /// emitMillisec at most one particle is released per interval.
        /// </summary>
        float elapsedWaitTime;
        public float emitMillisec;
        public EmitterBlendTypes blendMode;
        /// <summary>
        /// Templates copied whole into a pool slot when it resets; Update picks the index at
        /// random.
        /// </summary>
        public PARTICLE[] particlesTypes;
        public int particlesTypesCount;

        /// <summary>
        /// Fixed-size pool; each slot's stage is carried in its fadeAmount.
        /// </summary>
        public PARTICLE[] particles;
        public int particlesCount;

        public VertexDeclaration vertexDeclaration;
        /// <summary>
        /// Sized to particlesCount by InitializeVertexDeclaration; PopulatePointSprites fills only
        /// the front verticesCount entries.
        /// </summary>
        public VertexPointSprite[] vertices;
        public int verticesCount;

        System.Random random;
        /// <summary>
        /// Loop counter kept as a field and shared by SetState, Enable and Update, so its value
        /// survives between calls and Copy copies it.
        /// </summary>
        int i;

        public Matrix particleWorld;

        /// <summary>
        /// Set by DisableWhenPossible; while true no new particle is emitted and the emitter
        /// disables once no particle is live, and any enable clears it.
        /// </summary>
        bool waitingDisabledState;

        /// <summary>
        /// Copies element by element so the destination gets its own particle, type and vertex
        /// arrays; random and vertexDeclaration are class instances, so both emitters end up
        /// referencing the same objects. The source vertices must not be null, and each source
        /// array must hold at least its count of entries.
        /// </summary>
        public static void Copy(ref EMITTER sourceEmitter, out EMITTER destinationEmitter)
        {
            destinationEmitter = new EMITTER();
            destinationEmitter.allParticlesEnded = sourceEmitter.allParticlesEnded;
            destinationEmitter.blendMode = sourceEmitter.blendMode;
            destinationEmitter.centerToMax = sourceEmitter.centerToMax;
            destinationEmitter.centerToMin = sourceEmitter.centerToMin;
            destinationEmitter.currentState = sourceEmitter.currentState;
            destinationEmitter.elapsedWaitTime = sourceEmitter.elapsedWaitTime;
            destinationEmitter.emitArea = sourceEmitter.emitArea;
            destinationEmitter.emitImpulse = sourceEmitter.emitImpulse;
            destinationEmitter.emitMillisec = sourceEmitter.emitMillisec;
            destinationEmitter.i = sourceEmitter.i;
            destinationEmitter.lifeTimeMillisec = sourceEmitter.lifeTimeMillisec;
            destinationEmitter.maxEmitImpulse = sourceEmitter.maxEmitImpulse;
            destinationEmitter.minEmitImpulse = sourceEmitter.minEmitImpulse;
            destinationEmitter.name = sourceEmitter.name;

            destinationEmitter.particles = new PARTICLE[sourceEmitter.particlesCount];
            // The count is taken from the new array, so it matches the source count.
            destinationEmitter.particlesCount = destinationEmitter.particles.Length;
            for (int i = 0; i < destinationEmitter.particlesCount; i++)
            {
                destinationEmitter.particles[i] = sourceEmitter.particles[i];
            }

            destinationEmitter.particlesTypes = new PARTICLE[sourceEmitter.particlesTypesCount];
            destinationEmitter.particlesTypesCount = destinationEmitter.particlesTypes.Length;
            for (int i = 0; i < destinationEmitter.particlesTypesCount; i++)
            {
                destinationEmitter.particlesTypes[i] = sourceEmitter.particlesTypes[i];
            }

            destinationEmitter.particleWorld = sourceEmitter.particleWorld;
            destinationEmitter.position = sourceEmitter.position;
            destinationEmitter.random = sourceEmitter.random;
            destinationEmitter.totalTime = sourceEmitter.totalTime;
            destinationEmitter.trasformedEmitArea = sourceEmitter.trasformedEmitArea;
            destinationEmitter.vertexDeclaration = sourceEmitter.vertexDeclaration;
            destinationEmitter.waitingDisabledState = sourceEmitter.waitingDisabledState;

            destinationEmitter.vertices = new VertexPointSprite[sourceEmitter.vertices.Length];
            for (int i = 0; i < destinationEmitter.vertices.Length; i++)
            {
                destinationEmitter.vertices[i] = sourceEmitter.vertices[i];
            }
        }

        /// <summary>
        /// Sets defaults of additive blending, unlimited lifetime and enabled state, and creates a
        /// fresh generator. SetState(ENABLED) writes fadeAmount on every slot, so particles must
        /// already hold particlesCount entries whenever that count is above zero.
        /// </summary>
        public void Initialize()
        {
            waitingDisabledState = false;
            blendMode = EmitterBlendTypes.ADDITIVE;
            lifeTimeMillisec = -1;
            SetState(EmitterStates.ENABLED);
            allParticlesEnded = false;
            random = new System.Random();
        }

        /// <summary>
        /// Must run after particles is sized, because the vertex array length comes from
        /// particlesCount; every vertex starts white, size 1, at the origin until
        /// PopulatePointSprites overwrites it.
        /// </summary>
        public void InitializeVertexDeclaration(ref GraphicsDeviceManager graphics)
        {
            vertexDeclaration = new VertexDeclaration(graphics.GraphicsDevice, VertexPointSprite.VertexElements);
            vertices = new VertexPointSprite[particlesCount];

            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = new VertexPointSprite(Vector3.Zero, 1, new Color(new Vector4(1, 1, 1, 1)));
            }
        }

        /// <summary>
        /// Packs visible particles' vertices to the front in pool order, for example visible slots
        /// 0 and 2 of 3 give vertices[0] and vertices[1] with verticesCount 2; entries past the
        /// count keep earlier data and are not meant to be drawn.
        /// </summary>
        public void PopulatePointSprites()
        {
            verticesCount = 0;
            for (int i = 0; i < particlesCount; i++)
            {
                if (particles[i].visible)
                {
                    vertices[verticesCount] = particles[i].vertex;
                    verticesCount++;
                }
            }
        }

        /// <summary>
        /// Per-axis distance from the center of the untransformed emitArea to the max corner of
        /// whatever trasformedEmitArea holds now; with both boxes at (0,0,0)-(4,2,2) the center is
        /// (2,1,1) and the result is (2,1,1). Distance is absolute, so the sign is lost.
        /// </summary>
        public Vector3 ComputeCenterToMaxDistances()
        {
            Vector3 emitAreaCenter = (emitArea.Min + emitArea.Max) / 2;
            return new Vector3(
                MathHelper.Distance(emitAreaCenter.X, trasformedEmitArea.Max.X),
                MathHelper.Distance(emitAreaCenter.Y, trasformedEmitArea.Max.Y),
                MathHelper.Distance(emitAreaCenter.Z, trasformedEmitArea.Max.Z));
        }

        public Vector3 ComputeCenterToMinDistances()
        {
            Vector3 emitAreaCenter = (emitArea.Min + emitArea.Max) / 2;
            return new Vector3(
                MathHelper.Distance(emitAreaCenter.X, trasformedEmitArea.Min.X),
                MathHelper.Distance(emitAreaCenter.Y, trasformedEmitArea.Min.Y),
                MathHelper.Distance(emitAreaCenter.Z, trasformedEmitArea.Min.Z));
        }

        /// <summary>
        /// Rebuilds the box from position and the stored distances; with both distances (2,1,1) and
        /// position (10,0,0) the box becomes (8,-1,-1)-(12,1,1).
        /// </summary>
        public void TraslateEmitArea()
        {
            trasformedEmitArea.Min = position - centerToMin;
            trasformedEmitArea.Max = position + centerToMax;
        }

        public void TraslateEmitArea(ref Vector3 newPosition)
        {
            position = newPosition;
            TraslateEmitArea();
        }

        /// <summary>
        /// ENABLED sets every fadeAmount to 1 so the next Update resets the whole pool, clears any
        /// pending disable and restarts both timers; DISABLED only sets the state, leaving
        /// particles as they are while Update skips them; DESTROYED changes nothing here.
        /// </summary>
        public void SetState(EmitterStates state)
        {
            if(state == EmitterStates.ENABLED)
            {
                for(i = 0; i < particlesCount; i++)
                {
                    particles[i].fadeAmount = 1;
                }

                waitingDisabledState = false;
                totalTime = 0;
                elapsedWaitTime = 0;
                currentState = state;
            }
            else if(state == EmitterStates.DISABLED)
            {
                currentState = state;
            }
        }

        /// <summary>
        /// Performs the same steps as SetState(ENABLED).
        /// </summary>
        public void Enable()
        {
            for (i = 0; i < particlesCount; i++)
                {
                    particles[i].fadeAmount = 1;
                }

                waitingDisabledState = false;
                totalTime = 0;
                elapsedWaitTime = 0;
                currentState = EmitterStates.ENABLED;
        }

        public void DisableWhenPossible()
        {
            waitingDisabledState = true;
        }

        /// <summary>
        /// timeDelta is in seconds: it is multiplied by 1000 for the millisecond timers and used
        /// directly for fading, motion and rotation. Each slot is handled according to its stage,
        /// and the lifetime and disable checks run after the whole pool.
        /// </summary>
        public void Update(float timeDelta)
        {
            if (currentState != EmitterStates.DISABLED)
            {
                //Iterate over all particles
                allParticlesEnded = true;
                for (i = 0; i < particlesCount; i++)
                {
                    // Finished slot: it is reset from a random template, placed in the emit area
                    // and parked hidden at fadeAmount 0, where it waits for emission.
                    if (particles[i].fadeAmount >= 1)
                    {
                        // Adding the slot index to the seed gives different sequences to slots
                        // reset in one pass even when their time-based generators start alike.
                        random = new Random();
                        random = new Random(random.Next() + i);

                        double d = random.NextDouble();
                        // NextDouble in [0,1) is scaled to particlesTypesCount - 1 and rounded, so
                        // with 3 types d lies in [0,2) and maps to 0, 1 or 2, the first and last
                        // each drawn about half as often as the middle; with one type the index is
                        // always 0, and at least one type is required.
                        d *= (particlesTypesCount - 1);

                        int type = (int)Math.Round(d);

                        particles[i] = particlesTypes[type];

                        // Uniform random point per axis inside the transformed emit area.
                        particles[i].position.X = (float)random.NextDouble() * (trasformedEmitArea.Max.X - trasformedEmitArea.Min.X) + trasformedEmitArea.Min.X;
                        particles[i].position.Y = (float)random.NextDouble() * (trasformedEmitArea.Max.Y - trasformedEmitArea.Min.Y) + trasformedEmitArea.Min.Y;
                        particles[i].position.Z = (float)random.NextDouble() * (trasformedEmitArea.Max.Z - trasformedEmitArea.Min.Z) + trasformedEmitArea.Min.Z;

                        // Each axis lerps between the template's minimum and maximum rotation
                        // speed with a random weight in [0,1).
                        particles[i].rotationSpeed.X = MathHelper.Lerp(particles[i].minRotationSpeed.X, particles[i].maxRotationSpeed.X, (float)random.NextDouble());
                        particles[i].rotationSpeed.Y = MathHelper.Lerp(particles[i].minRotationSpeed.Y, particles[i].maxRotationSpeed.Y, (float)random.NextDouble());
                        particles[i].rotationSpeed.Z = MathHelper.Lerp(particles[i].minRotationSpeed.Z, particles[i].maxRotationSpeed.Z, (float)random.NextDouble());

                        particles[i].fadeAmount = 0;
                        particles[i].currentSize = particles[i].startSize;
                        particles[i].visible = false;
                        particles[i].rotations.X = 0;
                        particles[i].rotations.Y = 0;
                        particles[i].rotations.Z = 0;

                        particles[i].vertex.position = particles[i].position;
                        particles[i].vertex.pointSize = particles[i].currentSize;
                        // Alpha is 1 - fadeAmount, so a particle is opaque when emitted and
                        // transparent when it finishes.
                        particles[i].vertex.color = new Color(new Vector4(1, 1, 1, (1 - particles[i].fadeAmount)));

                    }
                    else
                    {
                        // Live particle: fade, motion, size and rotation advance by timeDelta.
                        if (particles[i].fadeAmount > 0)
                        {
                            // fadeSpeed is per second, so 0.5 gives a life of about two seconds;
                            // clamping at 1 makes the next Update reset the slot.
                            particles[i].fadeAmount += particles[i].fadeSpeed * timeDelta;
                            if (particles[i].fadeAmount > 1)
                            {
                                particles[i].fadeAmount = 1;
                            }

                            // The acceleration is added unscaled as a one-off impulse while
                            // gravity is scaled by timeDelta; zeroing it afterwards makes the
                            // impulse act for a single step.
                            particles[i].velocity.X += particles[i].acceleration.X + particles[i].gravityAcceleration.X * timeDelta;
                            particles[i].velocity.Y += particles[i].acceleration.Y + particles[i].gravityAcceleration.Y * timeDelta;
                            particles[i].velocity.Z += particles[i].acceleration.Z + particles[i].gravityAcceleration.Z * timeDelta;

                            particles[i].acceleration.X = 0;
                            particles[i].acceleration.Y = 0;
                            particles[i].acceleration.Z = 0;

                            particles[i].position.X += particles[i].velocity.X * timeDelta;
                            particles[i].position.Y += particles[i].velocity.Y * timeDelta;
                            particles[i].position.Z += particles[i].velocity.Z * timeDelta;

                            // Size moves from startSize to endSize as fadeAmount goes from 0 to 1.
                            particles[i].currentSize = MathHelper.Lerp(particles[i].startSize, particles[i].endSize, particles[i].fadeAmount);

                            particles[i].rotations.X += particles[i].rotationSpeed.X * timeDelta;
                            particles[i].rotations.Y += particles[i].rotationSpeed.Y * timeDelta;
                            particles[i].rotations.Z += particles[i].rotationSpeed.Z * timeDelta;

                            particles[i].vertex.position = particles[i].position;
                            particles[i].vertex.pointSize = particles[i].currentSize;
                            particles[i].vertex.color = new Color(new Vector4(1, 1, 1, (1 - particles[i].fadeAmount)));

                            // Any live particle keeps the emitter from counting as finished.
                            allParticlesEnded = false;
                        }
                        else if (elapsedWaitTime >= emitMillisec && !waitingDisabledState)
                        {
                            // Emission continues while within the lifetime or when the lifetime is
                            // unlimited.
                            if (totalTime < lifeTimeMillisec || lifeTimeMillisec == -1)
                            {
                                // Resetting the wait here makes later waiting slots in the same
                                // pass fail the interval test, so one particle leaves per interval
                                // unless emitMillisec is zero or negative.
                                elapsedWaitTime = 0;

                                // A small positive value makes the next Update treat the slot as
                                // live.
                                particles[i].fadeAmount = .001f;

                                particles[i].visible = true;

                                emitImpulse.X = MathHelper.Lerp(minEmitImpulse.X, maxEmitImpulse.X, (float)random.NextDouble());
                                emitImpulse.Y = MathHelper.Lerp(minEmitImpulse.Y, maxEmitImpulse.Y, (float)random.NextDouble());
                                emitImpulse.Z = MathHelper.Lerp(minEmitImpulse.Z, maxEmitImpulse.Z, (float)random.NextDouble());

                                // The impulse becomes the acceleration consumed by the slot's
                                // first live step.
                                particles[i].acceleration = emitImpulse;
                            }
                        }
                    }
                }

                //Lifetime ended?
                if (totalTime > lifeTimeMillisec && lifeTimeMillisec != -1)
                {
                    //then if all particles have ended
                    if (allParticlesEnded)
                    {
                        //signal emitter to be disabled
                        currentState = EmitterStates.DISABLED;
                    }
                }

                //Disabling emitter requested?
                if (waitingDisabledState && allParticlesEnded)
                {   
                    // A requested disable completes only when no particle was live in this pass;
                    // slots that are waiting or finished do not count.
                    currentState = EmitterStates.DISABLED;
                }

                //update emitter time totals
                totalTime += (timeDelta*1000);
                // Both timers advance after the checks above, so a lifetime crossed in this frame
                // is seen by the next Update.
                elapsedWaitTime += (timeDelta * 1000);
            }
        }
    }

    /// <summary>
    /// A class, so arrays hold shared references; each new box starts enabled with one damage
    /// point.
    /// </summary>
    public class DAMAGE_BOX
    {
        public BoundingBox collisionBox;
        public float damagePoints;
        public bool enabled;

        public DAMAGE_BOX()
        {
            enabled = true;
            damagePoints = 1;
        }
    }

    public struct EFFECT
    {
        public string name;
        public string effectAsset;

        public Microsoft.Xna.Framework.Graphics.Effect effect;

        public RUNTIME_PARAMETER[] runtimeParameters;
        public int runtimeParametersCount;

        //initialize effect runtime parameter
        public void Initialize()
        {
            // Two passes over the effect's parameters: the first counts those whose semantic
            // string equals a Semantics name, such as "WORLD_VIEW_PROJECTION", so the array is
            // sized exactly, and the second fills it in the same order. The break stops each
            // parameter from matching twice, and effect must already be loaded.
            int i, j;

            runtimeParametersCount = 0;

            //find semantics parameter count        
            foreach (Microsoft.Xna.Framework.Graphics.EffectParameter parameter in effect.Parameters)
            {
                // The bound stops before SEMANTICS_COUNT, so that name never matches.
                for (i = 0; i < (int)Semantics.SEMANTICS_COUNT; i++)
                {
                    if (parameter.Semantic == ((Semantics)i).ToString())
                    {
                        runtimeParametersCount++;
                        break;
                    }
                }
            }
            // With no matching parameters this is an empty array.
            runtimeParameters = new RUNTIME_PARAMETER[runtimeParametersCount];

            int currentEffectIndex = 0;
            //if there is some semantics parameter, copy it inside runtime effect structure
            foreach (Microsoft.Xna.Framework.Graphics.EffectParameter parameter in effect.Parameters)
            {
                for (j = 0; j < (int)Semantics.SEMANTICS_COUNT; j++)
                {
                    if (parameter.Semantic == ((Semantics)j).ToString())
                    {
                        runtimeParameters[currentEffectIndex].semantic = (Semantics)j;
                        runtimeParameters[currentEffectIndex].parameter = parameter;
                        currentEffectIndex++;
                        break;
                    }
                }
            }
        }
    }

    public struct MATERIAL
    {
        public string name;
        public int effectIndex;

        public string techniqueName;                //effect technique currently used
        public string lowDetailTechnique;           //technique to use for maximum performance
        public string mediumDetailTechnique;        //technique for medium performance
        public string highDetailTechnique;          //technique for high performance(default)
        public string maximumDetailTechnique;       //technique for maximum visual effect

        public UNIFORM[] uniforms;
        public int uniformsCount;

        public float frictionCoefficient;
        public float restitutionCoefficient;

        /// <summary>
        /// ShadingQuality values outside the four cases leave techniqueName unchanged. Each of the
        /// first uniformsCount uniforms then stores the effect parameter whose name equals its own
        /// name.
        /// </summary>
        public void Initialize(ref Microsoft.Xna.Framework.Graphics.Effect effect, ShadingQuality shadingQuality)
        {
            int i;

            switch (shadingQuality)
            {
                case ShadingQuality.LOW: techniqueName = lowDetailTechnique; break;
                case ShadingQuality.MEDIUM: techniqueName = mediumDetailTechnique; break;
                case ShadingQuality.HIGH: techniqueName = highDetailTechnique; break;
                case ShadingQuality.MAXIMUM: techniqueName = maximumDetailTechnique; break;
            }

            for (i = 0; i < uniformsCount; i++)
            {
                uniforms[i].parameter = effect.Parameters[uniforms[i].name];
            }
        }
    }

    public enum Action
    {
        MOVE_TO_START_POSITION=0,
        NONE,
    }

    public struct CUBEMAP
    {
        public string name;
        public string cubeMapAsset;
        public Microsoft.Xna.Framework.Graphics.TextureCube cubeMap;
    }

    public enum EmitterBlendTypes
    {
        ALPHA_BLEND=0, ADDITIVE,
    }

    /// <summary>
    /// SetState handles only ENABLED and DISABLED; Update runs for every state other than DISABLED.
    /// </summary>
    public enum EmitterStates
    {
        ENABLED, DISABLED, DESTROYED
    }

    public struct GENERIC_BOX
    {
        public string name;
        public BoundingBox worldBox;

        public struct GENERIC_VALUE
        {
            public string name;
            public string value;
        }
        public GENERIC_VALUE[] values;
        public int valuesCount;
    }

    public struct MAP_BODY
    {
        public LIGHT[] lights;
        public int lightsCount;

        public GENERIC_BOX[] genericBoxes;
        public int genericBoxesCount;

        public SPAWN_POINT[] spawnPoints;
        public int spawnPointsCount;

        public DAMAGE_BOX[] damageboxes;
        public int damageBoxesCount;

        public EMITTER[] emitters;
        public int emittersCount;

        public STATIC_OBJECT[] staticObjects;
        public int staticObjectsCount;

        public MOVER[] movers;
        public int moversCount;

        public MESSENGER[] messengers;
        public int messengersCount;
    }

    public struct MAP_HEAD
    {
        public MODEL[] models;
        public int modelsCount;

        public TEXTURE[] textures;
        public int texturesCount;

        public CUBEMAP[] cubeMaps;
        public int cubeMapsCount;

        /// <summary>
        /// Unlike the other arrays here, this one has no paired count field.
        /// </summary>
        public CUBEMAP_GENERATOR[] cubemapGenerators;

        public EFFECT[] effects;
        public int effectsCount;

        public MATERIAL[] materials;
        public int materialsCount;

        public EMITTER[] emitterDeclarations;
        public int emitterDeclarationsCount;
    }

    public struct MESSAGE
    {
        public MessageTypes message;
        public MapClasses receiverClass;
        public int receiverIndex;
    }

    public enum MapClasses
    {
        STATIC_OBJECT_CLASS=0,
        MOVER_CLASS,
    }

    public enum MessageTypes
    {
        //object to object
	    ENABLE=0,
	    DISABLE,
	    DESTROY,
	    RESET,
	    MOVE_TO_START_POSITION,
	    REVERSE_ANIMATION,
	    NONE,
	    UNKNOWN,
	    /// <summary>
	    /// Kept last, so its value, 8, equals the number of entries before it.
	    /// </summary>
	    MESSAGES_COUNT
    }

    public enum MessengerState
    {
        /// <summary>
        /// SEND_MESSAGES takes the value 0 like COLLIDING, and ENABLED follows it as 1, the same
        /// value as EMPTY.
        /// </summary>
        COLLIDING=0,EMPTY,SEND_MESSAGES=COLLIDING,ENABLED
    }

    /// <summary>
    /// Serves both as an emitter template and as a live pool slot; Update copies the template and
    /// then mutates position, velocity, size, rotation and fade in place.
    /// </summary>
    public struct PARTICLE
    {
        public bool usePointSprite;
        public VertexPointSprite vertex;

        public int modelIndex;
        public int materialIndex;

        public bool isBillboard;
        public Matrix world;

        public Vector3 position;
        public Vector3 velocity;
        public Vector3 acceleration;
        public Vector3 gravityAcceleration;

        public float mass;

        public float startSize;
        public float endSize;
        public float currentSize;

        public Vector3 minRotationSpeed;
        public Vector3 maxRotationSpeed;
        public Vector3 rotationSpeed;
        public Vector3 rotations;

        public float fadeSpeed;
        /// <summary>
        /// 0 means waiting, values between 0 and 1 mean live, and 1 or more means finished and due
        /// for reset.
        /// </summary>
        public float fadeAmount;
        public bool visible;
    }

    public struct RUNTIME_PARAMETER
    {
        public Microsoft.Xna.Framework.Graphics.EffectParameter parameter;
        public Semantics semantic;
    }

    public struct STATUS
    {
        public int modelIndex;
        public int materialIndex;
        public int minLifePoints;
        public int maxLifePoints;
    }

    /// <summary>
    /// EFFECT.Initialize compares these names as strings with shader semantics, so renaming an
    /// entry changes what it matches; SEMANTICS_COUNT must stay last because it is the loop bound.
    /// </summary>
    public enum Semantics
    {
        WORLD = 0,
        WORLD_IT,
        VIEW,
        PROJECTION,
        WORLD_VIEW_PROJECTION,
        CAMERA_POSITION,
        TIME,
        LIGHT_POSITIONS,
        LIGHT_RADIUSES,
        LIGHT_COLORS,
        COLLIDING_LIGHTS_COUNT,
        LIGHT_WORLD_VIEW_PROJECTION,
        STATIC_SHADOW_MAP,
        DYNAMIC_SHADOWMAP,
        MESH_GLOBAL_ALPHA,
        SEMANTICS_COUNT
    }

    public enum SendConditions
    {
        PLAYER_ENTER_VOLUME = 0, PLAYER_LEAVE_VOLUME, PLAYER_COLLIDING_WITH_VOLUME
    }

    public enum ShadingQuality
    {
        /// <summary>
        /// MATERIAL.Initialize maps each level to one of its four technique names.
        /// </summary>
        LOW = 0, MEDIUM, HIGH, MAXIMUM
    }

    public struct TEXTURE
    {
        public string name;
        public string textureAsset;
        public Microsoft.Xna.Framework.Graphics.Texture2D texture;
    }

    public struct UNIFORM
    {
        public string name;
        public Microsoft.Xna.Framework.Graphics.EffectParameter parameter;
        public UniformType u_type;
        public UNIFORM_VALUE value;
    }

    /// <summary>
    /// Holds every value kind side by side rather than overlapping them.
    /// </summary>
    public struct UNIFORM_VALUE
    {
        public int intValue;
        public bool boolValue;
        public float floatValue;
        public Vector4 float4Value;
        public int textureIndex;
    }

    public enum UniformType
    {
        BOOL=0, FLOAT, FLOAT2, FLOAT3, FLOAT4, SAMPLER_2D, SAMPLER_CUBE
    }
}
