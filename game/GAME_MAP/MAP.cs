/*
 * Holds one loaded level and draws it. The level is split into shared assets in head (models,
 * textures, cube maps, effects, materials) and placed instances in body (static objects, movers,
 * emitters, lights, messengers, generic boxes, spawn points), which point into head by index.
 * LoadData must run after head and body are filled: it loads content, sets up effects and then the
 * materials built on them, and precomputes world boxes and per-object light lists. Update advances
 * time, emitters, movers and messengers. Every draw helper records the material and effect it is
 * about to use and then calls DrawModel, which compares them with the previous draw to skip
 * redundant uniform uploads and reads the shared light arrays for per-object lighting.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

namespace GAME_MAP {
    public class MAP {
        /// <summary>
        /// Caps how many lights one static object can be lit by. It sizes the three shared light
        /// arrays and each static object's collidingLightIndices, so any light list copied into the
        /// arrays must stay within this count.
        /// </summary>
        public const int maxCollidingLights = 8;

        /// <summary>
        /// Assets shared by every instance; body entries refer to them through modelIndex and
        /// materialIndex, and materials refer to effects through effectIndex.
        /// </summary>
        public MAP_HEAD head;
        public MAP_BODY body;

        /// <summary>
        /// deltaTime holds only the last step passed to Update, while totalTime keeps growing
        /// across calls and is what the TIME shader semantic receives.
        /// </summary>
        public float deltaTime, totalTime;

        /// <summary>
        /// These scratch arrays are refilled just before a draw with the lights of the object being
        /// drawn, and DrawModel uploads them whole. Only the first currentlyCollidingLightsCount
        /// entries are refreshed each time; later entries keep values left by an earlier object, so
        /// only the count tells which entries are current.
        /// </summary>
        public Vector3[] currentlyCollidingLightsPositions;
        public Vector3[] currentlyCollidingLightsColors;
        public float[] currentlyCollidingLightsRadius;
        /// <summary>
        /// Number of valid entries in the three light arrays above, sent to shaders under the
        /// COLLIDING_LIGHTS_COUNT semantic.
        /// </summary>
        public int currentlyCollidingLightsCount;

        /// <summary>
        /// Every draw helper shifts current into last before writing the new current, and DrawModel
        /// re-sends material uniforms only when the two differ. Example: two objects drawn in a row
        /// with material 3 and effect 1 give last equal to current on the second draw, so its
        /// textures and constants are not set again.
        /// </summary>
        public int lastEffectIndex, currentEffectIndex, lastMaterialIndex, currentMaterialIndex;

        public float y_floor;

        public bool isShadowPass;

        /// <summary>
        /// Working references reassigned on every loop step of DrawDepthBuffer and DrawNormals;
        /// after a call they hold the effect of the last object drawn.
        /// </summary>
        private Effect depthEffect, NormalEffect;
        /// <summary>
        /// Keeps the render target that was bound when RenderDynamicShadows began, so that target
        /// can be bound again afterwards.
        /// </summary>
        RenderTarget2D tempRenderTarget;

        //quad rendering effect index and stuff
        private int pointSpritesEffectIndex;

        //player variables stuff
        private EffectParameter enemyBorderColorParameter;

        //Ingame screen variables
        private int ingameScreenModelIndex;
        /// <summary>
        /// The in-game screen's effect and material are looked up by name in LoadData; the effect
        /// index comes from the material rather than from its own lookup.
        /// </summary>
        private int ingameScreenEffectIndex;
        private int ingameScreenMaterialIndex;
        /// <summary>
        /// Cached handle to the effect's screenContentTexture parameter, so each DrawIngameScreen
        /// call sets the texture without a name lookup.
        /// </summary>
        private EffectParameter ingameScreenContentParameter;

        //floor rendering variables
        private int floorModelIndex;

        /// <summary>
        /// Floor placement built once in LoadData from scale (-1000, 1, 480), then a 180 degree
        /// turn about Y, then a drop of 20. Worked through: the model point (1, 0, 1) scales to
        /// (-1000, 0, 480), the turn negates X and Z to give (1000, 0, -480), and the move gives
        /// (1000, -20, -480).
        /// </summary>
        private Matrix floorWorld;

        //textured quad variables
        private int quadModelIndex;
        /// <summary>
        /// Quad effect, material and parameter handles are resolved in LoadData from the names
        /// QuadModel and QuadMaterial.
        /// </summary>
        private int quadEffectIndex;
        private int quadMaterialIndex;
        /// <summary>
        /// The diffuseTexture and diffuseColor handles are set on every DrawTexturedQuad call,
        /// outside the material uniform mechanism.
        /// </summary>
        private EffectParameter quadTextureParameter, quadColorParameter;


        /// <summary>
        /// Only allocates the fixed-size light arrays and zeroes the clock; head and body are not
        /// created here and must be assigned before LoadData runs.
        /// </summary>
        public MAP () {

            currentlyCollidingLightsPositions = new Vector3[maxCollidingLights];
            currentlyCollidingLightsRadius = new float[maxCollidingLights];
            currentlyCollidingLightsColors = new Vector3[maxCollidingLights];

            isShadowPass = false;

            totalTime = 0.0f;
        }

        /// <summary>
        /// Load order matters: effects are loaded before materials because each material is
        /// initialized with its effect, and models and lights are prepared before the static-object
        /// pass that computes bounds from models and tests them against light spheres. The
        /// projectionMatrix argument is not read in this method.
        /// </summary>
        public void LoadData (ref ContentManager content, 
            ref GraphicsDeviceManager graphics,
            string modelsDir,
            string texturesDir,
            string effectsDir,
            ShadingQuality shadingQuality,
            ref Matrix projectionMatrix) {

                // Seeds the current and last tracking pair from the first static object's material
                // and effect, so static object 0 must exist whenever the map has effects or
                // materials.
                if (head.effectsCount > 0) {
                    currentEffectIndex = head.materials[this.body.staticObjects[0].materialIndex].effectIndex;
                    lastEffectIndex = currentEffectIndex;
                }
                if (head.materialsCount > 0) {
                    currentMaterialIndex = this.body.staticObjects[0].materialIndex;
                    lastMaterialIndex = currentMaterialIndex;
                }
                
                //MODELS LOADING
                for (int i = 0; i < head.modelsCount; i++)
                {
                    // Asset paths are the given directory, a backslash and the asset name stored
                    // in head; all four asset kinds use this form.
                    head.models[i].model = content.Load<Model>(modelsDir + @"\" + head.models[i].modelAsset);
                }

                //TEXTURE2D LOADING
                for (int i = 0; i < head.texturesCount; i++) {
                    head.textures[i].texture = content.Load<Texture2D>(texturesDir + @"\" + head.textures[i].textureAsset);
                }

                //CUBEMAP LOADING
                for (int i = 0; i < head.cubeMapsCount; i++) {
                    head.cubeMaps[i].cubeMap = content.Load<TextureCube>(texturesDir + @"\" + head.cubeMaps[i].cubeMapAsset);
                }

                //EFFECTS LOADING
                for (int i = 0; i < head.effectsCount; i++) {
                    head.effects[i].effect = content.Load<Effect>(effectsDir + @"\" + head.effects[i].effectAsset);
                    // The SCREEN_HEIGHT semantic is filled once here from the viewport height at
                    // load time; the value is not refreshed later if the viewport size changes.
                    if (head.effects[i].effect.Parameters.GetParameterBySemantic("SCREEN_HEIGHT") != null) {
                        head.effects[i].effect.Parameters.GetParameterBySemantic("SCREEN_HEIGHT").SetValue(graphics.GraphicsDevice.Viewport.Height);
                    }
                    // Initialize runs only after the Effect has been loaded into the entry, so it
                    // can work on the loaded effect.
                    head.effects[i].Initialize();
                }

                //MATERIALS LOADING
                for (int i = 0; i < head.materialsCount; i++) {
                    // Each material receives the effect chosen by its own effectIndex, so this
                    // loop relies on the effect loop above having already filled every effect
                    // slot.
                    head.materials[i].Initialize(ref head.effects[head.materials[i].effectIndex].effect, shadingQuality);
                }

                //EMITTERS
                for (int i = 0; i < head.emitterDeclarationsCount; i++)
                {
                    // Emitter declarations from head and emitter instances from body are each
                    // given vertex declarations against the graphics device before any point
                    // sprites are drawn.
                    head.emitterDeclarations[i].InitializeVertexDeclaration(ref graphics);
                }
                for (int i = 0; i < body.emittersCount; i++)
                {
                    body.emitters[i].InitializeVertexDeclaration(ref graphics);
                }

                //LIGHTS
                for (int i = 0; i < body.lightsCount; i++) {
                    body.lights[i].Initialize(ref graphics);
                }

                //STATIC OBJECTS
                for (int i = 0; i < body.staticObjectsCount; i++) {
                    //first build collision box
                    BoundingBox box = head.models[body.staticObjects[i].modelIndex].ComputeBoundingBox(
                        body.staticObjects[i].rotationX,
                        body.staticObjects[i].rotationY,
                        body.staticObjects[i].rotationZ, 
                        body.staticObjects[i].scale.X,
                        body.staticObjects[i].scale.Y,
                        body.staticObjects[i].scale.Z);
                    // The model box is computed for rotation and scale about the origin and only
                    // then moved to the object's position. Moving just Min and Max is enough
                    // because a translation keeps an axis-aligned box aligned. Example: a box from
                    // (-1,-1,-1) to (1,1,1) at position (10,0,5) becomes (9,-1,4) to (11,1,6).
                    Matrix translate = Matrix.CreateTranslation(body.staticObjects[i].position);

                    box.Min = Vector3.Transform(box.Min, translate);
                    box.Max = Vector3.Transform(box.Max, translate);

                    body.staticObjects[i].worldBox = box;

                    // The world matrix is built after worldBox is set, and every later draw of
                    // this object reads that world matrix.
                    body.staticObjects[i].BuildWorldMatrix();

                    // A fresh index array of maxCollidingLights entries is made for each object on
                    // every load, replacing any list from an earlier load.
                    body.staticObjects[i].collidingLightIndices = new int[MAP.maxCollidingLights];

                    int collidingLightsCount = 0;

                    // Each light's collision sphere is tested against the object's world box in
                    // light order, and matching light indices are stored until the cap is reached;
                    // later matches are dropped. Example: if lights 2, 5 and 7 touch the box, the
                    // indices become 2, 5, 7 and the count 3.
                    for (int z = 0; z < body.lightsCount; z++) {
                        if (body.lights[z].collisionSphere.Intersects(body.staticObjects[i].worldBox)) {
                            body.staticObjects[i].collidingLightIndices[collidingLightsCount] = z;
                            collidingLightsCount++;
                            if (collidingLightsCount == MAP.maxCollidingLights) break;
                        }
                    }

                    // Stored so Draw and DrawReflection know how many entries of
                    // collidingLightIndices to copy into the shared light arrays.
                    body.staticObjects[i].collidingLightsCount = collidingLightsCount;
                }


                //MOVERS
                for (int i = 0; i < body.moversCount; i++) {
                    // Unlike static objects, a mover's box is stored as computed from rotation and
                    // scale alone, with no translation by position applied here.
                    BoundingBox box = head.models[body.movers[i].modelIndex].ComputeBoundingBox(
                        body.movers[i].rotationX,
                        body.movers[i].rotationY,
                        body.movers[i].rotationZ,
                        body.movers[i].scale.X,
                        body.movers[i].scale.Y,
                        body.movers[i].scale.Z);

                    body.movers[i].worldBox = box;
                    // trasformedWorldBox starts as a copy of the untransformed box before the
                    // mover's own Initialize runs.
                    body.movers[i].trasformedWorldBox = body.movers[i].worldBox;
                    body.movers[i].Initialize();
                }

                //CUBEMAP GENERATORS
                if (head.cubemapGenerators != null) {
                    // The generator list may be null, so it is guarded, and it is walked by array
                    // Length rather than by a count field.
                    for (int i = 0; i < head.cubemapGenerators.Length; i++) {
                        head.cubemapGenerators[i].Initialize(ref graphics);
                    }
                }


                //Floor rendering
                floorModelIndex = GetModelIndex("FloorModel");
                //this is the matrix that maps out the position and rotation of the floor
                floorWorld = Matrix.CreateScale(-1000.0f, 1.0f, 480.0f) *
                                            Matrix.CreateRotationY(MathHelper.ToRadians(180.0f)) *
                                            Matrix.CreateTranslation(new Vector3(0.0f, -20.0f, 0.0f));

                //ingame screen variables loading
                ingameScreenModelIndex = GetModelIndex("IngameScreenModel");
                // The in-game screen material is looked up by name, and its effect index is then
                // taken from that material.
                ingameScreenMaterialIndex = GetMaterialIndex("IngameScreenMaterial");

                // If no IngameScreenMaterial exists, ingameScreenEffectIndex keeps its default of
                // zero and the parameter lookup below reads effect 0.
                if (ingameScreenMaterialIndex > -1) {
                    ingameScreenEffectIndex = head.materials[ingameScreenMaterialIndex].effectIndex;
                }
                // Resolved once here; DrawIngameScreen writes through this handle on every call.
                ingameScreenContentParameter = head.effects[ingameScreenEffectIndex].effect.Parameters["screenContentTexture"];

                //quad rendering variables
                quadModelIndex = GetModelIndex("QuadModel");
                // The quad material is used without a -1 check, so the map is expected to contain
                // QuadMaterial; a missing one would index the materials array out of range.
                quadMaterialIndex = GetMaterialIndex("QuadMaterial");
                quadEffectIndex = head.materials[quadMaterialIndex].effectIndex;
                // Both handles belong to the quad material's effect and are looked up by parameter
                // name rather than by semantic.
                quadTextureParameter = head.effects[quadEffectIndex].effect.Parameters["diffuseTexture"];
                quadColorParameter = head.effects[quadEffectIndex].effect.Parameters["diffuseColor"];
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name; with duplicate names the first match wins,
        /// and -1 means none was found.
        /// </summary>
        public int GetGenericBoxIndex (string genericBoxName) {
            for (int i = 0; i < body.genericBoxesCount; i++) {
                if (genericBoxName == body.genericBoxes[i].name) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same first-match linear search over effects, returning -1 when nothing matches.
        /// </summary>
        public int GetEffectIndex (string effectName) {
            for (int i = 0; i < head.effectsCount; i++) {
                if (head.effects[i].name == effectName) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same first-match search over materials; LoadData relies on it to find the screen and
        /// quad materials.
        /// </summary>
        public int GetMaterialIndex (string materialName) {
            for (int i = 0; i < head.materialsCount; i++) {
                if (head.materials[i].name == materialName) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same first-match search over models, used in LoadData for the floor, screen and quad
        /// models.
        /// </summary>
        public int GetModelIndex (string modelName) {
            for (int i = 0; i < head.modelsCount; i++) {
                if (head.models[i].name == modelName) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same first-match search over textures, returning -1 when nothing matches.
        /// </summary>
        public int GetTextureIndex (string textureName) {
            for (int i = 0; i < head.texturesCount; i++) {
                if (head.textures[i].name == textureName) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same first-match search over spawn points, returning -1 when nothing matches.
        /// </summary>
        public int GetSpawnPointIndex (string spawnPointName) {
            for (int i = 0; i < body.spawnPointsCount; i++) {
                if (body.spawnPoints[i].name == spawnPointName) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first box with that name, or a zero-size box at (-1,-1,-1) when none exists.
        /// A real box with exactly those corners cannot be told apart from this result, so callers
        /// that need certainty should use GetGenericBoxIndex.
        /// </summary>
        public BoundingBox GetGenericBoxBounds (string genericBoxName) {
            int boxIndex = GetGenericBoxIndex(genericBoxName);

            if (boxIndex > -1) {
                return body.genericBoxes[boxIndex].worldBox;
            }

            return new BoundingBox(new Vector3(-1.0f), new Vector3(-1.0f));
        }

        /// <summary>
        /// The index is used directly with no range check; a missing value name returns the string
        /// NOT_FOUND, and with duplicate value names the first one wins.
        /// </summary>
        public string GetGenericBoxValue (int boxIndex, string valueName) {
            for (int i = 0; i < body.genericBoxes[boxIndex].valuesCount; i++) {
                if (body.genericBoxes[boxIndex].values[i].name == valueName) {
                    return body.genericBoxes[boxIndex].values[i].value;
                }
            }
            return "NOT_FOUND";
        }

        /// <summary>
        /// Name-based form of the lookup above: both a missing box and a missing value produce the
        /// same NOT_FOUND string.
        /// </summary>
        public string GetGenericBoxValue (string boxName, string valueName) {
            int boxIndex = GetGenericBoxIndex(boxName);
            if (boxIndex > -1) {
                for (int i = 0; i < body.genericBoxes[boxIndex].valuesCount; i++) {
                    if (body.genericBoxes[boxIndex].values[i].name == valueName) {
                        return body.genericBoxes[boxIndex].values[i].value;
                    }
                }
            }
            return "NOT_FOUND";
        }

        /// <summary>
        /// Draws every static object into the currently bound target using its own effect's
        /// DepthRendering technique. It sets only the combined world, view and projection matrix
        /// and draws only the first part of the first mesh.
        /// </summary>
        public void DrawDepthBuffer (ref Matrix viewMatrix, ref Matrix projectionMatrix, ref GraphicsDeviceManager graphics) {

            for (int i = 0; i < body.staticObjectsCount; i++) {
                depthEffect = head.effects[head.materials[body.staticObjects[i].materialIndex].effectIndex].effect;
                // The technique switch stays on the effect after this call; DrawModel selects the
                // material's technique by name on every draw, so later normal draws are
                // unaffected.
                depthEffect.CurrentTechnique = depthEffect.Techniques["DepthRendering"];

                depthEffect.Parameters.GetParameterBySemantic("WORLD_VIEW_PROJECTION").SetValue(
                  body.staticObjects[i].world * viewMatrix * projectionMatrix);

                // Rebinds the mesh part to this effect so Draw uses the depth technique instead of
                // whatever effect the part was last given.
                head.models[body.staticObjects[i].modelIndex].model.Meshes[0].MeshParts[0].Effect = depthEffect;
                head.models[body.staticObjects[i].modelIndex].model.Meshes[0].Draw();
            }
        }

        /// <summary>
        /// Same pass shape as DrawDepthBuffer, but with the NormalsRendering technique and the
        /// extra matrices needed to transform normals.
        /// </summary>
        public void DrawNormals(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref GraphicsDeviceManager graphics) {

            for (int i = 0; i < body.staticObjectsCount; i++) {
                NormalEffect = head.effects[head.materials[body.staticObjects[i].materialIndex].effectIndex].effect;

                NormalEffect.CurrentTechnique = NormalEffect.Techniques["NormalsRendering"];

                NormalEffect.Parameters.GetParameterBySemantic("WORLD_VIEW_PROJECTION").SetValue(
                    body.staticObjects[i].world * viewMatrix * projectionMatrix);

                // Normals need the inverse transpose of the world matrix to stay perpendicular
                // under non-uniform scale. Example: a scale of (2,1,1) gives an inverse transpose
                // of (0.5,1,1), so a surface stretched along X gets its normal shortened along X.
                NormalEffect.Parameters.GetParameterBySemantic("WORLD_IT").SetValue(
                    Matrix.Invert(Matrix.Transpose(body.staticObjects[i].world)));

                // Same inverse transpose, taken of the world times view product, for normals in
                // view space.
                NormalEffect.Parameters.GetParameterBySemantic("WORLD_VIEW_IT").SetValue(
                    Matrix.Invert(Matrix.Transpose(body.staticObjects[i].world * viewMatrix)));

                head.models[body.staticObjects[i].modelIndex].model.Meshes[0].MeshParts[0].Effect = NormalEffect;
                head.models[body.staticObjects[i].modelIndex].model.Meshes[0].Draw();
            }
        }

        //New Shadowmapping functions

        public void RenderStaticShadows (ref GraphicsDeviceManager graphics) {
            // Renders the static shadow map for light 0 only. The light's own target and shadow
            // depth buffer are bound, and the previous depth buffer is kept in b so it can be put
            // back.
            graphics.GraphicsDevice.SetRenderTarget(0, body.lights[0].renderTarget);
            DepthStencilBuffer b = graphics.GraphicsDevice.DepthStencilBuffer;
            graphics.GraphicsDevice.DepthStencilBuffer = body.lights[0].shadowStencilBuffer;

            // Culling is switched off so both faces of casters write depth. At the end it is set
            // to CullCounterClockwiseFace, not back to whatever mode was active before the call.
            graphics.GraphicsDevice.RenderState.CullMode = CullMode.None;

            // Clearing to white leaves every texel that no caster covers at 1.0 in all channels.
            graphics.GraphicsDevice.Clear(Color.White);
            for (int i = 0; i < body.staticObjectsCount; i++) {
                // Only objects flagged castShadows reach the shadow map, each drawn with its own
                // material's effect switched to the DepthPass technique.
                if (body.staticObjects[i].castShadows) {
                    Effect effect = head.effects[head.materials[body.staticObjects[i].materialIndex].effectIndex].effect;
                    Model model = head.models[body.staticObjects[i].modelIndex].model;

                    Matrix[] boneTransforms = new Matrix[model.Bones.Count];
                    model.CopyAbsoluteBoneTransformsTo(boneTransforms);

                    effect.CurrentTechnique = effect.Techniques["DepthPass"];

                    // Unlike DrawModel, this pass walks every mesh and every mesh part of the
                    // model, binding the same effect to each part before drawing the mesh.
                    foreach (ModelMesh mesh in model.Meshes) {
                        effect.Parameters.GetParameterBySemantic("WORLD").SetValue(
                            body.staticObjects[i].world);

                        // Moves the object into light 0's clip space by chaining its world matrix
                        // with the light's view and projection.
                        effect.Parameters.GetParameterBySemantic("LIGHT_WORLD_VIEW_PROJECTION").SetValue(
                            body.staticObjects[i].world * body.lights[0].view * body.lights[0].projection);

                        effect.Parameters.GetParameterBySemantic("LIGHT_POSITION0").SetValue(
                            body.lights[0].position);

                        foreach (ModelMeshPart part in mesh.MeshParts) {
                            part.Effect = effect;
                        }
                        mesh.Draw();
                    }
                }
            }
            // Restore order: depth buffer first, then cull mode, then the back buffer as target;
            // the light's target is unbound before its texture is read into staticShadowMap.
            graphics.GraphicsDevice.DepthStencilBuffer = b;

            graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            graphics.GraphicsDevice.SetRenderTarget(0, null);
            // DrawModel reads this texture for every effect that declares the STATIC_SHADOW_MAP
            // semantic.
            body.lights[0].staticShadowMap = body.lights[0].renderTarget.GetTexture();
        }

        public void RenderDynamicShadows (ref GraphicsDeviceManager graphics) {
            // Keeps the bound target, which is null when the back buffer is bound, so it can be
            // restored below.
            tempRenderTarget = (RenderTarget2D)graphics.GraphicsDevice.GetRenderTarget(0);
            graphics.GraphicsDevice.SetRenderTarget(0, body.lights[0].dynamicRenderTarget);
            DepthStencilBuffer b = graphics.GraphicsDevice.DepthStencilBuffer;
            graphics.GraphicsDevice.DepthStencilBuffer = body.lights[0].shadowStencilBuffer;

            // The dynamic target is only cleared to white here, with nothing drawn into it, so
            // dynamicShadowmap is fully white after this call.
            graphics.GraphicsDevice.Clear(Color.White);
            graphics.GraphicsDevice.DepthStencilBuffer = b;
            graphics.GraphicsDevice.SetRenderTarget(0, tempRenderTarget);
            // The texture is read after the previous target is bound again, and DrawModel supplies
            // it under the DYNAMIC_SHADOWMAP semantic.
            body.lights[0].dynamicShadowmap = body.lights[0].dynamicRenderTarget.GetTexture();
        }

        /// <summary>
        /// Renders the level into each generator's cube target, one face at a time, then stores the
        /// result in the generator's cubemap. The bound target and depth buffer are saved first and
        /// restored after all generators are done.
        /// </summary>
        public void UpdateCubemapGenerators (ref GraphicsDeviceManager graphics) {
            if (head.cubemapGenerators != null) {
                RenderTarget defaultRenderTarget = graphics.GraphicsDevice.GetRenderTarget(0);
                DepthStencilBuffer defaultDepthBuffer = graphics.GraphicsDevice.DepthStencilBuffer;

                for (int i = 0; i < head.cubemapGenerators.Length; i++) {
                    // A new depth buffer is made for each generator on every call, sized to the
                    // cube face and matched to the cube target's multisample type and quality so
                    // it can be used with that target.
                    graphics.GraphicsDevice.DepthStencilBuffer =
                        new DepthStencilBuffer(graphics.GraphicsDevice,
                            head.cubemapGenerators[i].cubemapSize,
                            head.cubemapGenerators[i].cubemapSize,
                            DepthFormat.Depth24,
                            head.cubemapGenerators[i].CubeRenderTarget.MultiSampleType,
                            head.cubemapGenerators[i].CubeRenderTarget.MultiSampleQuality);

                    // The loop index is cast to CubeMapFace, which runs PositiveX, NegativeX,
                    // PositiveY, NegativeY, PositiveZ, NegativeZ, so facesView must store its six
                    // views in that order.
                    for (int j = 0; j < 6; j++) {
                        graphics.GraphicsDevice.SetRenderTarget(0, head.cubemapGenerators[i].CubeRenderTarget, (CubeMapFace)j);
                        // Each face is cleared and then the full Draw pass runs with that face's
                        // view, the generator's projection and its position as the camera, so the
                        // cubemap sees static objects, movers and emitters.
                        graphics.GraphicsDevice.Clear(Color.CornflowerBlue);

                        //here we draw the scene and will reflect the reflective objects
                        this.Draw(ref head.cubemapGenerators[i].facesView[j], ref head.cubemapGenerators[i].projectionMatrix,
                            ref head.cubemapGenerators[i].position, ref graphics);
                    }
                    // The original target is bound again before GetTexture reads the finished cube
                    // target.
                    graphics.GraphicsDevice.SetRenderTarget(0, defaultRenderTarget as RenderTarget2D);
                    head.cubemapGenerators[i].cubemap = head.cubemapGenerators[i].CubeRenderTarget.GetTexture();
                    // The temporary depth buffer is disposed while still set on the device; the
                    // next generator replaces it, and the saved buffer is restored after the loop.
                    graphics.GraphicsDevice.DepthStencilBuffer.Dispose();
                }

                graphics.GraphicsDevice.SetRenderTarget(0, defaultRenderTarget as RenderTarget2D);
                graphics.GraphicsDevice.DepthStencilBuffer = defaultDepthBuffer;
            }
        }

        //Update Functions
        public void Update (ref float timeDelta) {

            // Update must run once per frame before drawing so that totalTime, which the TIME
            // semantic reads, keeps advancing.
            deltaTime = timeDelta;
            totalTime += timeDelta;

            //emitters
            for (int i = 0; i < body.emittersCount; i++)
            {
                // Emitters and then movers are stepped with the same delta before messengers are
                // checked.
                body.emitters[i].Update(timeDelta);
            }

            //movers
            for (int i = 0; i < body.moversCount; i++) {
                body.movers[i].Update(ref timeDelta);
            }

            // Messengers fire on their state pair: enter sends once when the state goes from EMPTY
            // to SEND_MESSAGES, leave sends once on the reverse change, and colliding sends on
            // every frame while in SEND_MESSAGES. This method reads both states but does not
            // advance oldState, so the once-only behavior depends on whatever code updates those
            // fields.
            for (int i = 0; i < body.messengersCount; i++)
            {
                switch (body.messengers[i].sendCondition)
                {
                    case SendConditions.PLAYER_ENTER_VOLUME:
                        if (body.messengers[i].currentState == MessengerState.SEND_MESSAGES &&
                            body.messengers[i].oldState == MessengerState.EMPTY)
                        {
                            // Messages go to the movers array, passed by reference so the
                            // messenger can change mover entries in place.
                            body.messengers[i].SendAllMessages(ref body.movers);
                        }
                        break;
                    case SendConditions.PLAYER_LEAVE_VOLUME:
                        if (body.messengers[i].oldState == MessengerState.SEND_MESSAGES &&
                            body.messengers[i].currentState == MessengerState.EMPTY)
                        {
                            body.messengers[i].SendAllMessages(ref body.movers);
                        }
                        break;
                    case SendConditions.PLAYER_COLLIDING_WITH_VOLUME:
                        if (body.messengers[i].currentState == MessengerState.SEND_MESSAGES)
                        {
                            body.messengers[i].SendAllMessages(ref body.movers);
                        }
                        break;
                }
            }
        }

        /* Draw the desired particle emitter */
        public void DrawEmitter(ref EMITTER emitter, 
            ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Vector3 cameraPosition) {
            // Draws each visible particle as its own model. The tracking pair is shifted per
            // particle, so a run of particles that share one material uploads that material's
            // uniforms only once. The shared light arrays are not refreshed, so particles are lit
            // by whatever the previous caller left in them.
            for (int j = 0; j < emitter.particlesCount; j++) {
                //only draw if the particle is active
                if (emitter.particles[j].visible) {
                    lastEffectIndex = currentEffectIndex;
                    currentEffectIndex = head.materials[emitter.particles[j].materialIndex].effectIndex;
                    lastMaterialIndex = currentMaterialIndex;
                    currentMaterialIndex = emitter.particles[j].materialIndex;

                    // A billboard particle is scaled and then turned to face the camera with Up as
                    // its reference; any other particle is scaled, rotated about X, then Y, then
                    // Z, and moved to its position.
                    if (emitter.particles[j].isBillboard) {
                        emitter.particleWorld = Matrix.CreateScale(emitter.particles[j].currentSize) *
                                                                Matrix.CreateBillboard(
                                                                    emitter.particles[j].position,
                                                                    cameraPosition,
                                                                    Vector3.Up,
                                                                    null);
                    }
                    else {
                        emitter.particleWorld = Matrix.CreateScale(emitter.particles[j].currentSize) *
                                                                Matrix.CreateRotationX(emitter.particles[j].rotations.X) *
                                                                Matrix.CreateRotationY(emitter.particles[j].rotations.Y) *
                                                                Matrix.CreateRotationZ(emitter.particles[j].rotations.Z) *
                                                                Matrix.CreateTranslation(emitter.particles[j].position);
                    }

                    // Alpha is one minus fadeAmount, so a particle with fadeAmount 0.25 is drawn
                    // at alpha 0.75.
                    DrawModel(ref head.models[emitter.particles[j].modelIndex].model,
                        ref emitter.particleWorld,
                        ref viewMatrix,
                        ref projectionMatrix,
                        ref head.effects[currentEffectIndex],
                        ref head.materials[currentMaterialIndex],
                        1.0f - emitter.particles[j].fadeAmount,
                        ref cameraPosition);
                } //particle is active
            } //step through particles
        } //DrawEmitter()

        //draw all points sprites in a particle emitter
        public void DrawPointSpritesEmitter (ref GraphicsDeviceManager graphics, ref EMITTER emitter, ref Matrix viewMatrix, ref Matrix projectionMatrix) {

            //setup custom material properties
            for (int j = 0; j < head.materials[emitter.particles[0].materialIndex].uniformsCount; j++) {
                // The whole emitter uses the material of particle 0, so at least one particle must
                // exist. Only 2D sampler uniforms are set here; other uniform types keep whatever
                // values they last had.
                UniformType utype = head.materials[emitter.particles[0].materialIndex].uniforms[j].u_type;
                if (utype == UniformType.SAMPLER_2D) {
                    head.materials[emitter.particles[0].materialIndex].uniforms[j].parameter.SetValue(
                        head.textures[head.materials[emitter.particles[0].materialIndex].uniforms[j].value.textureIndex].texture);
                }
            }

            //setup effect
            for (int j = 0; j < head.effects[head.materials[emitter.particles[0].materialIndex].effectIndex].runtimeParametersCount; j++) {
                // Only PROJECTION and WORLD_VIEW_PROJECTION are set, the latter with an identity
                // world, so sprite vertex positions must already be in world space.
                Semantics semantic = head.effects[head.materials[emitter.particles[0].materialIndex].effectIndex].runtimeParameters[j].semantic;
                if (semantic == Semantics.PROJECTION) {
                    head.effects[head.materials[emitter.particles[0].materialIndex].effectIndex].runtimeParameters[j].parameter.SetValue(projectionMatrix);
                }
                else if (semantic == Semantics.WORLD_VIEW_PROJECTION) {
                    head.effects[head.materials[emitter.particles[0].materialIndex].effectIndex].runtimeParameters[j].parameter.SetValue(Matrix.Identity * viewMatrix * projectionMatrix);
                }
            }

            //render the point sprites
            emitter.PopulatePointSprites();

            //render the point sprites based on the specified stages
            graphics.GraphicsDevice.VertexDeclaration = emitter.vertexDeclaration;
            // The effect is begun on technique 0, pass 0, whatever technique is current, and Begin
            // and End stay paired even when there are no vertices to draw.
            head.effects[head.materials[emitter.particles[0].materialIndex].effectIndex].effect.Begin();
            head.effects[head.materials[emitter.particles[0].materialIndex].effectIndex].effect.Techniques[0].Passes[0].Begin();
            if (emitter.verticesCount > 0) {
                graphics.GraphicsDevice.DrawUserPrimitives(
                    PrimitiveType.PointList,
                    emitter.vertices,
                    0,
                    emitter.verticesCount);
            }
            head.effects[head.materials[emitter.particles[0].materialIndex].effectIndex].effect.Techniques[0].Passes[0].End();
            head.effects[head.materials[emitter.particles[0].materialIndex].effectIndex].effect.End();
        }

        //draw individual point sprites
        public void DrawPointSprites (ref GraphicsDeviceManager graphics, ref VertexDeclaration vertexDeclaration,
            ref VertexPointSprite[] pointSprites, int pointSpritesCount,
            int materialIndex, ref Matrix viewMatrix, ref Matrix projectionMatrix) {
                // Same steps as DrawPointSpritesEmitter, but the caller supplies the vertices,
                // their count, the vertex declaration and the material.
                pointSpritesEffectIndex = head.materials[materialIndex].effectIndex;

                //setup custom material properties
                for (int j = 0; j < head.materials[materialIndex].uniformsCount; j++) {
                    UniformType utype = head.materials[materialIndex].uniforms[j].u_type;
                    if (utype == UniformType.SAMPLER_2D) {
                        head.materials[materialIndex].uniforms[j].parameter.SetValue(
                            head.textures[head.materials[materialIndex].uniforms[j].value.textureIndex].texture);
                    }
                }

                //setup effect
                for (int j = 0; j < head.effects[pointSpritesEffectIndex].runtimeParametersCount; j++) {
                    Semantics semantic = head.effects[pointSpritesEffectIndex].runtimeParameters[j].semantic;
                    if (semantic == Semantics.PROJECTION) {
                        head.effects[pointSpritesEffectIndex].runtimeParameters[j].parameter.SetValue(projectionMatrix);
                    }
                    else if (semantic == Semantics.WORLD_VIEW_PROJECTION) {
                        head.effects[pointSpritesEffectIndex].runtimeParameters[j].parameter.SetValue(Matrix.Identity * viewMatrix * projectionMatrix);
                    }
                }

                /*Render the point spritesbased on the specified stages*/
                graphics.GraphicsDevice.VertexDeclaration = vertexDeclaration;
                // Begin and End are always called as a pair; the draw call is skipped when the
                // count is zero.
                head.effects[pointSpritesEffectIndex].effect.Begin();
                head.effects[pointSpritesEffectIndex].effect.Techniques[0].Passes[0].Begin();
                if (pointSpritesCount > 0) {
                    graphics.GraphicsDevice.DrawUserPrimitives(
                        PrimitiveType.PointList,
                        pointSprites,
                        0,
                        pointSpritesCount);
                }
                head.effects[pointSpritesEffectIndex].effect.Techniques[0].Passes[0].End();
                head.effects[pointSpritesEffectIndex].effect.End();
        }

        /// <summary>
        /// Opaque pass: static objects with alpha of exactly 1.0, then movers, then emitters;
        /// objects below 1.0 are left to DrawTrasparentObjects.
        /// </summary>
        public void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Vector3 cameraPosition, ref GraphicsDeviceManager graphics) {

            for (int i = 0; i < body.staticObjectsCount; i++) {

                // The test is exact, so an object with alpha 0.999 is skipped here and drawn only
                // in the transparent pass.
                if (body.staticObjects[i].alpha == 1.0f) {
                    lastEffectIndex = currentEffectIndex;
                    currentEffectIndex = head.materials[body.staticObjects[i].materialIndex].effectIndex;
                    lastMaterialIndex = currentMaterialIndex;
                    currentMaterialIndex = body.staticObjects[i].materialIndex;

                    // Copies this object's precomputed light list into the shared arrays just
                    // before drawing it. Example: indices 2 and 5 put lights 2 and 5 into slots 0
                    // and 1 and set the count to 2.
                    for (int j = 0; j < body.staticObjects[i].collidingLightsCount; j++) {
                        currentlyCollidingLightsPositions[j] = body.lights[body.staticObjects[i].collidingLightIndices[j]].position;
                        currentlyCollidingLightsRadius[j] = body.lights[body.staticObjects[i].collidingLightIndices[j]].collisionSphere.Radius;
                        currentlyCollidingLightsColors[j] = body.lights[body.staticObjects[i].collidingLightIndices[j]].color;
                    }
                    currentlyCollidingLightsCount = body.staticObjects[i].collidingLightsCount;

                    DrawModel(ref head.models[body.staticObjects[i].modelIndex].model,
                        ref body.staticObjects[i].world,
                        ref viewMatrix,
                        ref projectionMatrix,
                        ref head.effects[currentEffectIndex],
                        ref head.materials[currentMaterialIndex],
                        body.staticObjects[i].alpha,
                        ref cameraPosition);
                }
            }
            //movers
            for (int i = 0; i < body.moversCount; i++) {
                // Movers are drawn at full alpha without refreshing the light arrays, so they
                // reuse the lights of the last static object drawn.
                lastEffectIndex = currentEffectIndex;
                currentEffectIndex = head.materials[body.movers[i].materialIndex].effectIndex;
                lastMaterialIndex = currentMaterialIndex;
                currentMaterialIndex = body.movers[i].materialIndex;

                DrawModel(ref head.models[body.movers[i].modelIndex].model,
                    ref body.movers[i].world,
                    ref viewMatrix,
                    ref projectionMatrix,
                    ref head.effects[currentEffectIndex],
                    ref head.materials[currentMaterialIndex],
                    1.0f,
                    ref cameraPosition);
            }
            if (body.emittersCount > 0) {
                // Depth writes are off while particles draw, so particles are still hidden behind
                // solid geometry but do not hide each other; writes are switched back on
                // afterwards.
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                for (int i = 0; i < body.emittersCount; i++)
                {
                    DrawEmitter(ref body.emitters[i], ref viewMatrix, ref projectionMatrix, ref cameraPosition);
                }
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }
        }


        /// <summary>
        /// Chooses objects by the collidable flag rather than by alpha, so it includes collidable
        /// transparent objects, leaves out non-collidable opaque ones, and draws no movers or
        /// emitters.
        /// </summary>
        public void DrawReflection (ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Vector3 cameraPosition, ref GraphicsDeviceManager graphics) {
            for (int i = 0; i < body.staticObjectsCount; i++) {
                if (body.staticObjects[i].collidable) {
                   
                        lastEffectIndex = currentEffectIndex;
                        currentEffectIndex = head.materials[body.staticObjects[i].materialIndex].effectIndex;
                        lastMaterialIndex = currentMaterialIndex;
                        currentMaterialIndex = body.staticObjects[i].materialIndex;

                        for (int j = 0; j < body.staticObjects[i].collidingLightsCount; j++) {
                            currentlyCollidingLightsPositions[j] = body.lights[body.staticObjects[i].collidingLightIndices[j]].position;
                            currentlyCollidingLightsRadius[j] = body.lights[body.staticObjects[i].collidingLightIndices[j]].collisionSphere.Radius;
                            currentlyCollidingLightsColors[j] = body.lights[body.staticObjects[i].collidingLightIndices[j]].color;
                        }
                        currentlyCollidingLightsCount = body.staticObjects[i].collidingLightsCount;

                        DrawModel(ref head.models[body.staticObjects[i].modelIndex].model,
                            ref body.staticObjects[i].world,
                            ref viewMatrix,
                            ref projectionMatrix,
                            ref head.effects[currentEffectIndex],
                            ref head.materials[currentMaterialIndex],
                            body.staticObjects[i].alpha,
                            ref cameraPosition);
                }
            }
        }

        /// <summary>
        /// Draws a caller-given model and material at full alpha through the common path, using
        /// whatever lights are in the shared arrays.
        /// </summary>
        public void DrawPlayer (int modelIndex, int materialIndex, ref Matrix world,
            ref Matrix view, ref Matrix projection, ref Vector3 cameraPosition) {
                lastEffectIndex = currentEffectIndex;
                currentEffectIndex = head.materials[materialIndex].effectIndex;
                lastMaterialIndex = currentMaterialIndex;
                currentMaterialIndex = materialIndex;

                DrawModel(ref head.models[modelIndex].model,
                    ref world, ref view, ref projection,
                    ref head.effects[currentEffectIndex],
                    ref head.materials[materialIndex],
                    1.0f, ref cameraPosition);
        }

        /// <summary>
        /// Same path as DrawPlayer: the given model and material are drawn at full alpha.
        /// </summary>
        public void DrawBall (int modelIndex, int materialIndex, ref Matrix world,
            ref Matrix view, ref Matrix projection, ref Vector3 cameraPosition,
            ref Vector3 borderColor) {

                lastEffectIndex = currentEffectIndex;
                currentEffectIndex = head.materials[materialIndex].effectIndex;
                lastMaterialIndex = currentMaterialIndex;
                currentMaterialIndex = materialIndex;

                //Enemy
                DrawModel(ref head.models[modelIndex].model,
                    ref world, ref view, ref projection,
                    ref head.effects[currentEffectIndex],
                    ref head.materials[materialIndex],
                    1.0f, ref cameraPosition);
        }

        /// <summary>
        /// The screen texture is set on every call through the cached handle, because it is not one
        /// of the material's uniforms and would not be refreshed by DrawModel.
        /// </summary>
        public void DrawIngameScreen ( ref Texture2D screenContentTexture, 
            ref Matrix world, ref Matrix view,
            ref Matrix projection, ref Vector3 cameraPosition) {
                lastEffectIndex = currentEffectIndex;
                currentEffectIndex = ingameScreenEffectIndex;
                lastMaterialIndex = currentMaterialIndex;
                currentMaterialIndex = ingameScreenMaterialIndex;

                //assigning screen content texture
                ingameScreenContentParameter.SetValue(screenContentTexture);
                DrawModel(ref head.models[ingameScreenModelIndex].model,
                    ref world, ref view, ref projection,
                    ref head.effects[currentEffectIndex],
                    ref head.materials[currentMaterialIndex],
                    1.0f, ref cameraPosition);
        }

        /// <summary>
        /// The floor is lit by every light in the level, copied in light order, not by a
        /// precomputed list, so lightsCount must not exceed maxCollidingLights, the length of the
        /// shared arrays.
        /// </summary>
        public void DrawFloor (int materialIndex, ref Matrix view, ref Matrix projection, ref Vector3 cameraPosition) {

            lastEffectIndex = currentEffectIndex;
            currentEffectIndex = head.materials[materialIndex].effectIndex;
            lastMaterialIndex = currentMaterialIndex;
            currentMaterialIndex = materialIndex;


            for (int j = 0; j < body.lightsCount; j++) {
                currentlyCollidingLightsPositions[j] = body.lights[j].position;
                currentlyCollidingLightsRadius[j] = body.lights[j].collisionSphere.Radius;
                currentlyCollidingLightsColors[j] = body.lights[j].color;
            }
            currentlyCollidingLightsCount = body.lightsCount;

            DrawModel(ref head.models[floorModelIndex].model, 
                ref floorWorld, ref view, ref projection,
                ref head.effects[currentEffectIndex],
                ref head.materials[currentMaterialIndex],
                1.0f, ref cameraPosition);
        }

        /// <summary>
        /// The quad's texture, chosen by index into head.textures, and its RGBA color are set on
        /// every call before the common draw.
        /// </summary>
        public void DrawTexturedQuad (int textureIndex, ref Vector4 color, 
            ref Matrix world, ref Matrix view, ref Matrix projection, ref Vector3 cameraPosition) {

                lastEffectIndex = currentEffectIndex;
                currentEffectIndex = quadEffectIndex;
                lastMaterialIndex = currentMaterialIndex;
                currentMaterialIndex = quadMaterialIndex;

                quadTextureParameter.SetValue(head.textures[textureIndex].texture);
                quadColorParameter.SetValue(color);
                DrawModel(ref head.models[quadModelIndex].model, 
                    ref world, ref view, ref projection,
                    ref head.effects[quadEffectIndex],
                    ref head.materials[quadMaterialIndex], 1.0f, ref cameraPosition);
        }

        /// <summary>
        /// General entry for drawing any model with any material at full alpha, using the caller's
        /// matrices and whatever lights are currently in the shared arrays.
        /// </summary>
        public void DrawObject (int modelIndex, int materialIndex, 
            ref Matrix world, ref Matrix view, ref Matrix projection, ref Vector3 cameraPosition
            ) {
                lastEffectIndex = currentEffectIndex;
                currentEffectIndex = head.materials[materialIndex].effectIndex;
                lastMaterialIndex = currentMaterialIndex;
                currentMaterialIndex = materialIndex;

                DrawModel(
                    ref head.models[modelIndex].model,
                    ref world, ref view, ref projection,
                    ref head.effects[currentEffectIndex],
                    ref head.materials[materialIndex],
                    1.0f, ref cameraPosition);
        }

        /// <summary>
        /// Draws static objects whose alpha is below 1.0 in array order, without refreshing the
        /// light arrays. It is meant to run after Draw so the opaque scene is already in place.
        /// </summary>
        public void DrawTrasparentObjects (ref Matrix viewMatrix, ref Matrix projectionMatrix, ref Vector3 cameraPosition
            ) {
                for (int i = 0; i < body.staticObjectsCount; i++) {
                    if (body.staticObjects[i].alpha < 1.0f) {
                        lastEffectIndex = currentEffectIndex;
                        currentEffectIndex = head.materials[body.staticObjects[i].materialIndex].effectIndex;
                        lastMaterialIndex = currentMaterialIndex;
                        currentMaterialIndex = body.staticObjects[i].materialIndex;
                        DrawModel(ref head.models[body.staticObjects[i].modelIndex].model,
                            ref body.staticObjects[i].world,
                            ref viewMatrix,
                            ref projectionMatrix,
                            ref head.effects[currentEffectIndex],
                            ref head.materials[currentMaterialIndex],
                            body.staticObjects[i].alpha,
                            ref cameraPosition);
                    }
                }
        }

        //one to draw them all and in the game loop bind them - lord of the rings ref.
        private void DrawModel (ref Model m, ref Matrix worldMatrix, ref Matrix viewMatrix, 
                            ref Matrix projectionMatrix, ref EFFECT fx, ref MATERIAL material, float modelAlpha, 
                            ref Vector3 cameraPosition) {
            // The technique is chosen by the material's name on every draw, which also undoes the
            // depth, normals and shadow technique switches made by the other passes.
            fx.effect.CurrentTechnique = fx.effect.Techniques[material.techniqueName];

            //intelligently set only uniforms who actually change on a per model basis
            if (currentMaterialIndex != lastMaterialIndex || currentEffectIndex != lastEffectIndex) {
                for (int i = 0; i < material.uniformsCount; i++) {
                    UniformType utype = material.uniforms[i].u_type;
                    switch (utype) {
                        case UniformType.SAMPLER_2D:
                            material.uniforms[i].parameter.SetValue(
                                head.textures[material.uniforms[i].value.textureIndex].texture);
                            break;

                        // Cube samplers reuse textureIndex, but as an index into cubeMaps rather
                        // than textures.
                        case UniformType.SAMPLER_CUBE:
                            material.uniforms[i].parameter.SetValue(
                                head.cubeMaps[material.uniforms[i].value.textureIndex].cubeMap);
                            break;

                        case UniformType.FLOAT4:
                            material.uniforms[i].parameter.SetValue(
                                material.uniforms[i].value.float4Value);
                            break;

                        // FLOAT3 and FLOAT2 take the leading components of the stored
                        // four-component value. Example: a stored (0.2, 0.4, 0.6, 1) becomes (0.2,
                        // 0.4, 0.6) and (0.2, 0.4).
                        case UniformType.FLOAT3:
                            material.uniforms[i].parameter.SetValue(
                                new Vector3(material.uniforms[i].value.float4Value.X,
                                    material.uniforms[i].value.float4Value.Y,
                                    material.uniforms[i].value.float4Value.Z));
                            break;

                        case UniformType.FLOAT2:
                            material.uniforms[i].parameter.SetValue(
                                new Vector2(material.uniforms[i].value.float4Value.X,
                                    material.uniforms[i].value.float4Value.Y));
                            break;

                        case UniformType.FLOAT:
                            material.uniforms[i].parameter.SetValue(
                                material.uniforms[i].value.floatValue);
                            break;

                        case UniformType.BOOL:
                            material.uniforms[i].parameter.SetValue(
                                material.uniforms[i].value.boolValue);
                            break;
                    }
                }
            }

            // Runtime parameters depend on the object and camera, so they are set on every draw,
            // unlike material uniforms.
            for (int i = 0; i < fx.runtimeParametersCount; i++) {
                Semantics semantic = fx.runtimeParameters[i].semantic;
                switch (semantic) {
                    case Semantics.WORLD:
                        fx.runtimeParameters[i].parameter.SetValue(worldMatrix);
                        break;

                    case Semantics.VIEW:
                        fx.runtimeParameters[i].parameter.SetValue(viewMatrix);
                        break;

                    case Semantics.PROJECTION:
                        fx.runtimeParameters[i].parameter.SetValue(projectionMatrix);
                        break;

                    case Semantics.WORLD_IT:
                        fx.runtimeParameters[i].parameter.SetValue(
                            Matrix.Invert(Matrix.Transpose(worldMatrix)));
                        break;

                    case Semantics.WORLD_VIEW_PROJECTION:
                        fx.runtimeParameters[i].parameter.SetValue(
                            worldMatrix * viewMatrix * projectionMatrix);
                        break;

                    // Both shadow maps come from light 0 only, whichever lights this object
                    // collides with.
                    case Semantics.STATIC_SHADOW_MAP:
                        fx.runtimeParameters[i].parameter.SetValue(body.lights[0].staticShadowMap);
                        break;

                    case Semantics.DYNAMIC_SHADOWMAP:
                        fx.runtimeParameters[i].parameter.SetValue(body.lights[0].dynamicShadowmap);
                        break;

                    case Semantics.CAMERA_POSITION:
                        fx.runtimeParameters[i].parameter.SetValue(cameraPosition);
                        break;

                    // The light arrays are sent whole, with all maxCollidingLights entries;
                    // shaders should read only the first COLLIDING_LIGHTS_COUNT of them.
                    case Semantics.LIGHT_POSITIONS:
                        fx.runtimeParameters[i].parameter.SetValue(currentlyCollidingLightsPositions);
                        break;

                    case Semantics.LIGHT_RADIUSES:
                        fx.runtimeParameters[i].parameter.SetValue(currentlyCollidingLightsRadius);
                        break;

                    case Semantics.LIGHT_COLORS:
                        fx.runtimeParameters[i].parameter.SetValue(currentlyCollidingLightsColors);
                        break;

                    case Semantics.COLLIDING_LIGHTS_COUNT:
                        fx.runtimeParameters[i].parameter.SetValue(currentlyCollidingLightsCount);
                        break;

                    // Static objects pass their stored alpha, particles one minus their fade, and
                    // all other callers 1.0.
                    case Semantics.MESH_GLOBAL_ALPHA:
                        fx.runtimeParameters[i].parameter.SetValue(modelAlpha);
                        break;

                    case Semantics.TIME:
                        fx.runtimeParameters[i].parameter.SetValue(totalTime);
                        break;
                }
            }
            // Only the first part of the first mesh gets the effect and only the first mesh is
            // drawn, so further meshes or parts of a model are not rendered by this path.
            m.Meshes[0].MeshParts[0].Effect = fx.effect;
            m.Meshes[0].Draw();
        }
    }
}
