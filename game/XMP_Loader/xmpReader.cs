/*
 * Builds a GAME_MAP.MAP from compiled content by reading fields in one fixed order. Header tables
 * come first (models, textures, cube maps, cube-map generators, effects, materials with shader
 * uniforms, particle emitter declarations), then body objects (lights, spawn points, generic
 * boxes, damage boxes, emitters, static objects, movers, messengers). Each table is a 32-bit count
 * followed by that many untagged records, so the order and types here must match the writer
 * exactly; one mismatched field shifts every later read. References between tables are plain
 * integer indices that are not checked here.
 */
using System;
using String = System.String;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GAME_MAP;
namespace XMP_Loader
{
    /// <summary>
    /// Content reader the XNA content pipeline uses when loading a MAP asset.
    /// </summary>
    public class xmpReader : Microsoft.Xna.Framework.Content.ContentTypeReader<GAME_MAP.MAP>
    {
        protected override GAME_MAP.MAP Read(Microsoft.Xna.Framework.Content.ContentReader input, GAME_MAP.MAP existingInstance)
        {
            // existingInstance is ignored; every load builds a new map.
            GAME_MAP.MAP map = new GAME_MAP.MAP();
            map.head.modelsCount = input.ReadInt32();
            // A negative count makes the allocation throw, while zero gives an empty table and
            // skips the loop. Elements are filled in place, without constructing each one.
            map.head.models = new MODEL[map.head.modelsCount];


            for (int i = 0; i < map.head.modelsCount; ++i)
            {
                // Only asset names are read; no model is loaded at this point.
                map.head.models[i].name = input.ReadString();
                map.head.models[i].modelAsset = input.ReadString();
            }

            // Textures use the same layout as models: a display name followed by an asset name.
            map.head.texturesCount = input.ReadInt32();
            map.head.textures = new TEXTURE[map.head.texturesCount];

            for (int i = 0; i < map.head.texturesCount; ++i)
            {
                map.head.textures[i].name = input.ReadString();
                map.head.textures[i].textureAsset = input.ReadString();
            }

            // Cube maps carry only an asset name and no display name.
            map.head.cubeMapsCount = input.ReadInt32();
            map.head.cubeMaps = new CUBEMAP[map.head.cubeMapsCount];
            for (int i = 0; i < map.head.cubeMapsCount; ++i)
            {
                map.head.cubeMaps[i].cubeMapAsset = input.ReadString();
            }

            // Unlike the other tables, this count is not stored on the header, so the array length
            // is the only record of it.
            int cubemapGenerators_count = input.ReadInt32();
            map.head.cubemapGenerators = new CUBEMAP_GENERATOR[cubemapGenerators_count];
            for (int i = 0; i < map.head.cubemapGenerators.Length; ++i)
            {
                map.head.cubemapGenerators[i].name = input.ReadString();
                // Each generator record is read as name, position, size, dynamic flag and DDS-save
                // flag, in that order.
                map.head.cubemapGenerators[i].position = input.ReadVector3();
                map.head.cubemapGenerators[i].cubemapSize = input.ReadInt32();
                map.head.cubemapGenerators[i].dynamic = input.ReadBoolean();
                map.head.cubemapGenerators[i].saveDDS = input.ReadBoolean();
            }

            //reading effects
            map.head.effectsCount = input.ReadInt32();
            // Effects follow the generators in the stream and come before materials, which refer
            // to them by index.
            map.head.effects = new EFFECT[map.head.effectsCount];
            for (int i = 0; i < map.head.effectsCount; ++i)
            {
                map.head.effects[i].name = input.ReadString();
                map.head.effects[i].effectAsset = input.ReadString();
            }

            //reading materials
            map.head.materialsCount = input.ReadInt32();
            map.head.materials = new MATERIAL[map.head.materialsCount];
            for (int i = 0; i < map.head.materialsCount; ++i)
            {
                map.head.materials[i].name = input.ReadString();
                // effectIndex points into the effects table read above and is not range-checked
                // here.
                map.head.materials[i].effectIndex = input.ReadInt32();
                // One general technique name comes first, then four detail-level variants from low
                // to maximum.
                map.head.materials[i].techniqueName = input.ReadString();
                map.head.materials[i].lowDetailTechnique = input.ReadString();
                map.head.materials[i].mediumDetailTechnique = input.ReadString();
                map.head.materials[i].highDetailTechnique = input.ReadString();
                map.head.materials[i].maximumDetailTechnique = input.ReadString();
                // Scalars are written as doubles and narrowed to float, so precision beyond float
                // is dropped.
                map.head.materials[i].frictionCoefficient = (float)input.ReadDouble();
                map.head.materials[i].restitutionCoefficient = (float)input.ReadDouble();
                // The uniforms for each material follow immediately after its friction and
                // restitution values.
                map.head.materials[i].uniformsCount = input.ReadInt32();
                map.head.materials[i].uniforms = new UNIFORM[map.head.materials[i].uniformsCount];

                for (int j = 0; j < map.head.materials[i].uniformsCount; ++j)
                {
                    map.head.materials[i].uniforms[j].name = input.ReadString();
                    // The uniform type decides what follows: a 32-bit texture index for samplers,
                    // a Vector4 for FLOAT2, FLOAT3 and FLOAT4, a double for FLOAT, or a boolean
                    // for BOOL. Any other type reads no value, so the next uniform's name follows
                    // directly.
                    map.head.materials[i].uniforms[j].u_type = (UniformType)input.ReadInt32();

                    if (map.head.materials[i].uniforms[j].u_type == UniformType.SAMPLER_2D ||
                        map.head.materials[i].uniforms[j].u_type == UniformType.SAMPLER_CUBE)
                    { map.head.materials[i].uniforms[j].value.textureIndex = input.ReadInt32(); }

                    else if (map.head.materials[i].uniforms[j].u_type == UniformType.FLOAT4 ||
                        map.head.materials[i].uniforms[j].u_type == UniformType.FLOAT3 ||
                        map.head.materials[i].uniforms[j].u_type == UniformType.FLOAT2)
                    { map.head.materials[i].uniforms[j].value.float4Value = input.ReadVector4(); }

                    else if (map.head.materials[i].uniforms[j].u_type == UniformType.FLOAT)
                    { map.head.materials[i].uniforms[j].value.floatValue = (float)input.ReadDouble(); }
                    else if (map.head.materials[i].uniforms[j].u_type == UniformType.BOOL)
                    { map.head.materials[i].uniforms[j].value.boolValue = input.ReadBoolean(); }
                }
            }







            //READ PARTICLE EMITTER DECLARATIONS
            map.head.emitterDeclarationsCount = input.ReadInt32();

            // Emitter declarations are stored on the header. Body emitters further down use almost
            // the same layout, but without the point-sprite flag.
            map.head.emitterDeclarations = new EMITTER[map.head.emitterDeclarationsCount];
            for (int i = 0; i < map.head.emitterDeclarationsCount; ++i)
            {
                map.head.emitterDeclarations[i] = new EMITTER();
                // Initialize runs before the stream fields are assigned, so values read below
                // replace any it set for the same fields.
                map.head.emitterDeclarations[i].Initialize();
                map.head.emitterDeclarations[i].lifeTimeMillisec = (float)input.ReadDouble();
                map.head.emitterDeclarations[i].emitArea.Min = input.ReadVector3();
                map.head.emitterDeclarations[i].emitArea.Max = input.ReadVector3();
                // The transformed area starts equal to the read area. The centre distances are
                // computed only after both corners are read, since they depend on them.
                map.head.emitterDeclarations[i].trasformedEmitArea = map.head.emitterDeclarations[i].emitArea;
                map.head.emitterDeclarations[i].centerToMin = map.head.emitterDeclarations[i].ComputeCenterToMinDistances();
                map.head.emitterDeclarations[i].centerToMax = map.head.emitterDeclarations[i].ComputeCenterToMaxDistances();
                map.head.emitterDeclarations[i].particlesCount = input.ReadInt32();
                // No particle data is stored. The pool is sized by the count, and each slot's
                // fadeAmount is set to 1.
                map.head.emitterDeclarations[i].particles = new PARTICLE[map.head.emitterDeclarations[i].particlesCount];
                for (int j = 0; j < map.head.emitterDeclarations[i].particlesCount; j++)
                {
                    map.head.emitterDeclarations[i].particles[j].fadeAmount = 1.0F;
                }

                map.head.emitterDeclarations[i].emitMillisec = (float)input.ReadDouble();
                map.head.emitterDeclarations[i].minEmitImpulse = input.ReadVector3();
                map.head.emitterDeclarations[i].maxEmitImpulse = input.ReadVector3();
                // Each type record is read as: point-sprite flag, model, material, mass, gravity,
                // start and end size, rotation speed range, fade speed, billboard flag.
                map.head.emitterDeclarations[i].particlesTypesCount = input.ReadInt32();

                map.head.emitterDeclarations[i].particlesTypes = new PARTICLE[map.head.emitterDeclarations[i].particlesTypesCount];

                for (int j = 0; j < map.head.emitterDeclarations[i].particlesTypesCount; ++j)
                {
                    map.head.emitterDeclarations[i].particlesTypes[j].usePointSprite = input.ReadBoolean();
                    map.head.emitterDeclarations[i].particlesTypes[j].vertex = new VertexPointSprite();
                    map.head.emitterDeclarations[i].particlesTypes[j].modelIndex = input.ReadInt32();
                    map.head.emitterDeclarations[i].particlesTypes[j].materialIndex = input.ReadInt32();

                    map.head.emitterDeclarations[i].particlesTypes[j].mass = (float)input.ReadDouble();
                    map.head.emitterDeclarations[i].particlesTypes[j].gravityAcceleration = input.ReadVector3();

                    map.head.emitterDeclarations[i].particlesTypes[j].startSize = (float)input.ReadDouble();
                    map.head.emitterDeclarations[i].particlesTypes[j].endSize = (float)input.ReadDouble();
                    map.head.emitterDeclarations[i].particlesTypes[j].minRotationSpeed = input.ReadVector3();
                    map.head.emitterDeclarations[i].particlesTypes[j].maxRotationSpeed = input.ReadVector3();

                    map.head.emitterDeclarations[i].particlesTypes[j].fadeSpeed = (float)input.ReadDouble();
                    map.head.emitterDeclarations[i].particlesTypes[j].isBillboard = input.ReadBoolean();
                }
            }






            //BEGINNING OF BODY
            map.body.lightsCount = input.ReadInt32();
            map.body.lights = new LIGHT[map.body.lightsCount];
            for (int i = 0; i < map.body.lightsCount; ++i)
            {
                map.body.lights[i].position = input.ReadVector3();
                map.body.lights[i].directional = input.ReadBoolean();
                // A direction exists in the stream only for directional lights; for other lights
                // the next field is the radius.
                if (map.body.lights[i].directional)
                { map.body.lights[i].direction = input.ReadVector3(); }
                // The sphere is centred on the light's position, with the radius read next and the
                // colour after it.
                map.body.lights[i].collisionSphere = new BoundingSphere();
                map.body.lights[i].collisionSphere.Center = map.body.lights[i].position;
                map.body.lights[i].collisionSphere.Radius = (float)input.ReadDouble();
                map.body.lights[i].color = input.ReadVector3();
            }


            // Each spawn point is read as name, position and radius, and its sphere is built from
            // the position and radius.
            map.body.spawnPointsCount = input.ReadInt32();
            map.body.spawnPoints = new SPAWN_POINT[map.body.spawnPointsCount];
            for (int i = 0; i < map.body.spawnPointsCount; ++i)
            {
                map.body.spawnPoints[i] = new SPAWN_POINT();
                map.body.spawnPoints[i].name = input.ReadString();
                map.body.spawnPoints[i].position = input.ReadVector3();
                float collisionRadius = (float)input.ReadDouble();
                map.body.spawnPoints[i].collisionSphere = new BoundingSphere(map.body.spawnPoints[i].position, collisionRadius);
            }


            //reading GENERIC BOXES
            map.body.genericBoxesCount = input.ReadInt32();
            // A generic box is read as a name, an axis-aligned box and a list of name/value string
            // pairs, which are left as strings here.
            map.body.genericBoxes = new GENERIC_BOX[map.body.genericBoxesCount];
            for (int i = 0; i < map.body.genericBoxesCount; ++i)
            {
                map.body.genericBoxes[i].name = input.ReadString();
                map.body.genericBoxes[i].worldBox.Min = input.ReadVector3();
                map.body.genericBoxes[i].worldBox.Max = input.ReadVector3();
                map.body.genericBoxes[i].valuesCount = input.ReadInt32();
                map.body.genericBoxes[i].values = new GENERIC_BOX.GENERIC_VALUE[map.body.genericBoxes[i].valuesCount];
                for (int j = 0; j < map.body.genericBoxes[i].valuesCount; ++j)
                {
                    map.body.genericBoxes[i].values[j].name = input.ReadString();
                    map.body.genericBoxes[i].values[j].value = input.ReadString();
                }
            }


            map.body.damageBoxesCount = input.ReadInt32();

            // Each damage box is read as box corners, damage as a double narrowed to float, and
            // the enabled flag last.
            map.body.damageboxes = new DAMAGE_BOX[map.body.damageBoxesCount];
            for (int i = 0; i < map.body.damageBoxesCount; ++i)
            {
                map.body.damageboxes[i] = new DAMAGE_BOX();
                map.body.damageboxes[i].collisionBox = new BoundingBox();
                map.body.damageboxes[i].collisionBox.Min = input.ReadVector3();
                map.body.damageboxes[i].collisionBox.Max = input.ReadVector3();
                map.body.damageboxes[i].damagePoints = (float)input.ReadDouble();
                map.body.damageboxes[i].enabled = input.ReadBoolean();
            }

            map.body.emittersCount = input.ReadInt32();
            // Body emitters are read with the same steps as the declarations: Initialize,
            // lifetime, area, pool size, emit timing and impulse range.
            map.body.emitters = new EMITTER[map.body.emittersCount];
            for (int i = 0; i < map.body.emittersCount; ++i)
            {
                map.body.emitters[i] = new EMITTER();
                map.body.emitters[i].Initialize();
                map.body.emitters[i].lifeTimeMillisec = (float)input.ReadDouble();
                map.body.emitters[i].emitArea.Min = input.ReadVector3();
                map.body.emitters[i].emitArea.Max = input.ReadVector3();
                map.body.emitters[i].trasformedEmitArea = map.body.emitters[i].emitArea;
                map.body.emitters[i].centerToMin = map.body.emitters[i].ComputeCenterToMinDistances();
                map.body.emitters[i].centerToMax = map.body.emitters[i].ComputeCenterToMaxDistances();
                map.body.emitters[i].particlesCount = input.ReadInt32();
                map.body.emitters[i].particles = new PARTICLE[map.body.emitters[i].particlesCount];
                for (int j = 0; j < map.body.emitters[i].particlesCount; j++)
                {
                    map.body.emitters[i].particles[j].fadeAmount = 1.0F;
                }
                map.body.emitters[i].emitMillisec = (float)input.ReadDouble();
                map.body.emitters[i].minEmitImpulse = input.ReadVector3();
                map.body.emitters[i].maxEmitImpulse = input.ReadVector3();
                map.body.emitters[i].particlesTypesCount = input.ReadInt32();
                // Unlike the declarations, these type records have no point-sprite flag and create
                // no vertex, so each record is one boolean shorter.
                map.body.emitters[i].particlesTypes = new PARTICLE[map.body.emitters[i].particlesTypesCount];
                for (int j = 0; j < map.body.emitters[i].particlesTypesCount; ++j)
                {
                    map.body.emitters[i].particlesTypes[j].modelIndex = input.ReadInt32();
                    map.body.emitters[i].particlesTypes[j].materialIndex = input.ReadInt32();
                    map.body.emitters[i].particlesTypes[j].mass = (float)input.ReadDouble();
                    map.body.emitters[i].particlesTypes[j].gravityAcceleration = input.ReadVector3();
                    map.body.emitters[i].particlesTypes[j].startSize = (float)input.ReadDouble();
                    map.body.emitters[i].particlesTypes[j].endSize = (float)input.ReadDouble();
                    map.body.emitters[i].particlesTypes[j].minRotationSpeed = input.ReadVector3();
                    map.body.emitters[i].particlesTypes[j].maxRotationSpeed = input.ReadVector3();
                    map.body.emitters[i].particlesTypes[j].fadeSpeed = (float)input.ReadDouble();
                    map.body.emitters[i].particlesTypes[j].isBillboard = input.ReadBoolean();
                }
            }

            //READING STATIC OBJECTS
            map.body.staticObjectsCount = input.ReadInt32();
            // Each static object is read as model, material, position, scale, three rotations as
            // doubles, then collidable and shadow flags.
            map.body.staticObjects = new STATIC_OBJECT[map.body.staticObjectsCount];
            for (int i = 0; i < map.body.staticObjectsCount; ++i)
            {
                map.body.staticObjects[i] = new STATIC_OBJECT();

                map.body.staticObjects[i].modelIndex = input.ReadInt32();
                map.body.staticObjects[i].materialIndex = input.ReadInt32();
                map.body.staticObjects[i].position = input.ReadVector3();
                map.body.staticObjects[i].scale = input.ReadVector3();
                map.body.staticObjects[i].rotationX = (float)input.ReadDouble();
                map.body.staticObjects[i].rotationY = (float)input.ReadDouble();
                map.body.staticObjects[i].rotationZ = (float)input.ReadDouble();
                map.body.staticObjects[i].collidable = input.ReadBoolean();
                map.body.staticObjects[i].castShadows = input.ReadBoolean();

                // Only the position is applied to the object's box; the scale and rotation read
                // above are not. For example, a box from (-1,-1,-1) to (1,1,1) at position (5,0,0)
                // becomes (4,-1,-1) to (6,1,1).
                Matrix transMatrix = Matrix.CreateTranslation(map.body.staticObjects[i].position);
                map.body.staticObjects[i].worldBox.Min = Vector3.Transform(map.body.staticObjects[i].worldBox.Min, transMatrix);
                map.body.staticObjects[i].worldBox.Max = Vector3.Transform(map.body.staticObjects[i].worldBox.Max, transMatrix);
            }

            //READING MOVERS
            map.body.moversCount = input.ReadInt32();
            map.body.movers = new MOVER[map.body.moversCount];
            for (int i = 0; i < map.body.moversCount; ++i)
            {
                // The constructor sets the defaults; every field it sets that the stream also
                // provides is overwritten below.
                map.body.movers[i] = new MOVER();
                map.body.movers[i].modelIndex = input.ReadInt32();
                map.body.movers[i].materialIndex = input.ReadInt32();
                // Starting indices are saved so Initialize can restore them after Damage changes
                // the model and material through statuses.
                map.body.movers[i].initialModelIdx = map.body.movers[i].modelIndex;
                map.body.movers[i].initialMaterialIdx = map.body.movers[i].materialIndex;
                map.body.movers[i].collidable = input.ReadBoolean();
                map.body.movers[i].looping = input.ReadBoolean();
                map.body.movers[i].breakable = input.ReadBoolean();
                map.body.movers[i].enabled = input.ReadBoolean();
                map.body.movers[i].lifePoints = input.ReadInt32();
                // This replaces the constructor's default of 100, so RESET restores the life value
                // the map specifies.
                map.body.movers[i].initialLifePoints = map.body.movers[i].lifePoints;
                // The message a mover sends to itself when destroyed, stored as a 32-bit enum
                // value.
                map.body.movers[i].onDestroyedMessage = (MessageTypes)input.ReadInt32();
                map.body.movers[i].scale = input.ReadVector3();
                map.body.movers[i].rotationX = (float)input.ReadDouble();
                map.body.movers[i].rotationY = (float)input.ReadDouble();
                map.body.movers[i].rotationZ = (float)input.ReadDouble();
                // Positions and speeds share one count and are interleaved per waypoint: a vector,
                // then a double. Initialize reads index 0 of both arrays, so at least one waypoint
                // is needed. It is not called here, so currentPosition stays at the constructor's
                // zero until it runs.
                map.body.movers[i].positionsCount = input.ReadInt32();
                map.body.movers[i].positions = new Vector3[map.body.movers[i].positionsCount];
                map.body.movers[i].transitionSpeeds = new float[map.body.movers[i].positionsCount];
                for (int j = 0; j < map.body.movers[i].positionsCount; ++j)
                {
                    map.body.movers[i].positions[j] = input.ReadVector3();
                    map.body.movers[i].transitionSpeeds[j] = (float)input.ReadDouble();
                }

                map.body.movers[i].statusCount = input.ReadInt32();
                // Status records are read as model, material, then inclusive minimum and maximum
                // life. Damage scans them in this order and takes the first match.
                map.body.movers[i].status = new STATUS[map.body.movers[i].statusCount];
                for (int j = 0; j < map.body.movers[i].statusCount; ++j)
                {
                    map.body.movers[i].status[j].modelIndex = input.ReadInt32();
                    map.body.movers[i].status[j].materialIndex = input.ReadInt32();
                    map.body.movers[i].status[j].minLifePoints = input.ReadInt32();
                    map.body.movers[i].status[j].maxLifePoints = input.ReadInt32();
                }
            }

            //READING MESSENGERS
            map.body.messengersCount = input.ReadInt32();
            map.body.messengers = new MESSENGER[map.body.messengersCount];

            for (int i = 0; i < map.body.messengersCount; ++i)
            {
                map.body.messengers[i] = new MESSENGER();
                map.body.messengers[i].position = input.ReadVector3();
                float radius = (float)input.ReadDouble();
                // The constructor's sphere sits at the origin with radius 0.1; it is replaced once
                // the real position and radius are known.
                map.body.messengers[i].detectionSphere = new BoundingSphere(map.body.messengers[i].position, radius);
                map.body.messengers[i].sendCondition = (SendConditions)input.ReadInt32();
                map.body.messengers[i].messagesCount = input.ReadInt32();
                map.body.messengers[i].messages = new MESSAGE[map.body.messengers[i].messagesCount];

                for(int j = 0; j < map.body.messengers[i].messagesCount; ++j)
                {
                    // Each message is read as type, receiver class and receiver index.
                    // SendAllMessages acts only on MOVER_CLASS receivers and uses the index into
                    // the movers array.
                    map.body.messengers[i].messages[j].message = (MessageTypes)input.ReadInt32();
                    map.body.messengers[i].messages[j].receiverClass = (MapClasses)input.ReadInt32();
                    map.body.messengers[i].messages[j].receiverIndex = input.ReadInt32();
                }
            }

            // Effect and material trackers on the map start at 0 for the freshly loaded map.
            map.currentEffectIndex = 0;
            map.lastEffectIndex = 0;

            map.currentMaterialIndex = 0;
            map.lastMaterialIndex = 0;




            return map;
        }
    }
}
