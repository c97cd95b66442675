/*
 * Loads small text maps and the shipped mainArena map through the content pipeline and
 * MAP.LoadData, then checks what the engine builds from them: static object transforms, model
 * bounding boxes, movers following their positions and obeying messages, messengers firing on
 * volume transitions, and particle emitters. MapText and its helpers assemble the map text line by
 * line. LoadText writes it to a fresh temporary folder and loads it like a game asset. Run then
 * advances the map with repeated Update calls, and Send acts out one frame of player contact with
 * a messenger.
 */
using System;
using System.IO;
using System.Linq;
using GAME_MAP;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace SpacePong.Tests
{
    public class MapEngineTests
    {
        // Reads a map through the game's xmpReader and runs MAP.LoadData on a stand-in device, as GAME_WORLD does.
        static MAP LoadMap(string rootDirectory, string asset)
        {
            ContentManager content = new ContentManager(new GameServiceContainer());
            content.RootDirectory = rootDirectory;
            MAP map = content.Load<MAP>(asset);

            GraphicsDeviceManager graphics = GameDriver.Device();
            Matrix projection = Matrix.Identity;
            map.LoadData(ref content, ref graphics, "Content\\MODELS", "Content\\TEXTURES", "Content\\EFFECTS", ShadingQuality.HIGH, ref projection);
            return map;
        }

        static MAP LoadText(string text)
        {
            // A new folder per call, named from a 32-digit GUID, keeps each test's test.xmp apart
            // from every other.
            string directory = Path.Combine(Path.GetTempPath(), "xmp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                File.WriteAllText(Path.Combine(directory, "test.xmp"), text);
                // The finally deletes the folder once LoadMap has returned or thrown, so
                // everything the map needs from the file has to be read during the load.
                return LoadMap(directory, "test");
            }
            finally { Directory.Delete(directory, true); }
        }

        static string Lines(params string[] values) { return string.Join("\n", values); }

        /// <summary>
        /// All five test materials share these nine fields after their name, so they differ only in
        /// their index: IngameScreenMaterial 0, QuadMaterial 1, BoxMaterial 2, CrackedMaterial 3,
        /// BrokenMaterial 4.
        /// </summary>
        static string Material(string name) { return Lines(name, "0", "T", "T", "T", "T", "T", "0.5", "1", "0"); }

        // The smallest map LoadData accepts, with the given emitters, movers and messengers sections (each led by its count).
        static string MapText(string emitters, string movers, string messengers)
        {
            // Indices are zero-based positions in the lists declared above, so the static object's
            // "3" and "2" pick BoxModel and BoxMaterial. Its X and Y rotations are each a quarter
            // turn, 1.5707964 radians.
            return Lines(
                "# models", "4", "FloorModel", "floor", "IngameScreenModel", "screen", "QuadModel", "quad", "BoxModel", "box",
                "# textures, cube maps, cube map generators", "0", "0", "0",
                "# effects", "1", "BaseEffect", "baseEffect",
                "# materials", "5", Material("IngameScreenMaterial"), Material("QuadMaterial"),
                Material("BoxMaterial"), Material("CrackedMaterial"), Material("BrokenMaterial"),
                "# emitter declarations", "0",
                "# lights, spawn points, generic boxes, damage boxes", "0", "0", "0", "0",
                "# emitters", emitters,
                "# one static object: model, material, position, scale, rotation X Y Z, collidable, cast shadows",
                "1", "3", "2", "0 0 100", "10 2 4", "1.5707964", "1.5707964", "0", "true", "true",
                "# movers", movers,
                "# messengers", messengers) + "\n";
        }

        // One breakable mover going from (0 0 0) to (10 0 0) at speed 1, sending DISABLE when destroyed; its statuses:
        // BoxModel/BoxMaterial for 51..100 life points, BoxModel/CrackedMaterial for 1..50, QuadModel/BrokenMaterial for 0 or less.
        static string Mover(bool looping, string from = "0 0 0", string to = "10 0 0")
        {
            // Each status is read as model index, material index, lowest and highest life points.
            // So 100 life picks 3/2, 40 picks 3/3, and 0 picks 2/4.
            return Lines("1", "3", "2", "true", looping ? "true" : "false", "true", "true", "100", "1", "1 1 1", "0", "0", "0",
                "2", from, "1", to, "1",
                "3", "3", "2", "51", "100", "3", "3", "1", "50", "2", "4", "-1000", "0");
        }

        static string Messenger(SendConditions condition, MessageTypes message)
        {
            return Lines("0 0 0", "50", ((int)condition).ToString(), "1", ((int)message).ToString(), "1", "0");
        }

        // Life 500 ms, 4 particles every 10 ms, pushed up by 20..40, sizes 1 to 5, fading in half a second.
        const string Emitter = "1\n500\n-1 -1 -1\n1 1 1\n4\n10\n0 20 0\n0 40 0\n1\n3\n2\n1\n0 0 0\n1\n5\n0 0 0\n0 0 0\n2\ntrue";

        static void Run(MAP map, int updates, float timeDelta = 0.25F)
        {
            // MAP.Update takes the delta by ref, so the same local is passed on every iteration,
            // and any change Update makes to it carries into the next call. With the default 0.25,
            // four updates put the test mover at x 5 and six put it at x 10.
            for (int i = 0; i < updates; i++)
                map.Update(ref timeDelta);
        }

        // The player touches the messenger for one update, then leaves it.
        static void Send(MAP map, int messengerIndex)
        {
            // The update in between has a zero delta, so delivering the messages adds no elapsed
            // time to movers or emitters. Each Send leaves the messenger at EMPTY, ready for the
            // next.
            map.body.messengers[messengerIndex].SetState(MessengerState.SEND_MESSAGES);
            Run(map, 1, 0);
            map.body.messengers[messengerIndex].SetState(MessengerState.EMPTY);
        }

        [Fact]
        public void MainArenaLoadsAsTheGameLoadsIt()
        {
            // Unlike LoadText, this reads the real content folder. Every name, count and
            // coordinate checked below belongs to the mainArena asset and must change with it.
            MAP map = LoadMap("Content", "mainArena");

            foreach (string name in "Floor IngameScreen Quad Player Ball Bonus Star Shockwave Glass SkyBox FloorBase Wall Bumper Particle".Split(' '))
                Assert.True(map.GetModelIndex(name + "Model") >= 0, name);
            foreach (string name in ("IngameScreenMaterial QuadMaterial PlayerMaterial0 PlayerMaterial1 BallMaterial BonusMaterial StarMaterial ShockwaveMaterial " +
                "GlassMaterial SkyBoxMaterial FloorBaseMaterial Table0FloorMaterial Table1FloorMaterial WallMaterial BumperMaterial ExplosionMaterial").Split(' '))
                Assert.True(map.GetMaterialIndex(name) >= 0, name);
            foreach (string name in "Player0 Player1 Ball Table0Bonus2 Table1Bonus3".Split(' '))
                Assert.True(map.GetSpawnPointIndex(name) >= 0, name);
            Assert.Equal(map.GetTextureIndex("Table1"), map.head.materials[map.GetMaterialIndex("Table1FloorMaterial")].uniforms[0].value.textureIndex);
            Assert.Equal("8", map.GetGenericBoxValue("Table0", "bonusSpawnRate"));
            Assert.Equal("0 150 -150", map.GetGenericBoxValue("Table1", "light0"));
            Assert.Equal(new Vector3(500, 200, 240), map.GetGenericBoxBounds("PlayingField").Max);

            // Only the two bumpers are collidable, and they come back in file order: first the one
            // centred at z -170, then the one at z 170, each 40 units across on every side.
            STATIC_OBJECT[] bumpers = map.body.staticObjects.Where(o => o.collidable).ToArray();
            Assert.Equal(2, bumpers.Length);
            Assert.Equal(new BoundingBox(new Vector3(-20, -20, -190), new Vector3(20, 20, -150)), bumpers[0].worldBox);
            Assert.Equal(new BoundingBox(new Vector3(-20, -20, 150), new Vector3(20, 20, 190)), bumpers[1].worldBox);
            Assert.Equal(2, map.body.lightsCount);
            Assert.All(map.body.lights, light => Assert.NotNull(light.renderTarget));
            Assert.Equal(24, map.head.emitterDeclarations[0].vertices.Length);
        }

        [Fact]
        public void StaticObjectIsScaledThenRotatedAroundXThenYThenMoved()
        {
            MAP map = LoadText(MapText("0", "0", "0"));
            STATIC_OBJECT box = map.body.staticObjects[0];

            // half sizes 5 1 2 after the scale become 5 2 1 around X, then 1 2 5 around Y
            Assert.Equal(-1, box.worldBox.Min.X, 3);
            Assert.Equal(2, box.worldBox.Max.Y, 3);
            Assert.Equal(95, box.worldBox.Min.Z, 3);
            Assert.Equal(105, box.worldBox.Max.Z, 3);
            // Worked corner: (0.5, 0, 0) is scaled to (5, 0, 0), left unchanged by the quarter
            // turn around X, sent to (0, 0, -5) by the quarter turn around Y, then moved to z 95.
            // Turning the other way around Y would give +5.
            Vector3 corner = Vector3.Transform(new Vector3(0.5F, 0, 0), box.world);
            Assert.Equal(-5, corner.Z - 100, 3);
        }

        // Two vertices of 24 bytes, a position then a normal: only the positions make the box.
        [Fact]
        public void ModelBoxReadsOnlyThePositionsOfItsVertices()
        {
            // If the 24-byte stride were ignored and the normals read as positions, the box's Y
            // would span -9 to 9 rather than -2 to 5.
            Vector3[] positionsAndNormals = { new Vector3(-1, -2, -3), new Vector3(0, 9, 0), new Vector3(4, 5, 6), new Vector3(0, -9, 0) };
            ModelMesh mesh = new ModelMesh { VertexBuffer = new VertexBuffer(null, 48, BufferUsage.None) };
            mesh.VertexBuffer.SetData(positionsAndNormals);
            mesh.MeshParts.Add(new ModelMeshPart { NumVertices = 2, VertexStride = 24 });
            MODEL model = new MODEL { model = new Model() };
            model.model.Meshes.Add(mesh);

            Assert.Equal(new BoundingBox(new Vector3(-1, -2, -3), new Vector3(4, 5, 6)), model.ComputeBoundingBox(0, 0, 0, 1, 1, 1));
        }

        [Theory]
        [InlineData(true, 0F)]
        [InlineData(false, 10F)]
        public void MoverMovesAlongItsPositions(bool looping, float xAfterTwelveUpdates)
        {
            MAP map = LoadText(MapText("0", Mover(looping), "0"));
            MOVER mover = map.body.movers[0];

            // Four updates take the mover halfway, to x 5, and its world translation follows. Its
            // transformed box reaches 5.5 because the box model spans 0.5 either side at scale 1.
            Run(map, 4);
            Assert.Equal(new Vector3(5, 0, 0), mover.currentPosition);
            Assert.Equal(5, mover.world.M41);
            Assert.Equal(5.5F, mover.trasformedWorldBox.Max.X);
            Run(map, 2);
            Assert.Equal(new Vector3(10, 0, 0), mover.currentPosition);
            // After six more updates, a looping mover is back at its first position, x 0, while a
            // non-looping one is still at the last, x 10.
            Run(map, 6);
            Assert.Equal(new Vector3(xAfterTwelveUpdates, 0, 0), mover.currentPosition);
        }

        // -365.63574 + (347.43375 - -365.63574) * 1 is 347.43372 in floats: the mover still takes the next position.
        [Fact]
        public void MoverGoesOnFromAPositionTheLerpMissesByRounding()
        {
            // The floats are compared exactly, so the asserts hold only if the mover ends each leg
            // on the stored position itself rather than on the lerp's 347.43372.
            MAP map = LoadText(MapText("0", Mover(true, "-365.63574 0 0", "347.43375 0 0"), "0"));
            MOVER mover = map.body.movers[0];

            Run(map, 6);
            Assert.Equal(new Vector3(347.43375F, 0, 0), mover.currentPosition);
            Run(map, 6);
            Assert.Equal(new Vector3(-365.63574F, 0, 0), mover.currentPosition);
        }

        [Theory]
        [InlineData(SendConditions.PLAYER_ENTER_VOLUME, "EMPTY SEND_MESSAGES", true)]
        [InlineData(SendConditions.PLAYER_ENTER_VOLUME, "SEND_MESSAGES SEND_MESSAGES", false)]
        [InlineData(SendConditions.PLAYER_ENTER_VOLUME, "EMPTY EMPTY", false)]
        [InlineData(SendConditions.PLAYER_LEAVE_VOLUME, "SEND_MESSAGES EMPTY", true)]
        [InlineData(SendConditions.PLAYER_LEAVE_VOLUME, "SEND_MESSAGES SEND_MESSAGES", false)]
        [InlineData(SendConditions.PLAYER_LEAVE_VOLUME, "EMPTY EMPTY", false)]
        [InlineData(SendConditions.PLAYER_COLLIDING_WITH_VOLUME, "SEND_MESSAGES SEND_MESSAGES", true)]
        [InlineData(SendConditions.PLAYER_COLLIDING_WITH_VOLUME, "SEND_MESSAGES EMPTY", false)]
        public void MessengerSendsWhenItsConditionHolds(SendConditions condition, string states, bool sends)
        {
            MAP map = LoadText(MapText("0", Mover(false), Lines("1", Messenger(condition, MessageTypes.DISABLE))));

            // The states are set in order, so the pair stands for the messenger's previous and
            // current state. Entering is EMPTY then SEND_MESSAGES, leaving is the reverse, and
            // colliding is SEND_MESSAGES twice.
            foreach (string state in states.Split(' '))
                map.body.messengers[0].SetState(Enum.Parse<MessengerState>(state));
            Run(map, 1);

            // The mover starts enabled and DISABLE is the only message sent, so enabled turning
            // false is the sign that the messenger fired.
            Assert.Equal(!sends, map.body.movers[0].enabled);
        }

        [Fact]
        public void MoverObeysTheMessagesItReceives()
        {
            MessageTypes[] messages = { MessageTypes.MOVE_TO_START_POSITION, MessageTypes.DESTROY,
                MessageTypes.ENABLE, MessageTypes.DISABLE, MessageTypes.RESET };
            string messengers = Lines(messages.Length.ToString(),
                Lines(messages.Select(m => Messenger(SendConditions.PLAYER_COLLIDING_WITH_VOLUME, m)).ToArray()));
            MAP map = LoadText(MapText("0", Mover(false), messengers));
            MOVER mover = map.body.movers[0];

            // Five updates leave the mover partway along its path. After MOVE_TO_START_POSITION,
            // ten further updates still find it at (0 0 0).
            Run(map, 5);
            Send(map, 0);
            Run(map, 10);
            Assert.Equal(Vector3.Zero, mover.currentPosition);

            // 60 damage leaves 40 life points, which falls in the 1..50 status, so the mover shows
            // BoxModel with CrackedMaterial.
            mover.Damage(60);
            Assert.Equal(new[] { 3, 3 }, new[] { mover.modelIndex, mover.materialIndex });
            Send(map, 1);
            Assert.True(mover.destroyed);
            Assert.Equal(new[] { 2, 4 }, new[] { mover.modelIndex, mover.materialIndex });
            Assert.False(mover.enabled);
            Send(map, 2);
            Assert.True(mover.enabled);
            Send(map, 3);
            Assert.False(mover.enabled);

            // RESET brings back full life, the enabled flag and the first status, and the mover
            // sets off again from the start: three updates put it at x 2.5.
            Send(map, 4);
            Assert.True(mover.enabled && !mover.destroyed && mover.lifePoints == 100);
            Assert.Equal(new[] { 3, 2 }, new[] { mover.modelIndex, mover.materialIndex });
            Run(map, 3);
            Assert.Equal(new Vector3(2.5F, 0, 0), mover.currentPosition);
        }

        [Fact]
        public void EmitterEmitsFadesAndEndsAfterItsLifeTime()
        {
            MAP map = LoadText(MapText(Emitter, "0", "0"));
            // The array is taken once. The later asserts see new fade values only because the
            // emitter keeps updating this same array in place.
            PARTICLE[] particles = map.body.emitters[0].particles;

            // Six steps of 0.05 s make 0.3 s, still inside the 500 ms life, so every particle is
            // visible and partly faded.
            Run(map, 6, 0.05F);
            Assert.Equal(EmitterStates.ENABLED, map.body.emitters[0].currentState);
            Assert.All(particles, p => Assert.True(p.visible && p.fadeAmount > 0 && p.fadeAmount < 1));
            Assert.True(particles[0].position.Y > 1 && particles[0].currentSize > 1);
            float fade = particles[0].fadeAmount;
            Run(map, 1, 0.05F);
            Assert.True(particles[0].fadeAmount > fade);

            // Forty more steps bring the total to 2.35 s, past the life and the half-second fade.
            // By then the emitter has disabled itself and no particle is visible.
            Run(map, 40, 0.05F);
            Assert.Equal(EmitterStates.DISABLED, map.body.emitters[0].currentState);
            Assert.DoesNotContain(particles, p => p.visible);
        }

        [Fact]
        public void EmitterCopyKeepsItsBlendingAndItsDisableRequest()
        {
            MAP map = LoadText(MapText(Emitter, "0", "0"));
            map.body.emitters[0].DisableWhenPossible();
            EMITTER copy;
            // The disable request is set before copying, so the copy disabling itself on its first
            // update shows that the request was carried over.
            EMITTER.Copy(ref map.body.emitters[0], out copy);

            Assert.Equal(EmitterBlendTypes.ADDITIVE, copy.blendMode);
            copy.Update(0.05F);
            Assert.Equal(EmitterStates.DISABLED, copy.currentState);
        }
    }
}
