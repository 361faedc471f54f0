/*
 * Drives the title flow through the Play helpers (reset, frame stepping, pad input) and checks
 * each screen through what was drawn, which screen is on top and which sound cues played. Every
 * test starts from Reset or ToMainMenu, and Guide trial mode and signed-in gamers are shared
 * switches that some tests flip. Focus movement is read back from text colours: yellow is focused,
 * gray is disabled, white is enabled but unfocused.
 */
using System.Linq;
using Meerkat.Engine;
using Meerkat.Menus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Meerkat.Tests.Play;

namespace Meerkat.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Single throws unless the logo was drawn exactly once in the recorded draws, so this also
        /// checks the splash draws a single logo.
        /// </summary>
        private static byte LogoAlpha()
        {
            return SpriteBatch.Drawn.Single(d => d.Texture == "Images/logo").Color.A;
        }

        [Fact]
        public void StartShowsTheSplashFadingInHoldingAndOutThenTheMainMenu()
        {
            Reset();
            Assert.Same(SplashState.Instance, Top);
            Assert.True(LogoAlpha() < 20);

            // The splash starts nearly transparent (alpha under 20) and must reach full alpha
            // within 55 to 70 frames.
            int fade_in = Until(() => LogoAlpha() == 255, 100);
            Assert.InRange(fade_in, 55, 70);
            // After 110 more frames the logo must still be fully opaque, so the hold outlasts this
            // wait.
            Frames(110);
            Assert.Equal(255, LogoAlpha());

            // The fade-out and the switch to the main menu take another 70 to 80 frames.
            int rest = Until(() => Top == MainMenu.Instance, 200);
            Assert.InRange(rest, 70, 80);
            Frames(1);
            Assert.True(Drew("bg_menu"));
            // In trial mode the menu lists five entries, including the buy entry.
            Assert.Equal(new[] { "New Game", "Options", "Credits", "Buy Full Version", "Quit" }, Texts);
        }

        [Theory]
        [InlineData(Buttons.A)]
        [InlineData(Buttons.Start)]
        public void AcceptOrStartSkipsTheSplashToItsFadeOut(Buttons button)
        {
            Reset();
            Frames(30);
            byte alpha = LogoAlpha();
            // A press from player Two, not only player One, must skip, and the alpha drops at once
            // instead of first finishing the fade-in.
            Press(PlayerIndex.Two, button);
            Assert.True(LogoAlpha() < alpha);
            Assert.InRange(Until(() => Top == MainMenu.Instance, 100), 25, 35);
        }

        [Fact]
        public void MainMenuFocusMovesWithTheFocusCueSkipsTheDisabledBuyAndWraps()
        {
            ToMainMenu();
            Frames(1);
            Assert.Equal(Color.Gray, Text("Buy Full Version").Color);
            Assert.Equal(Color.Yellow, Text("New Game").Color);

            // A vertical push of -1 moves focus down. From New Game, three pushes pass Options,
            // then Credits, then jump over the gray buy entry to Quit.
            Push(PlayerIndex.One, 0, -1);
            Push(PlayerIndex.One, 0, -1);
            Push(PlayerIndex.One, 0, -1);
            Assert.Equal(Color.Yellow, Text("Quit").Color);
            // A fourth push down wraps to New Game, and player Two can move the focus too.
            Push(PlayerIndex.Two, 0, -1);
            Assert.Equal(Color.Yellow, Text("New Game").Color);
            // Pushing up from New Game wraps to Quit, and the next push up skips the buy entry to
            // land on Credits. Six pushes in total give six focus cues.
            Push(PlayerIndex.One, 0, 1);
            Assert.Equal(Color.Yellow, Text("Quit").Color);
            Push(PlayerIndex.One, 0, 1);
            Assert.Equal(Color.Yellow, Text("Credits").Color);
            Assert.Equal(6, Cues.Count(cue => cue == "focus"));
        }

        [Theory]
        [InlineData(0, typeof(PickSides))]
        [InlineData(1, typeof(OptionsMenu))]
        [InlineData(2, typeof(CreditsMenu))]
        public void MainMenuAcceptOpensTheFocusedScreen(int downs, System.Type screen)
        {
            ToMainMenu();
            // Entry 0 is New Game, 1 is Options and 2 is Credits, reached by that many pushes
            // down.
            for (int i = 0; i < downs; ++i)
                Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);
            Assert.IsType(screen, Top);
            Assert.Contains("click", Cues);
        }

        [Fact]
        public void OptionsAreLockedInTrialAndBackReturns()
        {
            ToMainMenu();
            Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);
            // In trial mode the options are gray and focus opens on Back. Pushing down keeps it
            // there, and a left push plays no slider cue.
            Assert.Equal(Color.Gray, Text("Series Type").Color);
            Assert.Equal(Color.Yellow, Text("Back").Color);
            Push(PlayerIndex.One, 0, -1);
            Assert.Equal(Color.Yellow, Text("Back").Color);
            Push(PlayerIndex.One, -1, 0);
            Assert.DoesNotContain("slider", Cues);

            Press(PlayerIndex.One, Buttons.B);
            Assert.Same(MainMenu.Instance, Top);
        }

        /// <summary>
        /// Applies the left and right pushes to the focused option, then pushes down to focus the
        /// next option. Callers go down the options list in order.
        /// </summary>
        private static void Slide(int lefts, int rights)
        {
            for (int i = 0; i < lefts; ++i)
                Push(PlayerIndex.One, -1, 0);
            for (int i = 0; i < rights; ++i)
                Push(PlayerIndex.One, 1, 0);
            Push(PlayerIndex.One, 0, -1);
        }

        [Fact]
        public void OptionsSlidersStopAtTheirEndsAndBackStoresThemForTheNextMatch()
        {
            ToMainMenu();
            Guide.SetTrialMode(false);
            Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);
            Assert.Equal(Color.Yellow, Text("Series Type").Color);

            // The five calls set series type, time limit, score limit, game mode and ball effect
            // in turn. Each left or right push plays a slider cue even when a slider is already at
            // its end: 4 + 12 + 100 + 3 + 2 = 121.
            Slide(3, 1);
            Slide(11, 1);
            Assert.Equal("  1", Texts[3]);
            Slide(100, 0);
            // A score limit of 0 is shown as a dash, not a number.
            Assert.Equal(" - ", Texts[5]);
            Slide(3, 0);
            Slide(2, 0);
            Assert.Equal(121, Cues.Count(cue => cue == "slider"));
            // Back stores the values in the engine's GameSettings, which is read below.
            Press(PlayerIndex.One, Buttons.B);

            GameSettings settings = Engine.Engine.Instance.GameSettings;
            Assert.Equal(SeriesType.BestOf3, settings.series_type);
            Assert.Equal(1, settings.time_limit);
            Assert.Equal(0, settings.score_limit);
            Assert.Equal(GameMode.NoItems, settings.game_mode);
            Assert.False(settings.ball_effect);

            // The main menu keeps focus on Options, so one push up reaches New Game.
            Push(PlayerIndex.One, 0, 1);
            PickSidesAndPlay();
            Frames(60);
            // With a time limit of 1, the match clock reads 59-something after 60 frames.
            Assert.StartsWith("59.", Texts[0]);
        }

        [Fact]
        public void CreditsScrollAndCloseOnceEveryLineHasPassed()
        {
            ToMainMenu();
            Push(PlayerIndex.One, 0, -1);
            Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);
            Frames(50);
            float first = Text("Project director").Destination.Y;
            Frames(10);
            // Ten frames move a credit line up by 13 to 14 units.
            Assert.InRange(Text("Project director").Destination.Y, first - 14, first - 13);

            // With no input, the credits must return to the main menu within 1150 to 1300 frames.
            int frames = Until(() => Top == MainMenu.Instance, 3000);
            Assert.InRange(frames, 1150, 1300);
        }

        [Theory]
        [InlineData(Buttons.B)]
        [InlineData(Buttons.Start)]
        public void CreditsLeaveOnBackOrStart(Buttons button)
        {
            ToMainMenu();
            Push(PlayerIndex.One, 0, -1);
            Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);
            Press(PlayerIndex.Two, button);
            Assert.Same(MainMenu.Instance, Top);
        }

        [Fact]
        public void QuitEndsTheFullVersion()
        {
            ToMainMenu();
            Guide.SetTrialMode(false);
            Frames(1);
            // With trial mode off the buy entry is gone, so one push up from New Game wraps
            // straight to Quit.
            Push(PlayerIndex.One, 0, 1);
            Press(PlayerIndex.One, Buttons.A);
            Assert.True(App.ExitRequested);
        }

        [Fact]
        public void QuitInTrialShowsTheTrialScreenWhoseBackEndsTheProgram()
        {
            ToMainMenu();
            Push(PlayerIndex.One, 0, 1);
            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(TrialSplashState.Instance, Top);
            Assert.False(App.ExitRequested);
            // The buy button is missing here because no gamer is signed in, which also keeps the
            // buy menu entry gray.
            Assert.True(Drew("trial_splash") && Drew("trial_splash_exit_button") && !Drew("trial_splash_buy_button"));

            Frames(30);
            Press(PlayerIndex.One, Buttons.B);
            // Back on the trial screen requests exit within 60 frames, not immediately.
            Until(() => App.ExitRequested, 60);
        }

        [Fact]
        public void BuyingOnTheTrialScreenAtQuitReturnsToTheFullMainMenu()
        {
            ToMainMenu();
            Push(PlayerIndex.One, 0, 1);
            Press(PlayerIndex.One, Buttons.A);
            Frames(30);
            // Leaving trial mode while the trial screen is open sends it back to the main menu
            // instead of quitting. The menu is then rebuilt without the buy entry.
            Guide.SetTrialMode(false);
            Until(() => Top == MainMenu.Instance, 60);
            Frames(1);
            Assert.False(App.ExitRequested);
            Assert.Equal(new[] { "New Game", "Options", "Credits", "Quit" }, Texts);
        }

        [Fact]
        public void TrialSettingsAreShortSingleGamesWithTheFirstNineItemTypes()
        {
            // Reset leaves trial mode on, so these are the trial values.
            Reset();
            GameSettings settings = Engine.Engine.Instance.GameSettings;
            Assert.Equal(2, settings.time_limit);
            Assert.Equal(5, settings.score_limit);
            Assert.Equal(SeriesType.SingleGame, settings.series_type);
            Assert.Equal(9, Meerkat.Engine.Logic.Item.ItemTypeCount);
        }

        [Fact]
        public void BuyFullVersionOpensTheTrialScreenWhoseXOpensTheMarketplace()
        {
            ToMainMenu();
            // With player Two marked as not signed in, the buy entry stays disabled.
            Gamer.SignedInGamers.SetGamer(PlayerIndex.Two, false);
            Frames(1);
            Assert.Equal(Color.Gray, Text("Buy Full Version").Color);

            Gamer.SignedInGamers.SetGamer(PlayerIndex.Two, true);
            Frames(1);
            Assert.Equal(Color.White, Text("Buy Full Version").Color);
            // Now that the entry is enabled, two pushes up from New Game stop on it: first Quit,
            // then the buy entry.
            Push(PlayerIndex.One, 0, 1);
            Push(PlayerIndex.One, 0, 1);
            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(TrialSplashState.Instance, Top);
            Assert.True(Drew("trial_splash_buy_button"));

            // Only a pad whose gamer is signed in opens the marketplace, so player One's X does
            // nothing.
            Press(PlayerIndex.One, Buttons.X);
            Assert.Null(Guide.MarketplaceShownFor);
            Press(PlayerIndex.Two, Buttons.X);
            Assert.Equal(PlayerIndex.Two, Guide.MarketplaceShownFor);

            Press(PlayerIndex.Two, Buttons.B);
            Until(() => Top == MainMenu.Instance, 60);
            Assert.False(App.ExitRequested);
            // Setting the gamer back to null restores the shared sign-in state for the other
            // tests.
            Gamer.SignedInGamers.SetGamer(PlayerIndex.Two, null);
        }
    }
}
