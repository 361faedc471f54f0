/*
 * Checks item spawning and each item's effect by giving the match a ScriptedRandom, so whether an
 * item spawns, its type and its place are all set by the test. StartWithItem opens a match without
 * a clock and swaps in the scripted source before play begins. PickUp spawns one item and walks
 * Red into it, and InForce reads the single sign by which each type shows it is active. The tests
 * check each effect after 30 frames and around the end of its duration, and that every value is
 * back to normal afterward.
 */
using System.Linq;
using Meerkat.Engine;
using Meerkat.Engine.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Meerkat.Tests.Play;

namespace Meerkat.Tests
{
    public class ItemTests
    {
        /// <summary>
        /// Every chance comes out as set: an item spawns when Chance is under the mode's
        /// probability, of type Type, at the top-left of the field.
        /// </summary>
        private class ScriptedRandom : System.Random
        {
            /// <summary>
            /// Every Next(max) returns this whatever the bound, so the item type is always this
            /// one.
            /// </summary>
            public int Type;
            /// <summary>
            /// The default of 1 is above any spawn probability, so nothing spawns until a test
            /// lowers it.
            /// </summary>
            public double Chance = 1;
            /// <summary>
            /// While this stays at int.MinValue, Next(min, max) returns min. Set to 0, any range
            /// that starts below zero gives 0.
            /// </summary>
            public int Least = int.MinValue;

            public override int Next(int max_value) { return Type; }
            public override int Next(int min_value, int max_value) { return System.Math.Max(min_value, Least); }
            public override double NextDouble() { return Chance; }
        }

        private static ScriptedRandom StartWithItem(ItemType type, GameMode mode)
        {
            ScriptedRandom random = new ScriptedRandom { Type = (int)type };
            StartMatch(settings =>
            {
                Item.ItemTypeCount = 12;
                settings.game_mode = mode;
                // With no clock, long item durations never run into the end of a game.
                settings.time_limit = 0;
                return settings;
            });
            // Swapped in after the match starts but before play, so spawns from the first playing
            // frame use the scripted values.
            UseRandom(random);
            UntilPlaying();
            return random;
        }

        [Theory]
        [InlineData(GameMode.NoItems, 0, false)]
        [InlineData(GameMode.Normal, 0.001, true)]
        [InlineData(GameMode.Normal, 0.003, false)]
        [InlineData(GameMode.High, 0.003, true)]
        public void ItemsSpawnByTheModesChanceAndNeverWithoutItems(GameMode mode, double chance, bool spawns)
        {
            ScriptedRandom random = StartWithItem(ItemType.Fast, mode);
            random.Chance = chance;
            Frames(1);
            Assert.Equal(spawns ? 1 : 0, Logic.Objects.Values.OfType<Item>().Count());
            // A spawned item draws both its container and the sprite of its type.
            Assert.Equal(spawns, Drew("item_container") && Drew("item_fast"));
        }

        /// <summary>
        /// Red walks up into the item spawned at the top-left.
        /// </summary>
        private static void PickUp(ScriptedRandom random, ItemType type)
        {
            // Chance 0 for one frame spawns exactly one item, and setting it back to 1 keeps a
            // second one from appearing.
            random.Chance = 0;
            Frames(1);
            random.Chance = 1;
            Assert.Equal(new Rectangle(130, 20, 65, 65), Logic.Objects.Values.OfType<Item>().Single().Dimensions);
            // The stick is left up while Until runs frames, for up to two seconds, until the
            // pickup is counted. The next Hold puts the stick back at rest.
            Hold(PlayerIndex.One, new Vector2(0, 1), Vector2.Zero, 1);
            Until(() => Logic.RedTeam.StatsCurrentGame.ItemsTaken[type] == 1, 120);
            Hold(PlayerIndex.One, Vector2.Zero, Vector2.Zero, 1);
            // The pickup counts in the series statistics as well as the current game's, and the
            // item is removed from the field.
            Assert.Equal(1, Logic.RedTeam.StatsSeries.ItemsTaken[type]);
            Assert.Empty(Logic.Objects.Values.OfType<Item>());
            Assert.Contains("item", Cues);
        }

        /// <summary>
        /// Normal values are 400 for a player's max_velocity, 800 for the ball's, width 36 for a
        /// player and width 40 for the ball, as checked at the end of the main test. Each case
        /// looks for its type's change from these values.
        /// </summary>
        private static bool InForce(ItemType type)
        {
            switch (type)
            {
                case ItemType.Stop:
                    return (float)Blue.Extra["max_velocity"] == 0 && Drew("blueplayer_statue") && !Drew("blueplayer");
                case ItemType.Fast:
                    return (float)Red.Extra["max_velocity"] == 800;
                case ItemType.Slow:
                    // Slow halves Blue to 200 and leaves Red, who took it, at 400.
                    return (float)Blue.Extra["max_velocity"] == 200 && (float)Red.Extra["max_velocity"] == 400;
                case ItemType.Giant:
                    return Red.Dimensions.Width == 72 && Red.Dimensions.Height == 128;
                case ItemType.Tiny:
                    // Tiny halves the ball's width and lifts its speed cap to infinity.
                    return Ball.Dimensions.Width == 20 && float.IsPositiveInfinity((float)Ball.Extra["max_velocity"]);
                case ItemType.Stone:
                    return Ball.Extra.ContainsKey("is_stone");
                default:
                    // Other types, such as Wind, Heart, Magnet and Trade, are checked through the
                    // items Logic lists as in effect: on the ball for Wind, on Red otherwise.
                    return Logic.GetItemsInEffect(type == ItemType.Wind ? Ball : Red).Length > 0;
            }
        }

        [Theory]
        [InlineData(ItemType.Stop, 3)]
        [InlineData(ItemType.Fast, 5)]
        [InlineData(ItemType.Slow, 5)]
        [InlineData(ItemType.Wind, 5)]
        [InlineData(ItemType.Heart, 5)]
        [InlineData(ItemType.Giant, 3)]
        [InlineData(ItemType.Magnet, 3)]
        [InlineData(ItemType.Tiny, 5)]
        [InlineData(ItemType.Stone, 5)]
        public void PickedUpItemAppliesToItsTargetsUntilItsTimeRunsOut(ItemType type, int seconds)
        {
            ScriptedRandom random = StartWithItem(type, GameMode.Normal);
            PickUp(random, type);
            // The taken item's icon is drawn 67 pixels below Red's top (120 - 53).
            Assert.Contains(SpriteBatch.Drawn, d => d.Texture == "Images/" + Engine.Views.Display.ItemSpriteNames[type] &&
                d.Destination.Y == Red.Dimensions.Y + 120 - 53);
            // Stone plays no cue named after itself.
            if (type != ItemType.Stone)
                Assert.Contains("item_" + type.ToString().ToLower(), Cues);

            Point blue = Blue.Dimensions.Location, ball = Ball.Dimensions.Location;
            // After thirty frames, Wind has pushed the ball more than 50 left and up, because
            // Least at int.MinValue gives each range its minimum. Magnet has pulled the ball more
            // than 50 to the left, and Heart has moved Blue more than 20 down without moving it
            // left.
            Frames(30);
            Assert.True(InForce(type));
            if (type == ItemType.Wind)
                Assert.True(Ball.Dimensions.X < ball.X - 50 && Ball.Dimensions.Y < ball.Y - 50);
            if (type == ItemType.Magnet)
                Assert.True(Ball.Dimensions.X < ball.X - 50);
            if (type == ItemType.Heart)
                Assert.True(Blue.Dimensions.Y > blue.Y + 20 && Blue.Dimensions.X >= blue.X);

            // Trace for a 5-second item: 30 frames and then 255 frames put it about 285 frames
            // past pickup, and it is still active. 30 more frames reach about 315, past 300, and
            // it is over. So each effect ends within about 15 frames either side of its duration.
            Frames(seconds * 60 - 45);
            Assert.True(InForce(type));
            Frames(30);
            Assert.False(InForce(type));
            // After expiry nothing is in effect on anyone, every speed and size is back to normal,
            // and Blue's usual sprite returns after Stop.
            Assert.Empty(Logic.GetItemsInEffect(Red).Concat(Logic.GetItemsInEffect(Blue)).Concat(Logic.GetItemsInEffect(Ball)));
            Assert.True(type != ItemType.Stop || Drew("blueplayer"));
            Assert.Equal(400f, (float)Red.Extra["max_velocity"]);
            Assert.Equal(400f, (float)Blue.Extra["max_velocity"]);
            Assert.Equal(800f, (float)Ball.Extra["max_velocity"]);
            Assert.Equal(36, Red.Dimensions.Width);
            Assert.Equal(40, Ball.Dimensions.Width);
        }

        [Fact]
        public void WindWithNoDirectionPushesNothing()
        {
            ScriptedRandom random = StartWithItem(ItemType.Wind, GameMode.Normal);
            // With Least at 0 the wind's direction comes out zero, so Wind is in effect but moves
            // neither the ball nor Blue.
            random.Least = 0;
            PickUp(random, ItemType.Wind);
            Rectangle ball = Ball.Dimensions, blue = Blue.Dimensions;
            Frames(30);
            Assert.True(InForce(ItemType.Wind));
            Assert.Equal(ball, Ball.Dimensions);
            Assert.Equal(blue, Blue.Dimensions);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TradeSwapsTheScoresOnlyForTheTeamBehind(bool behind)
        {
            ScriptedRandom random = StartWithItem(ItemType.Trade, GameMode.Normal);
            if (behind)
            {
                // Blue's goal and the restart after it run on an ordinary generator with a fixed
                // seed. The scripted source is put back before play resumes, so the pickup still
                // spawns as set.
                UseRandom(new System.Random(7));
                ScoreGoal(false);
                UseRandom(random);
                UntilPlaying();
            }
            PickUp(random, ItemType.Trade);
            // When Red trails 0-1, Trade swaps the scores to 1-0 and plays the success cue. At 0-0
            // Red is not behind, so nothing changes and the failure cue plays. In both cases Trade
            // leaves nothing in effect.
            Frames(2);
            Assert.Equal(behind ? 1 : 0, Logic.RedTeam.Score);
            Assert.Equal(0, Logic.BlueTeam.Score);
            Assert.Contains(behind ? "item_trade_success" : "item_trade_failure", Cues);
            Assert.Empty(Logic.GetItemsInEffect(Red));
        }

        [Fact]
        public void ChaosMovesEverythingOnTheFieldOnce()
        {
            ScriptedRandom random = StartWithItem(ItemType.Chaos, GameMode.Normal);
            PickUp(random, ItemType.Chaos);
            Frames(5);
            // Chaos moves the ball and Blue from their starting places, right of X 300, into the
            // left part of the field, and leaves no lasting effect on the ball.
            Assert.True(Ball.Dimensions.X < 300 && Blue.Dimensions.X < 300);
            Assert.Empty(Logic.GetItemsInEffect(Ball));

            // Start pauses the game, and one step down plus two presses of A lead to the items
            // statistics page. There Chaos is drawn, and the last seven texts give each team's
            // count as current game (series), then the Total row, then the page buttons.
            Press(PlayerIndex.One, Buttons.Start);
            Push(PlayerIndex.One, 0, -1);
            Press(PlayerIndex.One, Buttons.A);
            Press(PlayerIndex.One, Buttons.A);
            Assert.True(Drew("item_chaos"));
            Assert.Equal(new[] { "1 (1)", "0 (0)", "Total", "1 (1)", "0 (0)", "<< Previous Page", "Back" }, Texts.Skip(Texts.Count - 7));
        }
    }
}
