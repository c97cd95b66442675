/*
 * Tests drive the menu manager, the message manager, the progress bar and the AuxLibrary helpers
 * with scripted pad and keyboard input and fixed time steps. Input and Rest write the static
 * GamePad and Keyboard state that the widgets read on their next Update. Each input test sets a
 * state, updates, and restores rest in a finally block so that a held button cannot leak into the
 * next test. Tap holds an input for one update and releases it on the next, because choices and
 * dismissals happen on the release. Shown reads the message manager's private list through
 * reflection to check layout and fading.
 */
using System.Collections.Generic;
using System.Reflection;
using AUX_LIBRARY;
using GUI_ELEMENTS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace SpacePong.Tests
{
    public class GuiWidgetsTests
    {
        /// <summary>
        /// Only pad One gets the button, with both sticks centred and both triggers at 0, so the
        /// pad state differs from rest by that button alone; the keyboard gets the single key, or
        /// no key for Keys.None.
        /// </summary>
        static void Input(Buttons button = Buttons.None, Keys key = Keys.None)
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button));
            Keyboard.SetState(new KeyboardState(key));
        }

        /// <summary>
        /// All four pads are cleared, not only pad One, because
        /// GamepadIsAtRest_NothingPressedNorMoved writes to pad Two; a leftover state on any pad
        /// would otherwise reach later tests.
        /// </summary>
        static void Rest()
        {
            for (int i = 0; i < 4; i++)
                GamePad.SetState((PlayerIndex)i, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0));
            Keyboard.SetState(new KeyboardState());
        }

        // ---------------------------------------------------------------- MENU_MANAGER

        const float Frame = 1f / 60f;

        /// <summary>
        /// Each call builds a fresh manager on the shared graphics device, so selection and timers
        /// never carry over between tests; the lists are shown in the order given, which is what
        /// selectedListIndex counts.
        /// </summary>
        static MENU_MANAGER Menu(params MENU_ITEM_LIST[] lists)
        {
            GraphicsDeviceManager graphics = GameDriver.Device();
            MENU_MANAGER menu = new MENU_MANAGER(ref graphics, new GameServiceContainer(), "menu.xgs", "menu.xwb", "menu.xsb");
            menu.menuItemLists.AddRange(lists);
            menu.Update(Frame); // at rest: the next input is read at once
            return menu;
        }

        /// <summary>
        /// Every item gets the same select cue and uses its name as its text, so
        /// GetSelectedItemName and GetChoosenItemName return exactly the strings passed here.
        /// </summary>
        static MENU_ITEM_LIST List(SelectionModes mode, params string[] names)
        {
            MENU_ITEM_LIST list = new MENU_ITEM_LIST { itemSelectionMode = mode };
            foreach (string name in names)
                list.elements.Add(new MENU_ITEM { name = name, text = name, onSelectCue = "MenuSelect" });
            return list;
        }

        // One frame with the input held, then one frame at rest.
        static void Tap(MENU_MANAGER menu, Buttons button = Buttons.None, Keys key = Keys.None)
        {
            // The press is read on the first update and the release on the second, so a test that
            // follows Tap sees the state after a complete press and release.
            Input(button, key);
            menu.Update(Frame);
            Rest();
            menu.Update(Frame);
        }

        [Fact]
        public void Menu_MovedWithPadAndKeys_ItemChosenOnReleaseOfA()
        {
            MENU_MANAGER menu = Menu(List(SelectionModes.UP_DOWN, "PLAY", "OPTIONS", "EXIT"));
            try
            {
                // A fresh press moves the selection on its first update, so one tap from PLAY
                // reaches OPTIONS.
                Tap(menu, Buttons.DPadDown);
                Assert.Equal("OPTIONS", menu.GetSelectedItemName());
                Assert.Equal(ItemImageStates.HOVER, menu.menuItemLists[0].elements[1].currentState); // its select cue played
                Assert.Equal(ItemImageStates.NORMAL, menu.menuItemLists[0].elements[0].currentState);

                // The keyboard arrow moves the selection just as the pad does.
                Tap(menu, key: Keys.Down);
                Assert.Equal("EXIT", menu.GetSelectedItemName());

                // The two steps are split, rather than using Tap, so that the choice can be
                // checked between the press and the release.
                Input(Buttons.A);
                menu.Update(Frame);
                Assert.Equal("NULL", menu.GetChoosenItemName()); // not on the press
                Rest();
                menu.Update(Frame);
                Assert.Equal("EXIT", menu.GetChoosenItemName()); // on the release
                menu.Update(Frame);
                Assert.Equal("NULL", menu.GetChoosenItemName()); // for one update only
            }
            finally { Rest(); }
        }

        [Fact]
        public void Menu_HeldDirectionRepeatsEveryUpdateRate_FreshPressMovesAtOnce()
        {
            MENU_MANAGER menu = Menu(List(SelectionModes.UP_DOWN, "A", "B", "C", "D"));
            try
            {
                // Four updates of 0.1 s with the button held: the first update moves at once
                // because the press is fresh, the next two do not move, and the fourth is the
                // first repeat.
                Input(Buttons.DPadDown);
                for (int i = 0; i < 3; i++)
                    menu.Update(0.1f);
                Assert.Equal(1, menu.menuItemLists[0].selectedItemIndex); // moved once in 300 ms
                menu.Update(0.1f);
                Assert.Equal(2, menu.menuItemLists[0].selectedItemIndex); // repeated after 200 ms held

                // One update at rest ends the hold, so the press that follows counts as fresh and
                // moves at once instead of waiting for the repeat delay.
                Rest();
                menu.Update(0.01f);
                Input(Buttons.DPadDown);
                menu.Update(0.01f);
                Assert.Equal(3, menu.menuItemLists[0].selectedItemIndex);
            }
            finally { Rest(); }
        }

        // Items: ON0, off1, ON2, off3. Forward skips off1 and stops before off3; back skips off1 and stops at the first.
        [Theory]
        [InlineData(SelectionModes.UP_DOWN, Buttons.DPadDown, Buttons.DPadUp)]
        [InlineData(SelectionModes.LEFT_RIGHT, Buttons.DPadRight, Buttons.DPadLeft)]
        public void Menu_DisabledItemsSkipped_SelectionStaysInsideTheList(SelectionModes mode, Buttons forward, Buttons back)
        {
            MENU_MANAGER menu = Menu(List(mode, "ON0", "off1", "ON2", "off3"));
            try
            {
                // Items are disabled by list index and item name; both disabled items lie after
                // the starting selection, so ON0 stays selected.
                menu.DisableItem(0, "off1");
                menu.DisableItem(0, "off3");
                int[] expected = { 2, 2, 0, 0 };
                Buttons[] presses = { forward, forward, back, back };
                // Each tap is checked before the next, so expected[i] is the index after
                // presses[i]: 2 after the first forward tap, still 2 after the second, then 0
                // twice going back.
                for (int i = 0; i < presses.Length; i++)
                {
                    Tap(menu, presses[i]);
                    Assert.Equal(expected[i], menu.menuItemLists[0].selectedItemIndex);
                }
            }
            finally { Rest(); }
        }

        [Fact]
        public void Menu_DisablingTheSelectedItemMovesTheSelection_EnablingMakesItReachable()
        {
            MENU_MANAGER menu = Menu(List(SelectionModes.UP_DOWN, "A", "B", "C"));
            try
            {
                // Moves from A to B, so that B is the selected item when it is disabled.
                Tap(menu, Buttons.DPadDown);
                menu.DisableItem(0, "B");
                Assert.Equal(2, menu.menuItemLists[0].selectedItemIndex); // the next enabled item
                menu.DisableItem(0, "C");
                Assert.Equal(0, menu.menuItemLists[0].selectedItemIndex); // none after: the previous one

                // With only A enabled, the selection sits at 0; enabling B and tapping down from
                // there reaches index 1, which shows that the item is selectable again.
                menu.EnableItem(0, "B");
                Tap(menu, Buttons.DPadDown);
                Tap(menu, key: Keys.Enter);
                Assert.Equal("B", menu.GetChoosenItemName()); // Enter chooses on its release
            }
            finally { Rest(); }
        }

        [Fact]
        public void Menu_ListSelectionBoundedToTheLists_OnlyTheSelectedListHovers()
        {
            MENU_MANAGER menu = Menu(List(SelectionModes.UP_DOWN, "L0"), List(SelectionModes.UP_DOWN, "R0", "R1"));
            // Left and right now move between the two lists, while up and down still move inside
            // each list.
            menu.itemListSelectionMode = SelectionModes.LEFT_RIGHT;
            try
            {
                // With two lists the index stays between 0 and 1: right twice gives 1 and then 1,
                // left twice gives 0 and then 0.
                int[] expected = { 1, 1, 0, 0 };
                Buttons[] presses = { Buttons.DPadRight, Buttons.DPadRight, Buttons.DPadLeft, Buttons.DPadLeft };
                for (int i = 0; i < presses.Length; i++)
                {
                    Tap(menu, presses[i]);
                    Assert.Equal(expected[i], menu.selectedListIndex);
                }
                // From list 0, right selects list 1 and down moves from R0 to R1 inside it.
                Tap(menu, Buttons.DPadRight);
                Tap(menu, Buttons.DPadDown);
                Assert.Equal("R1", menu.GetSelectedItemName());
                Assert.Equal(ItemImageStates.NORMAL, menu.menuItemLists[0].elements[0].currentState);
                Assert.Equal(ItemImageStates.HOVER, menu.menuItemLists[1].elements[1].currentState);
            }
            finally { Rest(); }
        }

        // Items 200 x 40 at (100, 200) and (100, 240): the list, 200 x 80, centred in a 1280 x 720 viewport.
        [Fact]
        public void MenuList_CenteredInTheViewportBySize()
        {
            MENU_ITEM_LIST list = List(SelectionModes.UP_DOWN, "A", "B");
            list.elements[0].destinationRectangle = new Rectangle(100, 200, 200, 40);
            list.elements[1].destinationRectangle = new Rectangle(100, 240, 200, 40);

            // The pair spans 200 x 80, so it is moved to x = (1280 - 200) / 2 = 540 and y = (720 -
            // 80) / 2 = 320; both items shift by the same (440, 120), which keeps their 40 px
            // spacing.
            list.CenterInViewport(new Viewport { Width = 1280, Height = 720 });

            Assert.Equal(new Rectangle(540, 320, 200, 40), list.elements[0].destinationRectangle);
            Assert.Equal(new Rectangle(540, 360, 200, 40), list.elements[1].destinationRectangle);
        }

        // ---------------------------------------------------------------- SPRITE_MESSAGE_MANAGER

        static List<SPRITE_MESSAGE> Shown(SPRITE_MESSAGE_MANAGER messages)
        {
            // The lookup goes by the name of a private instance field, so the helper returns null
            // or throws if that field is renamed; the list it returns is the manager's own, so
            // later updates show in it.
            FieldInfo field = typeof(SPRITE_MESSAGE_MANAGER).GetField("messagesList", BindingFlags.NonPublic | BindingFlags.Instance);
            return (List<SPRITE_MESSAGE>)field.GetValue(messages);
        }

        [Fact]
        public void Message_AddedFadesInAndIsDismissedOnReleaseOfX()
        {
            GraphicsDeviceManager graphics = GameDriver.Device();
            SPRITE_MESSAGE_MANAGER messages = new SPRITE_MESSAGE_MANAGER(ref graphics, new GameServiceContainer());
            try
            {
                // The message is given a position; the other tests use the overloads without one
                // or with alignment modes.
                messages.AddMessage("GAME SAVED", new Vector2(100, 50));
                messages.Draw();
                graphics.GraphicsDevice.Present();
                // The test device records what Present showed as a string, so this checks that the
                // message text reached the screen.
                Assert.Equal("screen: GAME SAVED", GraphicsDevice.LastScreen);

                SPRITE_MESSAGE message = Shown(messages)[0];
                // The colour's W component is the alpha, which starts at 0 and rises by 0.5 per
                // 0.1 s, that is 5 per second, until it is held at 1.
                Assert.Equal(0f, message.color.W);
                messages.Update(0.1f);
                Assert.Equal(0.5f, message.color.W);
                messages.Update(0.1f);
                messages.Update(0.1f);
                Assert.Equal(1f, message.color.W); // faded in after 0.2 s, then stays

                // A held X does not remove the message; the count drops only on the update that
                // sees X released.
                Input(Buttons.X);
                messages.Update(Frame);
                Assert.Equal(1, messages.GetMessagesCount());
                Rest();
                messages.Update(Frame);
                Assert.Equal(0, messages.GetMessagesCount());
                // With no messages left, Draw followed by Present leaves an empty screen string.
                messages.Draw();
                graphics.GraphicsDevice.Present();
                Assert.Equal("", GraphicsDevice.LastScreen);
            }
            finally { Rest(); }
        }

        [Theory]
        [InlineData(Buttons.Start, Keys.None)]
        [InlineData(Buttons.None, Keys.Enter)]
        public void Message_StackedBelowTheLast_DismissedNewestFirst(Buttons button, Keys key)
        {
            GraphicsDeviceManager graphics = GameDriver.Device();
            SPRITE_MESSAGE_MANAGER messages = new SPRITE_MESSAGE_MANAGER(ref graphics, new GameServiceContainer());
            try
            {
                // Both messages use the overload without a position or alignment, which gives the
                // rectangle that the next line asserts for the second one.
                messages.AddMessage("FIRST");
                messages.AddMessage("SECOND");
                Assert.Equal(new Rectangle(50, 50, 276, 326), Shown(messages)[1].destinationRectangle);

                // Start on the pad and Enter on the keyboard dismiss a message in the same way,
                // and only on release; the first dismissal removes SECOND, the newer one.
                Input(button, key);
                messages.Update(Frame);
                Rest();
                messages.Update(Frame);
                Assert.Equal("FIRST", Assert.Single(Shown(messages)).text);

                // The second press and release removes the remaining message, leaving none.
                Input(button, key);
                messages.Update(Frame);
                Rest();
                messages.Update(Frame);
                Assert.Equal(0, messages.GetMessagesCount());
            }
            finally { Rest(); }
        }

        // On the 1280x720 screen. A form is the text plus 10 px margins, at least 276 wide (the 256 px button and margins),
        // 326 high for one line; its ok button sits 10 px from its right and 20 px under the text.
        [Theory]
        [InlineData(AlignModes.LEFT, AlignModes.TOP, 5, 0, 0, 276)]
        [InlineData(AlignModes.RIGHT, AlignModes.BOTTOM, 5, 1004, 394, 276)]
        [InlineData(AlignModes.CENTER, AlignModes.CENTER, 5, 502, 197, 276)]
        [InlineData(AlignModes.RIGHT, AlignModes.CENTER, 20, 860, 197, 420)]
        public void Message_Aligned(AlignModes x, AlignModes y, int textLength, int expectedX, int expectedY, int expectedWidth)
        {
            // The 'W' strings only set the text width: by the rule above, the 20-character case is
            // 420 - 20 = 400 px of text, and the 5-character cases fall below the 276 minimum and
            // take that width.
            GraphicsDeviceManager graphics = GameDriver.Device();
            SPRITE_MESSAGE_MANAGER messages = new SPRITE_MESSAGE_MANAGER(ref graphics, new GameServiceContainer());

            // Right and bottom alignments place the form at the screen size minus its size: 1280 -
            // 276 = 1004 and 720 - 326 = 394; centring halves that gap, to 502 and 197; a 420-wide
            // form on the right gives 1280 - 420 = 860.
            messages.AddMessage(new string('W', textLength), x, y);

            SPRITE_MESSAGE message = Shown(messages)[0];
            Assert.Equal(new Vector2(expectedX, expectedY), message.position);
            Assert.Equal(new Rectangle(expectedX, expectedY, expectedWidth, 326), message.destinationRectangle);
            // The ok button is 256 x 256, placed at x + width - 266 (its width plus the 10 px
            // margin) and at y + 60.
            Assert.Equal(new Rectangle(expectedX + expectedWidth - 266, expectedY + 60, 256, 256), message.okRectangle);
        }

        // ---------------------------------------------------------------- PROGRESSBAR (a 256x256 placeholder texture)

        static PROGRESSBAR Bar(bool vertical)
        {
            GraphicsDeviceManager graphics = GameDriver.Device();
            ContentManager content = new ContentManager(new GameServiceContainer());
            // The bar sits at (20, 330) and starts full, with its destination rectangle the
            // texture's full 256 x 256.
            return new PROGRESSBAR(ref graphics, ref content, "Content\\TEXTURES\\boostBar", vertical, new Vector2(20, 330), 100);
        }

        [Fact]
        public void Bar_SetToAPercentageAtOnce_UpdateStepsTheDrawnBarTowardsIt()
        {
            PROGRESSBAR bar = Bar(false);
            Assert.Equal(new Rectangle(20, 330, 256, 256), bar.destinationRectangle);

            bar.SetPercentage(40); // Round(40 * 256 / 100) = 102 px
            // SetPercentage changes the size at once, so a single update with a whole second still
            // leaves 102, and the source rectangle is cut to the same width so the texture is
            // cropped rather than scaled.
            bar.Update(1f);
            Assert.Equal(new Rectangle(20, 330, 102, 256), bar.destinationRectangle);
            Assert.Equal(new Rectangle(0, 0, 102, 256), bar.sourceRectangle);

            // drawn 2 px short of its percentage: one pixel a frame duration
            bar.destinationRectangle.Width = bar.sourceRectangle.Width = 100;
            // With 50 ms per step, elapsed time adds up across updates: 30 ms gives no step, 60 ms
            // gives one (101), the next 50 ms gives another (102), and once the target is reached
            // further time changes nothing.
            bar.SetFrameDuration(50);
            int[] widths = { 100, 101, 102, 102 };
            float[] deltas = { 0.03f, 0.03f, 0.05f, 0.05f };
            for (int i = 0; i < deltas.Length; i++)
            {
                bar.Update(deltas[i]);
                Assert.Equal(widths[i], bar.destinationRectangle.Width);
                Assert.Equal(widths[i], bar.sourceRectangle.Width);
            }
        }

        // A vertical bar at (20, 330) fills from the bottom, 2.56 px a percent, clipped to the texture.
        [Theory]
        [InlineData(40, 154, 102)]
        [InlineData(0, 256, 0)]
        [InlineData(150, 0, 256)]
        public void Bar_VerticalFillsFromTheBottom(int percentage, int top, int height)
        {
            PROGRESSBAR bar = Bar(true);

            // At 40 percent the height is Round(102.4) = 102 and the top is 256 - 102 = 154, in
            // the source and the destination alike; 0 gives height 0 at the bottom edge, and 150
            // is clipped to the full 256 from the top.
            bar.SetPercentage(percentage);

            Assert.Equal(new Rectangle(20, 330 + top, 256, height), bar.destinationRectangle);
            Assert.Equal(new Rectangle(0, top, 256, height), bar.sourceRectangle);
        }

        // ---------------------------------------------------------------- AuxLibrary

        [Theory]
        [InlineData(MathHelper.Pi, MathHelper.Pi)]
        [InlineData(-MathHelper.Pi, -MathHelper.Pi)]
        [InlineData(1.5f * MathHelper.Pi, -0.5f * MathHelper.Pi)]
        [InlineData(-1.5f * MathHelper.Pi, 0.5f * MathHelper.Pi)]
        [InlineData(4 * MathHelper.Pi + 0.5f, 0.5f)]
        public void WrapAngle_IntoMinusPiToPi(float radians, float expected)
        {
            // Both ends of the range are kept, pi and -pi map to themselves; 1.5 pi maps to 1.5 pi
            // - 2 pi = -0.5 pi, and 4 pi + 0.5 maps to 0.5. Checked to 4 decimal places.
            Assert.Equal(expected, AuxLibrary.WrapAngle(radians), 4);
        }

        /// <summary>
        /// Round takes halves up, towards positive infinity: 2.5 gives 3 but -2.5 gives -2, and
        /// -2.7 gives -3. RoundToNextInteger is the ceiling: 2.49 gives 3 and -2.7 gives -2.
        /// DecimalPart keeps the sign, so -2.5 gives -0.5.
        /// </summary>
        [Theory]
        [InlineData(2.5f, 3, 3, 0.5f)]
        [InlineData(2.49f, 2, 3, 0.49f)]
        [InlineData(2f, 2, 2, 0f)]
        [InlineData(-2.5f, -2, -2, -0.5f)]
        [InlineData(-2.7f, -3, -2, -0.7f)]
        public void Round_HalfUp_RoundToNextInteger_Up_DecimalPart(float value, int rounded, int roundedUp, float decimalPart)
        {
            Assert.Equal(rounded, AuxLibrary.Round(value));
            Assert.Equal(roundedUp, AuxLibrary.RoundToNextInteger(value));
            Assert.Equal(decimalPart, AuxLibrary.DecimalPart(value), 4);
        }

        // Centres (0,0,0) and (3,4,0): 5 apart.
        [Theory]
        [InlineData(2f, 3f, true)]
        [InlineData(2f, 2.9f, false)]
        public void SpheresIntersection_TouchingCounts(float radius1, float radius2, bool expected)
        {
            // Radii 2 and 3 add up to exactly the distance of 5, which counts as intersecting; 2
            // and 2.9 add up to 4.9, short of 5.
            BoundingSphere sphere1 = new BoundingSphere(Vector3.Zero, radius1);
            BoundingSphere sphere2 = new BoundingSphere(new Vector3(3, 4, 0), radius2);
            Assert.Equal(expected, AuxLibrary.SpheresIntersection(ref sphere1, ref sphere2));
        }

        [Fact]
        public void LerpSpheres_InterpolatesCentreAndRadius()
        {
            BoundingSphere sphere1 = new BoundingSphere(Vector3.Zero, 2);
            BoundingSphere sphere2 = new BoundingSphere(new Vector3(8, -4, 4), 6);
            BoundingSphere result;
            // At 0.25 the centre is 0.25 * (8, -4, 4) = (2, -1, 1) and the radius is 2 + 0.25 * (6
            // - 2) = 3.
            AuxLibrary.LerpSpheres(ref sphere1, ref sphere2, 0.25f, out result);
            Assert.Equal(new Vector3(2, -1, 1), result.Center);
            Assert.Equal(3f, result.Radius);
        }

        [Fact]
        public void TitleSafeArea_CentredPercentageOfTheScreen()
        {
            GraphicsDeviceManager graphics = GameDriver.Device();
            // A factor of 0.9 gives 1152 x 648 out of 1280 x 720, offset by half the remainder:
            // (1280 - 1152) / 2 = 64 and (720 - 648) / 2 = 36.
            Assert.Equal(new Rectangle(64, 36, 1152, 648), AuxLibrary.GetTitleSafeArea(ref graphics, 0.9f));
        }

        // Rectangle (10, 20, 100, 50): both edges belong to it.
        [Theory]
        [InlineData(10f, 20f, true)]
        [InlineData(110f, 70f, true)]
        [InlineData(9f, 40f, false)]
        [InlineData(111f, 40f, false)]
        [InlineData(50f, 19f, false)]
        [InlineData(50f, 71f, false)]
        public void PointIsInsideRectangle_EdgesInside(float x, float y, bool expected)
        {
            // The rectangle runs from (10, 20) to (110, 70) inclusive, so the corner points count
            // as inside and one unit beyond any edge does not.
            Rectangle rectangle = new Rectangle(10, 20, 100, 50);
            Assert.Equal(expected, AuxLibrary.PointIsInsideRectangle(new Vector2(x, y), ref rectangle));
        }

        [Theory]
        [InlineData(Buttons.None, 0f, 0f, true)]
        [InlineData(Buttons.Start, 0f, 0f, false)]
        [InlineData(Buttons.DPadLeft, 0f, 0f, false)]
        [InlineData(Buttons.None, 0.2f, 0f, false)]
        [InlineData(Buttons.None, 0f, 0.1f, false)]
        public void GamepadIsAtRest_NothingPressedNorMoved(Buttons button, float rightStickY, float leftTrigger, bool expected)
        {
            try
            {
                // Pad Two gets a single change from rest per case, a button, a right stick offset
                // of 0.2 or a left trigger of 0.1, and any one of them makes the pad count as not
                // at rest.
                GamePad.SetState(PlayerIndex.Two, new GamePadState(Vector2.Zero, new Vector2(0, rightStickY), leftTrigger, 0, button));
                Assert.Equal(expected, AuxLibrary.GamepadIsAtRest(PlayerIndex.Two));
            }
            finally { Rest(); }
        }

        // Target at (3, 5, 4) from the origin, world up Y: the object's Z turns to the target's horizontal direction.
        [Fact]
        public void RotateToFace_ZTowardsTheTargetAroundTheUpAxis()
        {
            // The target's horizontal direction is (3, 0, 4) / 5 = (0.6, 0, 0.8), which the
            // object's Z must reach; its height of 5 is ignored, so Y stays world up.
            Matrix rotation = AuxLibrary.RotateToFace(new Vector3(3, 5, 4), Vector3.Zero, new Vector3(0, 1, 0));
            Vector3 z = Vector3.Transform(new Vector3(0, 0, 1), rotation);
            Vector3 y = Vector3.Transform(new Vector3(0, 1, 0), rotation);
            Vector3 x = Vector3.Transform(new Vector3(1, 0, 0), rotation);
            Assert.Equal(0f, Vector3.Distance(new Vector3(0.6f, 0, 0.8f), z), 5);
            Assert.Equal(0f, Vector3.Distance(new Vector3(0, 1, 0), y), 5);
            // X follows from Y cross Z: (0, 1, 0) x (0.6, 0, 0.8) = (0.8, 0, -0.6), so the
            // rotation stays right-handed and orthonormal.
            Assert.Equal(0f, Vector3.Distance(new Vector3(0.8f, 0, -0.6f), x), 5);
        }
    }
}
