/*
 * Tests GAME_WORLD directly, without the menus. Each test builds a fresh world with
 * GameDriver.NewWorld, which resets the shared statics first. It then places balls, bonuses, stars
 * or pad states by hand and advances the world with GameDriver.Update at a fixed 1/60 second per
 * call. Finally it checks scores, jackpot, world state, ball velocities and which sounds are
 * playing. Pads set with Hold or GamePad.SetState stay as set through every later update until set
 * back to GameDriver.AtRest, so tests release them before measuring anything else. Frame counts
 * are seconds times 60, so 9 * 60 is nine seconds of play.
 */
using GAME_MAP;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using XNA_SIMPLE_ENGINE;

namespace SpacePong.Tests
{
    public class GameWorldTests
    {
        /// <summary>
        /// The Y given to every placed ball; only X and Z change between tests.
        /// </summary>
        const float BallY = -2.6f;

        // A match between two humans (pads at rest) whose first ball waits in the centre.
        static GAME_WORLD Match()
        {
            GAME_WORLD world = GameDriver.NewWorld(false);
            world.InitializeMatch(false);
            Place(world, 0, new Vector3(0, BallY, 0), Vector3.Zero, -1);
            return world;
        }

        /// <summary>
        /// Sets position, velocity and the collision sphere's centre together, so the sphere is not
        /// left where the ball was. lastHitPlayer is the index of the player credited with the last
        /// hit, or -1 for none; the goal tests show that it decides whether reaching a wall scores.
        /// </summary>
        static void Place(GAME_WORLD world, int ball, Vector3 position, Vector3 velocity, int lastHitPlayer)
        {
            world.balls[ball].position = position;
            world.balls[ball].velocity = velocity;
            world.balls[ball].collisionSphere.Center = position;
            world.balls[ball].lastHitPlayerIndex = lastHitPlayer;
        }

        // an active bonus under the ball waiting in the centre
        static BONUS_PLACE AddActiveBonus(GAME_WORLD world, BonusType type)
        {
            Vector3 position = new Vector3(0, -10, 0);
            BONUS_PLACE bonus = new BONUS_PLACE(ref position, type);
            bonus.SetState(BonusPlaceStates.ACTIVE);
            world.bonusPlaces.Add(bonus);
            return bonus;
        }

        /// <summary>
        /// Replaces the pad's whole state (left trigger, left stick and held buttons), which then
        /// holds for every update until the pad is set back to rest.
        /// </summary>
        static void Hold(PlayerIndex player, float leftTrigger, Vector2 stick, params Buttons[] buttons)
        {
            GamePad.SetState(player, new GamePadState(stick, Vector2.Zero, leftTrigger, 0, buttons));
        }

        [Fact]
        public void TablesWrapAroundAndMoveTheLights()
        {
            // There are two tables: next from table 1 wraps to 0, and previous from 0 wraps to 1.
            // Each change also moves the map's first two lights, checked here both by position and
            // by collision sphere centre.
            GAME_WORLD world = Match();
            world.SelectNextFloor();
            Assert.Equal(1, world.currentFloor);
            Assert.Equal(world.mainMap.GetMaterialIndex("Table1FloorMaterial"), world.floorMaterial);
            Assert.Equal(new Vector3(0, 150, -150), world.mainMap.body.lights[0].position);
            Assert.Equal(new Vector3(0, 150, 150), world.mainMap.body.lights[1].collisionSphere.Center);

            world.SelectNextFloor();
            Assert.Equal(0, world.currentFloor);
            Assert.Equal(new Vector3(-250, 150, 0), world.mainMap.body.lights[0].position);

            world.SelectPreviousFloor();
            Assert.Equal(1, world.currentFloor);
        }

        [Fact]
        public void DrawnFrameShowsScoresAndJackpot()
        {
            GAME_WORLD world = Match();
            world.players[0].player.score = 42;
            // Read by name through reflection, so the test draws with the same manager the world
            // was built with.
            GraphicsDeviceManager graphics = GameDriver.Field<GraphicsDeviceManager>(world, "graphics");

            world.DrawIngameScreenContent(ref graphics);
            world.DrawDistortionMap(ref graphics);
            world.Draw(ref graphics);
            // Present composes the texts drawn since the last frame into GameDriver.Screen;
            // without it the assert would read an earlier frame's line.
            graphics.GraphicsDevice.Present();

            // 2 : 00 is the 120-second limit ResetState sets, and JACKPOT 10 is the jackpot a new
            // match starts with.
            Assert.Contains("PLAYER 1 | 42 | PLAYER 2 | 0 | JACKPOT | 10 | 2 : 00 | BALLS 1", GameDriver.Screen);
        }

        [Fact]
        public void IntroCountsDownThenThePlayStartsWithTheMusic()
        {
            GAME_WORLD world = Match();
            world.InitializeMatch(true);
            Assert.Equal(WorldStates.INTRO, world.currentState);
            Assert.True(world.gameAudio.ready.IsPlaying);

            // The intro ends between frame 170 and frame 185, about 2.83 to 3.08 seconds, and play
            // then starts with the background music.
            GameDriver.Update(world, 170);
            Assert.Equal(WorldStates.INTRO, world.currentState);
            GameDriver.Update(world, 15);
            Assert.Equal(WorldStates.INGAME, world.currentState);
            Assert.True(world.gameAudio.bgMusic.IsPlaying);
        }

        [Theory]
        [InlineData(false, 11)]
        [InlineData(true, 23)]
        public void HitReflectsTheBallAndHarderHitsGrowTheJackpotMore(bool rotating, int jackpot)
        {
            GAME_WORLD world = Match();
            PLAYER player = world.players[0].player;
            if (rotating)
            {
                // Holding A with the shuttle turned to 0.8 makes the hit a rotating one; otherwise
                // the hit is plain.
                Hold(PlayerIndex.One, 0, Vector2.Zero, Buttons.A);
                player.rotationY = 0.8f;
            }
            // The ball starts 33 to the right of player 1, moving left at 30, so the single update
            // registers the hit.
            Place(world, 0, new Vector3(player.position.X + 33, BallY, 0), new Vector3(-30, 0, 0), -1);

            GameDriver.Update(world, 1);
            GamePad.SetState(PlayerIndex.One, GameDriver.AtRest);

            Assert.Equal(0, world.balls[0].lastHitPlayerIndex);
            Assert.True(world.balls[0].velocity.X > 0);
            // From the starting jackpot of 10, a plain hit gives 11 and a rotating one 23; only
            // the rotating hit makes the ball super fast.
            Assert.Equal(jackpot, world.ingameScreenGui.totalJackpot);
            Assert.Equal(rotating, world.balls[0].superFast);
            Assert.True(world.gameAudio.ballHit.IsPlaying);
        }

        [Fact]
        public void GoalOnTheOpponentsWallGrabsTheJackpot()
        {
            GAME_WORLD world = Match();
            world.ingameScreenGui.totalJackpot = 25;
            // The ball is near the wall at X 470, moving toward it, last hit by player 1 (index
            // 0). Within 10 frames this scores the 25 set above, the jackpot returns to its start
            // value and the ball comes back.
            Place(world, 0, new Vector3(470, BallY, 200), new Vector3(30, 0, 0), 0);

            GameDriver.Update(world, 10);

            Assert.Equal(25, world.players[0].player.score);
            Assert.Equal(GAME_WORLD.startJackpot, world.ingameScreenGui.totalJackpot);
            Assert.True(world.balls[0].velocity.X < 0);
            Assert.Equal(1, world.balls[0].goalsCount);
            Assert.True(world.gameAudio.goal.IsPlaying);
            Assert.Single(world.shockwaves);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(-1)]
        public void AutogoalOrUntouchedBallOnlyBounces(int lastHitPlayer)
        {
            GAME_WORLD world = Match();
            // Same shot as the goal test, but last hit by player 2 (index 1) or by nobody (-1), so
            // nobody scores and the ball only bounces.
            Place(world, 0, new Vector3(470, BallY, 200), new Vector3(30, 0, 0), lastHitPlayer);

            GameDriver.Update(world, 10);

            Assert.Equal(0, world.players[0].player.score + world.players[1].player.score);
            Assert.Equal(0, world.balls[0].goalsCount);
            Assert.True(world.balls[0].velocity.X < 0);
        }

        [Fact]
        public void QuickSecondGoalIsACombo()
        {
            GAME_WORLD world = Match();
            Place(world, 0, new Vector3(470, BallY, 200), new Vector3(30, 0, 0), 0);
            GameDriver.Update(world, 10);
            Place(world, 0, new Vector3(470, BallY, 200), new Vector3(30, 0, 0), 0);
            GameDriver.Update(world, 10);

            Assert.Equal(2, world.players[0].player.comboCount);
            // Two goals 10 frames apart make a combo of 2. The expected 30 is the first goal's
            // jackpot of 10 plus twice the 10 the jackpot has returned to.
            Assert.Equal(10 + 2 * 10, world.players[0].player.score);
            Assert.Equal("GOOD!", world.complimentText);
            Assert.True(world.gameAudio.combo.IsPlaying);

            // later than the combo time a goal starts again from one
            GameDriver.Update(world, (int)(GAME_WORLD.comboTime * 60) + 1);
            Place(world, 0, new Vector3(470, BallY, 200), new Vector3(30, 0, 0), 0);
            GameDriver.Update(world, 10);
            // After more than comboTime seconds (comboTime * 60 frames plus one), a goal counts as
            // a combo of 1 again.
            Assert.Equal(1, world.players[0].player.comboCount);
        }

        [Fact]
        public void WallsAndBumpersBounceTheBall()
        {
            GAME_WORLD world = Match();
            // Moving in +Z at Z 200, the ball meets the side wall within 10 frames and must come
            // back with a negative Z velocity; the wall hit plays the bumper sound.
            Place(world, 0, new Vector3(200, BallY, 200), new Vector3(0, 0, 30), -1);
            GameDriver.Update(world, 10);
            Assert.True(world.balls[0].velocity.Z < 0);
            Assert.True(world.gameAudio.bumperHit.IsPlaying);

            // the bumper around (0 0 -170)
            Place(world, 0, new Vector3(0, BallY, -110), new Vector3(0, 0, -30), -1);
            GameDriver.Update(world, 10);
            Assert.True(world.balls[0].velocity.Z > 0);
            // -150 + 16.5 is -133.5, so the ball must have turned back before passing that Z.
            Assert.True(world.balls[0].position.Z > -150 + 16.5f);
        }

        [Fact]
        public void BallsBounceOffEachOther()
        {
            GAME_WORLD world = Match();
            world.balls[1] = world.balls[0];
            // The count goes to 2 so that the update also handles slot 1.
            world.ballsCount = 2;
            // The balls start 60 apart and close at 20 each, so after 10 frames each must be
            // moving back the way it came.
            Place(world, 0, new Vector3(-30, BallY, 0), new Vector3(20, 0, 0), -1);
            Place(world, 1, new Vector3(30, BallY, 0), new Vector3(-20, 0, 0), -1);

            GameDriver.Update(world, 10);

            Assert.True(world.balls[0].velocity.X < 0);
            Assert.True(world.balls[1].velocity.X > 0);
            Assert.True(world.gameAudio.ballsCollision.IsPlaying);
        }

        [Fact]
        public void Add10BonusGrowsTheJackpotAndDisappears()
        {
            GAME_WORLD world = Match();
            BONUS_PLACE bonus = AddActiveBonus(world, BonusType.ADD_10);

            // One update is enough for the ball to take the bonus. The jackpot grows by 10 at once
            // and the place starts disappearing; the next 60 frames remove it.
            GameDriver.Update(world, 1);

            Assert.Equal(GAME_WORLD.startJackpot + 10, world.ingameScreenGui.totalJackpot);
            Assert.Equal(BonusPlaceStates.DISAPPERAING, bonus.currentState);
            GameDriver.Update(world, 60);
            Assert.Empty(world.bonusPlaces);
        }

        [Fact]
        public void BonusPlacesAppearOnTheTableAtItsRate()
        {
            GAME_WORLD world = Match();
            world.SelectFloor(1);
            // bonusSpawnRate is in seconds. Two frames past it, exactly one place must exist, at
            // one of table 1's spawn points.
            GameDriver.Update(world, (int)(world.gameFloors[1].bonusSpawnRate * 60) + 2);

            BONUS_PLACE bonus = Assert.Single(world.bonusPlaces);
            Assert.Contains(world.gameFloors[1].bonusSpawnPoints, spawnPoint => spawnPoint.position == bonus.position);
        }

        [Fact]
        public void MultiballAddsABallThatEndsAfterAFewGoals()
        {
            GAME_WORLD world = Match();
            AddActiveBonus(world, BonusType.MULTIBALL);
            GameDriver.Update(world, 1);
            Assert.Equal(2, world.ballsCount);

            // Both balls get the goal count, so the check holds whichever slot the added ball
            // took. After one update, one ball is left and one explosion is shown.
            world.balls[0].goalsCount = GAME_WORLD.addedBallGoals;
            world.balls[1].goalsCount = GAME_WORLD.addedBallGoals;
            GameDriver.Update(world, 1);

            Assert.Equal(1, world.ballsCount);
            Assert.Single(world.explosions);
        }

        [Fact]
        public void SuperFastBallDropsStarsThatGrowTheJackpotWhenHit()
        {
            GAME_WORLD world = Match();
            // Moving at 55 in Z for half a second, a super fast ball must leave trail elements and
            // play its burning sound.
            Place(world, 0, new Vector3(0, BallY, 0), new Vector3(0, 0, 55), -1);
            world.balls[0].superFast = true;
            GameDriver.Update(world, 30);
            Assert.NotEmpty(world.trailElements);
            Assert.True(world.gameAudio.burningBall.IsPlaying);

            world.trailElements.Clear();
            Vector3 position = new Vector3(-200, -15, 50), direction = Vector3.Zero;
            Vector4 color = Vector4.One;
            TRAIL_ELEMENT_BONUS star = new TRAIL_ELEMENT_BONUS(ref position, ref direction, ref color, ref color, 0);
            world.trailElements.Add(star);
            // The resting ball is placed right over the star at (-200, -15, 50), so the first
            // update takes it: the jackpot grows by starJackpot and the star is removed.
            Place(world, 0, new Vector3(-200, BallY, 50), Vector3.Zero, -1);
            int jackpot = world.ingameScreenGui.totalJackpot;
            GameDriver.Update(world, 1);

            Assert.Equal(jackpot + GAME_WORLD.starJackpot, world.ingameScreenGui.totalJackpot);
            Assert.Empty(world.trailElements);
        }

        [Fact]
        public void StarsEndAfterTheirLife()
        {
            GAME_WORLD world = Match();
            Vector3 position = new Vector3(-200, -15, 50), direction = Vector3.Zero;
            Vector4 color = Vector4.One;
            world.trailElements.Add(new TRAIL_ELEMENT_BONUS(ref position, ref direction, ref color, ref color, 0));

            // A star must still exist after 9 seconds and be gone after 11, so its life ends
            // between the two.
            GameDriver.Update(world, 9 * 60);
            Assert.Single(world.trailElements);
            GameDriver.Update(world, 2 * 60);
            Assert.Empty(world.trailElements);
        }

        [Fact]
        public void BallKeptTenSecondsInAHalfExplodesAndTheOtherPlayerGrabsTheJackpot()
        {
            GAME_WORLD world = Match();
            world.ingameScreenGui.totalJackpot = 30;
            // The ball rests in player 1's half (negative X). After 9 seconds nothing has
            // happened; after 601 frames, just over 10 seconds, it has exploded and player 2 has
            // taken the 30.
            Place(world, 0, new Vector3(-200, BallY, 100), Vector3.Zero, -1);

            GameDriver.Update(world, 9 * 60);
            Assert.Equal(0, world.players[1].player.score);
            GameDriver.Update(world, 61);

            Assert.Equal(30, world.players[1].player.score);
            Assert.Equal(0, world.players[0].player.score);
            Assert.Equal(GAME_WORLD.startJackpot, world.ingameScreenGui.totalJackpot);
            // The ball restarts near the centre (|X| under 20), while the explosion is centred
            // within 0.01 of where the ball was.
            Assert.True(System.Math.Abs(world.balls[0].position.X) < 20);
            BoundingBox emitArea = Assert.Single(world.explosions).emitter.trasformedEmitArea;
            Assert.True(Vector3.Distance(new Vector3(-200, BallY, 100), (emitArea.Min + emitArea.Max) / 2) < 0.01f);
            Assert.True(world.gameAudio.blow.IsPlaying);
        }

        [Fact]
        public void TimeLimitBeepsAndEndsWhenTheScoresDiffer()
        {
            GAME_WORLD world = GameDriver.NewWorld(false);
            ENGINE_GLOBALS.currentTimeLimit = 60;
            world.InitializeMatch(false);
            Place(world, 0, new Vector3(0, BallY, 0), Vector3.Zero, -1);

            GameDriver.Update(world, 1);
            // With a 60-second limit, one frame shows 0 : 59, so the clock shows the whole seconds
            // left.
            Assert.Equal("0 : 59", world.timer.GetTimeString());

            ENGINE_GLOBALS.currentTimeLimit = 3;
            world.InitializeMatch(false);
            Place(world, 0, new Vector3(0, BallY, 0), Vector3.Zero, -1);
            GameDriver.Update(world, 150);
            Assert.True(world.timer.TimeIsUp());
            Assert.True(world.gameAudio.timeBeep.IsPlaying);
            // Time is up and the beep plays, but with both scores at 0 the match goes on.
            Assert.Equal(WorldStates.INGAME, world.currentState);

            // equal scores: the next goal decides
            Place(world, 0, new Vector3(-470, BallY, 200), new Vector3(-30, 0, 0), 1);
            // Player 2 (index 1) scores on the wall at X -470, which ends the match with player 2
            // as the winner.
            GameDriver.Update(world, 10);
            Assert.Equal(WorldStates.MATCH_ENDING, world.currentState);
            Assert.Equal(1, world.winnerIndex);
        }

        [Fact]
        public void ScoreLimitEndsWhenAScoreReachesIt()
        {
            GAME_WORLD world = GameDriver.NewWorld(false);
            ENGINE_GLOBALS.currentGameMode = GameModes.SCORE_LIMIT;
            ENGINE_GLOBALS.currentScoreLimit = 100;
            world.InitializeMatch(false);
            Place(world, 0, new Vector3(0, BallY, 0), Vector3.Zero, -1);

            world.players[1].player.score = 99;
            // A score of 99 against a limit of 100 keeps the match going for 200 frames, while 100
            // ends it within one update, so reaching the limit is enough.
            GameDriver.Update(world, 200);
            Assert.Equal(WorldStates.INGAME, world.currentState);

            world.players[1].player.score = 100;
            GameDriver.Update(world, 1);
            Assert.Equal(WorldStates.MATCH_ENDING, world.currentState);
            Assert.Equal(1, world.winnerIndex);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TriggersSpendBoostUnlessInfinite(bool infiniteBoost)
        {
            GAME_WORLD world = Match();
            ENGINE_GLOBALS.infiniteBoost = infiniteBoost;
            // The left trigger is held fully for half a second. With infinite boost the points
            // stay at 100, otherwise they fall below it; the left bar shows the points truncated
            // to an int.
            Hold(PlayerIndex.One, 1, Vector2.Zero);
            GameDriver.Update(world, 30);
            GamePad.SetState(PlayerIndex.One, GameDriver.AtRest);

            float boost = world.players[0].player.boostPoints;
            Assert.Equal(infiniteBoost, boost == 100);
            Assert.Equal((int)boost, world.ingameScreenGui.leftBoostBar.percentage);

            // the triggers released, the shuttle goes as fast as one that never boosted
            float distance = StickUpDistance(world);
            // The distance is measured before Match() runs here, because Match resets the shared
            // settings and pads. Agreement to three decimals means spent boost leaves the stick
            // speed unchanged.
            Assert.Equal(StickUpDistance(Match()), distance, 3);
        }

        // how far player 1 goes in 10 updates with the stick pushed up and no trigger
        static float StickUpDistance(GAME_WORLD world)
        {
            // Only Z is compared: the distance along the table in 10 updates, a sixth of a second.
            float z = world.players[0].player.position.Z;
            Hold(PlayerIndex.One, 0, new Vector2(0, 1));
            GameDriver.Update(world, 10);
            GamePad.SetState(PlayerIndex.One, GameDriver.AtRest);
            return world.players[0].player.position.Z - z;
        }

        [Fact]
        public void PlayersStayInTheirOwnHalf()
        {
            GAME_WORLD world = Match();
            Hold(PlayerIndex.One, 0, new Vector2(1, 1));
            Hold(PlayerIndex.Two, 0, new Vector2(-1, -1));
            // After three seconds pushing toward the centre line and the table's ends, each
            // shuttle stops 40 from the centre in X and 60 inside the playing field in Z.
            GameDriver.Update(world, 180);
            GamePad.SetState(PlayerIndex.One, GameDriver.AtRest);
            GamePad.SetState(PlayerIndex.Two, GameDriver.AtRest);

            Assert.Equal(-40, world.players[0].player.position.X);
            Assert.Equal(40, world.players[1].player.position.X);
            Assert.Equal(world.playingField.Min.Z + 60, world.players[0].player.position.Z);
            Assert.Equal(world.playingField.Max.Z - 60, world.players[1].player.position.Z);
        }

        [Fact]
        public void CpuPlayerReturnsTheBall()
        {
            GAME_WORLD world = GameDriver.NewWorld(true);
            ENGINE_GLOBALS.difficultyLevel = Difficulty.HARD;
            world.InitializeMatch(false);
            // On HARD, the ball heads toward player 2 (positive X) after player 1's hit. The loop
            // stops at the first frame player 2 is credited, or after 240 frames (4 seconds).
            Place(world, 0, new Vector3(0, BallY, 120), new Vector3(30, 0, -10), 0);

            for (int frame = 0; frame < 240 && world.balls[0].lastHitPlayerIndex != 1; frame++)
                GameDriver.Update(world, 1);

            Assert.Equal(1, world.balls[0].lastHitPlayerIndex);
            Assert.True(world.balls[0].velocity.X < 0);
            Assert.Equal(0, world.players[0].player.score);
        }

        [Fact]
        public void MessengersKnowWhenAPlayerEntersAndLeaves()
        {
            GAME_WORLD world = Match();
            MESSENGER messenger = new MESSENGER();
            // The detection sphere has radius 10 and sits on player 1's position. One update later
            // the messenger sends messages; once the sphere is moved to the origin, it returns to
            // EMPTY and keeps SEND_MESSAGES as its previous state.
            messenger.detectionSphere = new BoundingSphere(world.players[0].player.position, 10);
            world.mainMap.body.messengers = new MESSENGER[] { messenger };
            world.mainMap.body.messengersCount = 1;

            GameDriver.Update(world, 1);
            Assert.Equal(MessengerState.SEND_MESSAGES, messenger.currentState);

            messenger.detectionSphere.Center = new Vector3(0, 0, 0);
            GameDriver.Update(world, 1);
            Assert.Equal(MessengerState.EMPTY, messenger.currentState);
            Assert.Equal(MessengerState.SEND_MESSAGES, messenger.oldState);
        }
    }
}
