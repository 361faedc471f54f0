/*
 * Checks how Controller turns gamepad and keyboard state into ButtonPressed events and positions.
 * Each test sets the shared static GamePad or Keyboard state, calls Update, and compares the
 * buttons that Listen collected. A button is raised only on the update where it goes from up to
 * down. Stick directions need more than one half, the D-pad overrides the stick axis by axis, and
 * each keyboard player has its own keys.
 */
using System.Collections.Generic;
using Meerkat.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Button = Meerkat.Util.Button;

namespace Meerkat.Tests
{
    public class ControllerTests
    {
        /// <summary>
        /// Subscribes before any Update and returns the list the handler fills in the order of
        /// raising, so a test can compare the whole sequence at once.
        /// </summary>
        private static List<Button> Listen(Controller controller)
        {
            List<Button> pressed = new List<Button>();
            controller.ButtonPressed += (sender, args) => pressed.Add(args.Button);
            return pressed;
        }

        /// <summary>
        /// Only pad Three is driven here, with the right stick at rest and both triggers at zero.
        /// </summary>
        private static void Pad(Vector2 left, params Buttons[] buttons)
        {
            GamePad.SetState(PlayerIndex.Three, new GamePadState(left, Vector2.Zero, 0, 0, buttons));
        }

        [Fact]
        public void GamepadRaisesEachPressOnceOnItsEdge()
        {
            // A is already held when the controller is made, so the first Update sees no edge: the
            // state at construction counts as the previous one.
            Pad(Vector2.Zero, Buttons.A);
            Controller controller = new Controller(PlayerIndex.Three);
            List<Button> pressed = Listen(controller);
            controller.Update();
            Assert.Empty(pressed);

            // With A still held, only B, X and Start are new, and they come out as Back, Buy and
            // Start, with Start raised first within one update. The repeated Update and the
            // release raise nothing, and pressing A again then raises Accept.
            Pad(Vector2.Zero, Buttons.A, Buttons.B, Buttons.X, Buttons.Start);
            controller.Update();
            controller.Update();
            Pad(Vector2.Zero);
            controller.Update();
            Pad(Vector2.Zero, Buttons.A);
            controller.Update();
            Assert.Equal(new[] { Button.Start, Button.Back, Button.Buy, Button.Accept }, pressed);
        }

        [Fact]
        public void StickDirectionsFireWhenCrossingHalfAndAgainOnlyAfterComingBack()
        {
            Controller controller = new Controller(PlayerIndex.Three);
            List<Button> pressed = Listen(controller);
            // Trace: 0.6 is over one half and gives Right, and 0.9 stays over it. 0.5 is not over
            // one half, so the direction counts as released and the next 0.6 gives Right again.
            // -0.6 gives Left. After that, positive Y gives Up and negative Y gives Down.
            float[] xs = { 0.6f, 0.9f, 0.5f, 0.6f, -0.6f };
            foreach (float x in xs)
            {
                Pad(new Vector2(x, 0));
                controller.Update();
            }
            Pad(new Vector2(0, 0.6f));
            controller.Update();
            Pad(new Vector2(0, -0.6f));
            controller.Update();
            Assert.Equal(new[] { Button.Right, Button.Right, Button.Left, Button.Up, Button.Down }, pressed);
        }

        [Fact]
        public void DPadOverridesTheStickOnItsAxisWithDownBeforeUp()
        {
            // With both Up and Down held, Y comes out -1 and the stick's 0.4 is dropped while X
            // keeps 0.3. In the same way Left wins over Right on X. GetPosition already works on a
            // new controller before any Update.
            Pad(new Vector2(0.3f, 0.4f), Buttons.DPadUp, Buttons.DPadDown);
            Assert.Equal(new Vector2(0.3f, -1), new Controller(PlayerIndex.Three).GetPosition());
            Pad(new Vector2(0.3f, 0.4f), Buttons.DPadLeft, Buttons.DPadRight);
            Assert.Equal(new Vector2(-1, 0.4f), new Controller(PlayerIndex.Three).GetPosition());
            // A default GamePadState reads as disconnected.
            GamePad.SetState(PlayerIndex.Three, new GamePadState());
            Assert.False(new Controller(PlayerIndex.Three).IsConnected);
        }

        [Theory]
        [InlineData(PlayerIndex.One, new[] { Keys.Escape, Keys.Q, Keys.R, Keys.A, Keys.D, Keys.S, Keys.W })]
        [InlineData(PlayerIndex.Two, new[] { Keys.Space, Keys.Back, Keys.Enter, Keys.Left, Keys.Right, Keys.Down, Keys.Up })]
        public void EachPlayerHasItsOwnKeySet(PlayerIndex player, Keys[] keys)
        {
            Controller controller = new Controller(player, ControllerType.Keyboard);
            // The other keyboard player and a keyboard controller for Three read the same keyboard
            // and must raise nothing.
            Controller other = new Controller(player == PlayerIndex.One ? PlayerIndex.Two : PlayerIndex.One, ControllerType.Keyboard);
            Controller third = new Controller(PlayerIndex.Three, ControllerType.Keyboard);
            List<Button> pressed = Listen(controller);
            List<Button> other_pressed = Listen(other);
            List<Button> third_pressed = Listen(third);

            // Each key is held for one update and released for the next, so every key gives
            // exactly one edge.
            foreach (Keys key in keys)
            {
                Keyboard.SetState(new KeyboardState(key));
                controller.Update();
                other.Update();
                third.Update();
                Keyboard.SetState(new KeyboardState());
                controller.Update();
                other.Update();
                third.Update();
            }
            Assert.Equal(new[] { Button.Start, Button.Back, Button.Accept, Button.Left, Button.Right, Button.Down, Button.Up }, pressed);
            Assert.Empty(other_pressed);
            Assert.Empty(third_pressed);

            // keys[6] and keys[4] are this player's Up and Right. Held together they give a
            // diagonal of length one to three decimals, not (1, 1).
            Keyboard.SetState(new KeyboardState(keys[6], keys[4]));
            Vector2 position = controller.GetPosition();
            Assert.Equal(1, position.Length(), 3);
            Assert.True(position.X > 0 && position.Y > 0);
            Assert.Equal(Vector2.Zero, other.GetPosition());
            Assert.Equal(Vector2.Zero, controller.GetEffect());
            // Three has no keys of its own, yet it still counts as connected.
            Assert.True(third.IsConnected);
            // Keyboard state is static, so it is left empty for the tests that follow.
            Keyboard.SetState(new KeyboardState());
        }
    }
}
