/*
 * Drives the game with pad input from the main menu to a running match. It covers side picking,
 * player lineup, moving and kicking, ball effect, wall rebounds, goals and own goals. Each test
 * builds its state with Play helpers such as ToMainMenu, Connect, Push, Press, Hold and DriveTo,
 * then reads Logic, Top, Texts and Cues. The last test uses a ProcessManager alone to check that a
 * process added during another's update first runs on the next update.
 */
using System.Linq;
using Meerkat.Engine;
using Meerkat.Engine.Logic;
using Meerkat.Menus;
using Meerkat.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Meerkat.Tests.Play;

namespace Meerkat.Tests
{
    public class MatchTests
    {
        [Fact]
        public void PickSidesReadiesUnreadiesAndLeavesOnBack()
        {
            ToMainMenu();
            Press(PlayerIndex.One, Buttons.A);
            Push(PlayerIndex.One, -1, 0);
            Push(PlayerIndex.One, -1, 0);
            // Pads start between the sides, so only the first push moves. The second finds pad One
            // already at the left edge and plays no slider cue.
            Assert.Equal(new[] { "slider" }, Cues.Where(cue => cue == "slider"));
            Press(PlayerIndex.One, Buttons.A);
            Assert.True(Drew("controller_ready"));
            Push(PlayerIndex.One, 1, 0);
            // The first B only takes the pad out of ready and keeps the picker open. Only a second
            // B goes back to the main menu.
            Press(PlayerIndex.One, Buttons.B);
            Assert.False(Drew("controller_ready"));
            Assert.Same(PickSides.Instance, Top);
            Press(PlayerIndex.One, Buttons.B);
            Assert.Same(MainMenu.Instance, Top);
        }

        [Fact]
        public void PickSidesStartsWhenEveryPickedPadIsReadyOnBothSidesAndDropsDisconnectedPads()
        {
            ToMainMenu();
            Connect(PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four);
            Press(PlayerIndex.One, Buttons.A);
            Push(PlayerIndex.Two, 1, 0);
            Push(PlayerIndex.Three, -1, 0);
            Push(PlayerIndex.Four, -1, 0);
            // Four stays unready, so readying Two and Three does not start the match.
            Press(PlayerIndex.Two, Buttons.A);
            Press(PlayerIndex.Three, Buttons.A);
            Assert.Same(PickSides.Instance, Top);

            // Pad Four is disconnected, and one frame lets the picker drop it.
            Connect(PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three);
            Frames(1);
            // Pad One, still between the sides, cannot start the match with A.
            Press(PlayerIndex.One, Buttons.A);
            Assert.Same(PickSides.Instance, Top);
            // Once Two is ready again and every picked pad is ready, the match starts with Three
            // alone on red and Two on blue. One and Four are on neither team.
            Press(PlayerIndex.Two, Buttons.B);
            Press(PlayerIndex.Two, Buttons.A);

            Assert.Same(Engine.Engine.Instance, Top);
            Assert.Equal(new[] { PlayerIndex.Three }, Engine.Engine.Instance.GameSettings.red_team);
            Assert.Equal(new[] { PlayerIndex.Two }, Engine.Engine.Instance.GameSettings.blue_team);
            Assert.Single(Logic.RedTeam.Players);
            Assert.Single(Logic.BlueTeam.Players);
        }

        [Fact]
        public void ThreePlayersOfASideLineUpApart()
        {
            ToMainMenu();
            Connect(PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four);
            Press(PlayerIndex.One, Buttons.A);
            Push(PlayerIndex.One, -1, 0);
            Push(PlayerIndex.Three, -1, 0);
            Push(PlayerIndex.Four, -1, 0);
            Push(PlayerIndex.Two, 1, 0);
            foreach (PlayerIndex pad in new[] { PlayerIndex.One, PlayerIndex.Three, PlayerIndex.Four, PlayerIndex.Two })
                Press(pad, Buttons.A);

            Assert.Same(Engine.Engine.Instance, Top);
            int[] ys = Logic.RedTeam.Players.Select(p => p.Dimensions.Y).OrderBy(y => y).ToArray();
            // Three red players stand 90 apart, with the middle one at 268.
            Assert.Equal(new[] { 178, 268, 358 }, ys);
        }

        [Fact]
        public void MatchStandsByThenAStickDrivesItsPlayerIntoTheBallForAKick()
        {
            StartMatch();
            // A new match waits in StandbyPause with the default two-minute clock before play
            // begins.
            Assert.Equal(GameState.StandbyPause, Logic.GameState);
            Assert.Equal("02:00", Texts[0]);
            Assert.True(Drew("field") && Drew("ball") && Drew("redplayer") && Drew("blueplayer"));
            UntilPlaying();

            int ball_x = Ball.Dimensions.X;
            // Ninety frames of stick right walk Red into the ball and kick it more than 100 to the
            // right. Blue gets no input and stays at its start of 1100.
            Hold(PlayerIndex.One, new Vector2(1, 0), Vector2.Zero, 90);
            Assert.InRange(Red.Dimensions.X, 400, 1000);
            Assert.Equal(1100, Blue.Dimensions.X);
            Assert.True(Ball.Dimensions.X > ball_x + 100);
            Assert.True(Logic.RedTeam.StatsCurrentGame.Kicks > 0);
            Assert.Equal(0, Logic.BlueTeam.StatsCurrentGame.Kicks);
            Assert.Contains("kick", Cues);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RightStickPutsEffectOnAFreshlyKickedBallWhenAllowed(bool ball_effect)
        {
            ToMainMenu();
            // The settings are read, changed and assigned back to the engine before sides are
            // picked.
            GameSettings settings = Engine.Engine.Instance.GameSettings;
            settings.ball_effect = ball_effect;
            Engine.Engine.Instance.GameSettings = settings;
            PickSidesAndPlay();
            UntilPlaying();

            // Holding the right stick up while kicking bends the ball upward, to Y under 260, only
            // when ball_effect is on.
            Hold(PlayerIndex.One, new Vector2(1, 0), new Vector2(0, 1), 100);
            Assert.Equal(ball_effect, Ball.Dimensions.Y < 260);
        }

        [Fact]
        public void BallReboundsFromTheWallsInsteadOfPassingThem()
        {
            StartMatch();
            UntilPlaying();
            // Red goes below the ball's column, where the ball faces off at X 620, then walks up
            // into it for 25 frames. This kicks the ball toward the top wall at more than 300
            // upward.
            DriveTo(PlayerIndex.One, Red, 622, 420);
            Hold(PlayerIndex.One, new Vector2(0, 1), Vector2.Zero, 25);
            Hold(PlayerIndex.One, Vector2.Zero, Vector2.Zero, 1);
            Assert.True(Logic.GetVelocity(Ball.Id).Y < -300);

            // The Y velocity turning positive marks the rebound, which happens near the top wall
            // at Y 10 to 40. Twenty frames later the ball has moved back down past 40 instead of
            // leaving the field.
            Until(() => Logic.GetVelocity(Ball.Id).Y > 0, 120);
            Assert.InRange(Ball.Dimensions.Y, 10, 40);
            Frames(20);
            Assert.True(Ball.Dimensions.Y > 40);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GoalScoresCheersStandsByAndFacesOffTowardTheTeamScoredOn(bool red)
        {
            StartMatch();
            ScoreGoal(red);
            Team scorer = red ? Logic.RedTeam : Logic.BlueTeam;
            Team scored_on = red ? Logic.BlueTeam : Logic.RedTeam;
            Assert.Equal(1, scorer.Score);
            Assert.Equal(0, scored_on.Score);
            // A normal goal counts against the team scored on without being an own goal, and plays
            // cheer but not own_goal.
            Assert.Equal(1, scored_on.StatsCurrentGame.GoalsAgainst);
            Assert.Equal(0, scored_on.StatsCurrentGame.OwnGoals);
            Assert.Equal(GameState.StandbyGoal, Logic.GameState);
            Assert.Contains("cheer", Cues);
            Assert.DoesNotContain("own_goal", Cues);

            // Within 80 frames the goal standby gives way to a faceoff with the ball back at X
            // 620. After a red goal the ball moves right, toward Blue, and after a blue goal it
            // moves left.
            Until(() => Logic.GameState == GameState.StandbyFaceoff, 80);
            Assert.Equal(620, Ball.Dimensions.X);
            Assert.Equal(red, Logic.GetVelocity(Ball.Id).X > 0);
            UntilPlaying();
            Frames(1);
            Assert.Equal("1", Texts[red ? 1 : 2]);
        }

        [Fact]
        public void BallLastTouchedByTheTeamScoredOnIsAnOwnGoal()
        {
            StartMatch();
            UntilPlaying();
            // Blue goes up from its start, across above the ball to X 450, then down to Y 268, so
            // the ball lies between Blue and the goal on the right. Holding the stick right then
            // pushes the ball into that goal within ten seconds.
            DriveTo(PlayerIndex.Two, Blue, 1100, 100);
            DriveTo(PlayerIndex.Two, Blue, 450, 100);
            DriveTo(PlayerIndex.Two, Blue, 450, 268);
            GamePad.SetState(PlayerIndex.Two, new GamePadState(new Vector2(1, 0), Vector2.Zero, 0, 0));
            Until(() => Logic.RedTeam.Score == 1, 600);

            // The own goal counts for Blue in both the current game and the series, and as a goal
            // scored for Red.
            Assert.Equal(1, Logic.BlueTeam.StatsCurrentGame.OwnGoals);
            Assert.Equal(1, Logic.BlueTeam.StatsSeries.OwnGoals);
            Assert.Equal(1, Logic.RedTeam.StatsCurrentGame.GoalsScored);
            Assert.Contains("own_goal", Cues);
        }

        /// <summary>
        /// On its first update, a process adds one that adds no other.
        /// </summary>
        private class Spawner : Process
        {
            public bool Spawns = true;
            public Spawner Spawned;
            public int Updates;

            public override void Update()
            {
                if (++Updates == 1 && Spawns)
                {
                    Spawned = new Spawner { Spawns = false };
                    // This Add happens while the manager is still updating this process.
                    ProcessManager.Add(Spawned);
                }
            }
        }

        [Fact]
        public void AProcessMayAddAnotherWhileItsManagerRunsIt()
        {
            ProcessManager manager = new ProcessManager();
            Spawner first = new Spawner();
            manager.Add(first);
            // The first update runs only the first process, which adds the second. The second
            // update runs both, so the added process waits for the next pass.
            manager.Update();
            manager.Update();
            Assert.Equal(2, first.Updates);
            Assert.Equal(1, first.Spawned.Updates);
        }
    }
}
