/*
 * Plays whole matches through the Play helpers to check how a game ends: by the clock, with a
 * siren at one minute and sudden death on a tie, by the score limit, and through the game over
 * menu of a series. Settings fixes the time, score limit and series and turns items off, so only
 * goals and the clock decide the result. Texts holds what the last frame drew, so after a change
 * of state a test runs one more frame before reading it.
 */
using System.Linq;
using Meerkat.Engine;
using Meerkat.Engine.Logic;
using Meerkat.Menus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Meerkat.Tests.Play;

namespace Meerkat.Tests
{
    public class EndTests
    {
        /// <summary>
        /// time counts minutes as the clock shows them, so 2 gives "02:00", and 0 leaves the clock
        /// off, which shows as "-".
        /// </summary>
        private static GameSettings Settings(GameSettings settings, byte time, byte score, SeriesType series)
        {
            settings.time_limit = time;
            settings.score_limit = score;
            settings.series_type = series;
            settings.game_mode = GameMode.NoItems;
            return settings;
        }

        /// <summary>
        /// The match's music cue, which its view keeps to itself.
        /// </summary>
        private static Cue Music()
        {
            // Reaches through private fields: the engine's m_views list, then its first view's
            // m_sound, then that object's m_music. Renaming any of these breaks the lookup.
            System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            object view = ((System.Collections.IList)typeof(Engine.Engine).GetField("m_views", hidden).GetValue(Engine.Engine.Instance))[0];
            object sound = view.GetType().GetField("m_sound", hidden).GetValue(view);
            return (Cue)sound.GetType().GetField("m_music", hidden).GetValue(sound);
        }

        [Fact]
        public void ClockSoundsTheSirenAtOneMinuteThenATieGoesToSuddenDeathWhichTheNextGoalEnds()
        {
            StartMatch(settings => Settings(settings, 2, 5, SeriesType.SingleGame));
            UntilPlaying();
            Assert.Equal("02:00", Texts[0]);
            // 3700 frames covers a minute at sixty frames a second with room to spare.
            Until(() => Cues.Contains("siren"), 3700);
            // The siren sounds when just under a minute is left. From then on the clock shows
            // seconds with hundredths instead of minutes and seconds.
            Assert.InRange(Logic.TimeRemaining.TotalSeconds, 59.9, 60);
            Assert.Equal("59.99", Texts[0]);

            // Kept so the test can check that this same cue is stopped after the new music starts.
            Cue music = Music();
            Until(() => Logic.TimeRemaining == System.TimeSpan.Zero, 3700);
            // One frame after a tied clock reaches zero, the game stays in Playing, the music
            // changes to sudden_death, and the siren has still sounded only once.
            Frames(1);
            Assert.True(music.IsStopped);
            Assert.Equal("sudden_death", Music().Name);
            Assert.Equal(GameState.Playing, Logic.GameState);
            Assert.Equal("SUDDEN DEATH", Texts[0]);
            Assert.Contains("sudden_death", Cues);
            Assert.Single(Cues, cue => cue == "siren");

            // In sudden death a single goal ends the game at once, with no StandbyGoal in between.
            ScoreGoal(false);
            Assert.Equal(GameState.GameOver, Logic.GameState);
            Assert.Equal(1, Logic.BlueTeam.SeriesScore);
            Frames(1);
            Assert.Equal("BLUE TEAM WINS", Texts[0]);
            Assert.Contains("game_over", Cues);
        }

        [Fact]
        public void TimeLimitEndsTheGameForTheLeader()
        {
            // Red leads 1-0 when the one-minute clock runs out, so the game ends without sudden
            // death and Red takes the series point.
            StartMatch(settings => Settings(settings, 1, 5, SeriesType.SingleGame));
            ScoreGoal(true);
            Until(() => Logic.GameState == GameState.GameOver, 3700);
            Assert.Equal(System.TimeSpan.Zero, Logic.TimeRemaining);
            Assert.Equal(1, Logic.RedTeam.SeriesScore);
            Assert.Equal(0, Logic.BlueTeam.SeriesScore);
            Frames(1);
            Assert.Equal("RED TEAM WINS", Texts[0]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ScoreLimitEndsTheGameWithTheSeriesPoint(bool red)
        {
            // There is no clock and the limit is two: the first goal only stands by and the second
            // ends the game. Texts[1] and Texts[2] are Red's and Blue's scores.
            StartMatch(settings => Settings(settings, 0, 2, SeriesType.SingleGame));
            ScoreGoal(red);
            Assert.Equal(GameState.StandbyGoal, Logic.GameState);
            ScoreGoal(red);
            Assert.Equal(GameState.GameOver, Logic.GameState);
            Assert.Equal(red ? 1 : 0, Logic.RedTeam.SeriesScore);
            Assert.Equal(red ? 0 : 1, Logic.BlueTeam.SeriesScore);
            Frames(1);
            Assert.Equal(red ? "RED TEAM WINS" : "BLUE TEAM WINS", Texts[0]);
            Assert.Equal("2", Texts[red ? 1 : 2]);
        }

        [Fact]
        public void GameOverMenuOffersRematchUntilTheSeriesIsDecided()
        {
            // Best of three with one goal per game, so every goal ends a game and two Red wins
            // decide the series.
            StartMatch(settings => Settings(settings, 0, 1, SeriesType.BestOf3));
            Assert.Equal("-", Texts[0]);
            ScoreGoal(true);
            // The menu comes up roughly two seconds after the goal. Its first text is one of the
            // listed remarks for a series that is still open.
            Assert.InRange(Until(() => Top == GameOverMenu.Instance, 200), 115, 125);
            Frames(1);
            string[] close = { "Red Team is ahead!", "Another shot at Red, Blue?", "Come on, Blue!", "Will Red win this series?", "What an exciting battle!" };
            Assert.Contains(Texts[0], close);
            Assert.Equal(new[] { "1 - 0", "", "Rematch", "Statistics", "Exit" }, Texts.Skip(1));

            // A on the first entry, Rematch, starts the next game: Score goes back to zero while
            // SeriesScore stays.
            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(Engine.Engine.Instance, Top);
            Assert.Equal(GameState.StandbyPause, Logic.GameState);
            Assert.Equal(0, Logic.RedTeam.Score);
            Assert.Equal(1, Logic.RedTeam.SeriesScore);

            ScoreGoal(true);
            Until(() => Top == GameOverMenu.Instance, 200);
            Frames(1);
            // Once the series is decided Rematch is gone, so the first entry becomes Statistics.
            Assert.Contains(Texts[0], new[] { "Red won the series !", "Better luck next time, Blue" });
            Assert.Equal(new[] { "2 - 0", "", "Statistics", "Exit" }, Texts.Skip(1));

            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(StatsMenu.Instance, Top);
            // B returns from statistics to the game over menu with the cursor on Statistics, so
            // one step down reaches Exit.
            Press(PlayerIndex.One, Buttons.B);
            Assert.Same(GameOverMenu.Instance, Top);
            Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(MainMenu.Instance, Top);
        }
    }
}
