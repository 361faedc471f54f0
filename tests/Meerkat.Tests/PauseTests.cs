/*
 * Tests the in-match pause overlay and its sub-screens: Statistics, Controls and Exit. Each test
 * starts a match with StartMatch and usually waits for play with UntilPlaying. It then checks the
 * engine's GameState, which screen is on top and what was drawn. Resuming passes through
 * StandbyPause before play continues.
 */
using System.Linq;
using Meerkat.Engine;
using Meerkat.Engine.Logic;
using Meerkat.Menus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Meerkat.Tests.Play;

namespace Meerkat.Tests
{
    public class PauseTests
    {
        [Fact]
        public void StartPausesOverTheDarkenedLastFrameAndResumeReturnsThroughTheStandby()
        {
            StartMatch();
            UntilPlaying();
            // Player Two pauses here, and only that player can resume below.
            Press(PlayerIndex.Two, Buttons.Start);
            Assert.Same(PauseMenu.Instance, Top);
            Assert.Equal(GameState.Paused, Logic.GameState);
            Assert.Contains("pause", Cues);
            // The overlay first draws the texture named "1280x720", then a black layer at 0.4
            // alpha.
            Assert.Equal("1280x720", SpriteBatch.Drawn[0].Texture);
            Assert.Equal(new Color(Color.Black, 0.4f), SpriteBatch.Drawn[1].Color);
            Assert.Equal(new[] { "Resume", "Statistics", "Controls", "Exit" }, Texts);

            Frames(100);
            // A from player One leaves the menu open because player Two paused.
            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(PauseMenu.Instance, Top);
            Press(PlayerIndex.Two, Buttons.A);
            Assert.Same(Engine.Engine.Instance, Top);
            Assert.Equal(GameState.StandbyPause, Logic.GameState);
            UntilPlaying();
        }

        [Fact]
        public void PauseMenuOpensStatisticsAndControlsAndExitsToTheMainMenu()
        {
            StartMatch();
            UntilPlaying();
            Press(PlayerIndex.One, Buttons.Start);
            // One push down moves focus from Resume to Statistics.
            Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(StatsMenu.Instance, Top);
            Press(PlayerIndex.One, Buttons.B);
            Assert.Same(PauseMenu.Instance, Top);

            // Returning from Statistics keeps focus there, so one more push down reaches Controls.
            Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(ControlsMenu.Instance, Top);
            Assert.Equal("Controls", Texts[0]);
            Assert.Equal(5, Texts.Count);
            // A on the controls screen closes it.
            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(PauseMenu.Instance, Top);

            Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(MainMenu.Instance, Top);
            // Exit also removes the engine from the state stack, not just from the top.
            Assert.False(App.States.Contains(Engine.Engine.Instance));
        }

        [Fact]
        public void DisconnectedPadPausesARunningMatch()
        {
            StartMatch();
            // A change in player One's connection sends a running match to StandbyPause on the
            // next frame, and the pause menu opens within 60 frames.
            Connect(PlayerIndex.One);
            Frames(1);
            Assert.Equal(GameState.StandbyPause, Logic.GameState);
            Until(() => Logic.GameState == GameState.Paused, 60);
            Assert.Same(PauseMenu.Instance, Top);
        }

        [Fact]
        public void StatisticsShowGameAndSeriesFiguresOnTwoPages()
        {
            StartMatch(settings =>
            {
                settings.score_limit = 1;
                settings.series_type = SeriesType.BestOf3;
                return settings;
            });
            // With a score limit of 1, one goal ends the first game of the best-of-3. A at game
            // over starts the second game, so these figures are for a new game with series totals.
            ScoreGoal(true);
            Until(() => Top == GameOverMenu.Instance, 200);
            Frames(1);
            Press(PlayerIndex.One, Buttons.A);
            UntilPlaying();
            Press(PlayerIndex.One, Buttons.Start);
            Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);

            int kicks = Logic.RedTeam.StatsSeries.Kicks;
            Assert.True(kicks > 0);
            // Each stat is a label followed by one value per team, written as game value and then
            // series value in brackets. For example, "0 (1)" is no goals in this game and one goal
            // in the series.
            Assert.Equal(new[] { "Goals Scored", "0 (1)", "0 (0)", "Own Goals", "0 (0)", "0 (0)", "Kicks", "0 (" + kicks + ")", "0 (0)" },
                Texts.Take(9));
            Assert.Equal("Distance ran (km)", Texts[9]);
            Assert.Equal(new[] { "", "Next Page >>", "Back" }, Texts.Skip(12));

            // A on page 1 goes to the item page, which draws an icon for eight item types and none
            // for "tiny".
            Press(PlayerIndex.One, Buttons.A);
            string[] shown = { "stop", "fast", "slow", "wind", "heart", "trade", "giant", "magnet" };
            Assert.All(shown, item => Assert.True(Drew("item_" + item)));
            Assert.False(Drew("item_tiny"));
            Assert.Equal(new[] { "Total", "0 (0)", "0 (0)", "", "", "", "<< Previous Page", "Back" }, Texts.Skip(16));

            // A on page 2 returns to page 1, and B closes the statistics.
            Press(PlayerIndex.One, Buttons.A);
            Assert.Equal("Goals Scored", Texts[0]);
            Press(PlayerIndex.One, Buttons.B);
            Assert.Same(PauseMenu.Instance, Top);
        }
    }
}
