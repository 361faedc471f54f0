using System.Collections.Generic;
using System.Linq;
using Meerkat.Engine;
using Meerkat.Engine.Logic;
using Meerkat.Menus;
using Meerkat.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Meerkat.Tests
{
    /// <summary>
    /// Drives the real Application frame by frame with the pads a test sets, and reads what the
    /// frames drew and played. The game's singletons are shared, so each test starts with Reset.
    /// </summary>
    internal static class Play
    {
        /// <summary>
        /// What the engine set up when it was made, in trial mode.
        /// </summary>
        public static readonly GameSettings s_settings;
        public static readonly int s_item_type_count;

        static Play()
        {
            Guide.SetTrialMode(true);
            s_settings = Engine.Engine.Instance.GameSettings;
            s_item_type_count = Item.ItemTypeCount;
        }

        public static Application App { get { return Application.Instance; } }
        public static IState Top { get { return App.States.Peek(); } }
        public static ILogic Logic { get { return Engine.Engine.Instance.Logic; } }
        public static List<string> Cues { get { return SoundBank.Started; } }
        public static List<string> Texts { get { return SpriteBatch.Drawn.Where(d => d.Text != null).Select(d => d.Text).ToList(); } }

        /// <summary>
        /// Leaves any match through its menus, then starts the program afresh: trial, nobody
        /// signed in, pads One and Two connected with nothing held, and the first frame run.
        /// </summary>
        public static void Reset()
        {
            Guide.SetTrialMode(true);
            Connect(PlayerIndex.One, PlayerIndex.Two);
            Leave();
            Guide.MarketplaceShownFor = null;
            Gamer.SignedInGamers.SetGamer(PlayerIndex.Two, null);
            Keyboard.SetState(new KeyboardState());
            Item.ItemTypeCount = s_item_type_count;
            Engine.Engine.Instance.GameSettings = s_settings;
            UseRandom(new System.Random(7));
            App.ExitRequested = false;
            App.States.Clear();
            Menu.SetController(new AnyController());
            Cues.Clear();
            Frames(1);
        }

        /// <summary>
        /// The game draws every chance from Application.Random.
        /// </summary>
        public static void UseRandom(System.Random random)
        {
            typeof(Application).GetField("m_random", System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance).SetValue(App, random);
        }

        /// <summary>
        /// The given pads are connected with nothing held; the others are not connected.
        /// </summary>
        public static void Connect(params PlayerIndex[] pads)
        {
            for (PlayerIndex pad = PlayerIndex.One; pad <= PlayerIndex.Four; ++pad)
                GamePad.SetState(pad, pads.Contains(pad) ? new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0) : new GamePadState());
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; ++i)
                App.RunOneFrame();
        }

        /// <summary>
        /// Holds the sticks and buttons for the frames given; they stay held afterwards.
        /// </summary>
        public static void Hold(PlayerIndex pad, Vector2 left, Vector2 right, int frames, params Buttons[] buttons)
        {
            GamePad.SetState(pad, new GamePadState(left, right, 0, 0, buttons));
            Frames(frames);
        }

        /// <summary>
        /// One frame pressed, one released.
        /// </summary>
        public static void Press(PlayerIndex pad, params Buttons[] buttons)
        {
            Hold(pad, Vector2.Zero, Vector2.Zero, 1, buttons);
            Hold(pad, Vector2.Zero, Vector2.Zero, 1);
        }

        /// <summary>
        /// Pushes the left stick one way for a frame, then lets it go.
        /// </summary>
        public static void Push(PlayerIndex pad, float x, float y)
        {
            Hold(pad, new Vector2(x, y), Vector2.Zero, 1);
            Hold(pad, Vector2.Zero, Vector2.Zero, 1);
        }

        public static bool Drew(string asset)
        {
            return SpriteBatch.Drawn.Any(d => d.Texture == "Images/" + asset);
        }

        public static DrawRecord Text(string text)
        {
            return SpriteBatch.Drawn.Single(d => d.Text == text);
        }

        public static int Until(System.Func<bool> condition, int most)
        {
            for (int i = 0; i < most; ++i)
            {
                if (condition())
                    return i;
                Frames(1);
            }
            Assert.Fail("Still waiting after " + most + " frames.");
            return most;
        }

        /// <summary>
        /// From the start, skips the splash to the main menu.
        /// </summary>
        public static void ToMainMenu()
        {
            Reset();
            Press(PlayerIndex.One, Buttons.A);
            Until(() => Top == MainMenu.Instance, 100);
        }

        /// <summary>
        /// To the main menu, then a match with the settings changed as given.
        /// </summary>
        public static void StartMatch(System.Func<GameSettings, GameSettings> change)
        {
            ToMainMenu();
            Engine.Engine.Instance.GameSettings = change(Engine.Engine.Instance.GameSettings);
            PickSidesAndPlay();
        }

        /// <summary>
        /// New Game, pad One picks Red and pad Two Blue, both accept: the match starts.
        /// </summary>
        public static void StartMatch()
        {
            StartMatch(settings => settings);
        }

        /// <summary>
        /// From the main menu with New Game focused.
        /// </summary>
        public static void PickSidesAndPlay()
        {
            Press(PlayerIndex.One, Buttons.A);
            Push(PlayerIndex.One, -1, 0);
            Push(PlayerIndex.Two, 1, 0);
            Press(PlayerIndex.One, Buttons.A);
            Press(PlayerIndex.Two, Buttons.A);
            Assert.Same(Engine.Engine.Instance, Top);
        }

        public static Object Red { get { return Logic.RedTeam.Players[0]; } }
        public static Object Blue { get { return Logic.BlueTeam.Players[0]; } }
        public static Object Ball { get { return Logic.Objects.Values.Single(o => o.Type == ObjectType.Ball); } }

        public static Vector2 Center(Object obj)
        {
            return new Vector2(obj.Dimensions.X + obj.Dimensions.Width / 2, obj.Dimensions.Y + obj.Dimensions.Height / 2);
        }

        public static void UntilPlaying()
        {
            Until(() => Logic.GameState == GameState.Playing, 200);
        }

        /// <summary>
        /// Steers a pad's player with the left stick until it stands at the logic point.
        /// </summary>
        public static void DriveTo(PlayerIndex pad, Object player, int x, int y)
        {
            for (int i = 0; i < 300; ++i)
            {
                Vector2 way = new Vector2(x - player.Dimensions.X, player.Dimensions.Y - y);
                if (way.Length() < 10 && Logic.GetVelocity(player.Id).Length() < 20)
                    break;
                Hold(pad, way / System.Math.Max(way.Length(), 80), Vector2.Zero, 1);
            }
            Hold(pad, Vector2.Zero, Vector2.Zero, 1);
        }

        /// <summary>
        /// Once play runs, the other side's player steps up out of the way and the scorer runs the
        /// ball into the far goal: pad One plays red, who scores on the right, pad Two blue.
        /// </summary>
        public static void ScoreGoal(bool red)
        {
            UntilPlaying();
            Team team = red ? Logic.RedTeam : Logic.BlueTeam;
            int score = team.Score;
            Hold(red ? PlayerIndex.Two : PlayerIndex.One, new Vector2(0, 1), Vector2.Zero, 40);
            Hold(red ? PlayerIndex.Two : PlayerIndex.One, Vector2.Zero, Vector2.Zero, 1);
            Vector2 goal = new Vector2(red ? 1250 : 30, 300);
            for (int i = 0; i < 900 && team.Score == score; ++i)
            {
                Vector2 ball = Center(Ball);
                Vector2 player = Center(team.Players[0]);
                Vector2 way = goal - ball;
                way.Normalize();
                Vector2 offset = player - ball;
                Vector2 aside = new Vector2(-way.Y, way.X) * (offset.X * -way.Y + offset.Y * way.X < 0 ? -70 : 70);
                // Behind the ball, the player pushes it to the goal; else it goes round to get there.
                Vector2 stick = offset.X * way.X + offset.Y * way.Y < -25 ? ball - way * 30 - player : ball + aside - way * 40 - player;
                stick.Normalize();
                Hold(red ? PlayerIndex.One : PlayerIndex.Two, new Vector2(stick.X, -stick.Y), Vector2.Zero, 1);
            }
            Connect(PlayerIndex.One, PlayerIndex.Two);
            Assert.True(team.Score > score, "No goal.");
        }

        /// <summary>
        /// Leaves a match the way a player would: back out of sub-menus, pause, and Exit, which is
        /// the last item of the pause and game over menus.
        /// </summary>
        private static void Leave()
        {
            for (int i = 0; i < 1000 && App.States.Contains(Engine.Engine.Instance); ++i)
            {
                if (Top is PauseMenu || Top is GameOverMenu)
                {
                    Push(PlayerIndex.One, 0, 1);
                    Press(PlayerIndex.One, Buttons.A);
                }
                else if (Top is StatsMenu || Top is ControlsMenu)
                    Press(PlayerIndex.One, Buttons.B);
                else if (Top == Engine.Engine.Instance && Logic.GameState == GameState.Playing)
                    Press(PlayerIndex.One, Buttons.Start);
                else
                    Frames(1);
            }
        }
    }
}
