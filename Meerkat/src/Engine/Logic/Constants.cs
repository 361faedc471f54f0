/*
 * Holds the game's tuning values and the small data types passed between logic and views.
 * Constants gathers fixed physics, item, timing and layout numbers. Statistics keeps per-team
 * counters, with one entry per item type. Team owns a player list, the scores and two Statistics
 * objects, one for the current game and one for the series. The EventArgs subclasses carry the
 * ids, items, teams and states that logic events hand to their subscribers.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Meerkat.Engine.Logic
{
    public static class Constants
    {
        public const int MovementStrength = 400;
        public const int EffectStrength = 200;

        public const int EffectLength = 500;
        public const int FaceoffStrength = 50;

        public const float PlayerMaxVelocity = 400;
        public const float BallMaxVelocity = 800;

        public const float BallRestitution = 0.9f;
        public const float BallLinearDamping = 2f;
        public const float BallDensity = 2f;

        public const float PlayerRestitution = 1.5f;
        public const float PlayerLinearDamping = 5f;
        public const float PlayerDensity = 3f;

        public const float ItemRestitution = 0.7f;
        public const float ItemLinearDamping = 2f;
        public const float ItemDensity = 0.1f;

        /// <summary>
        /// The cast to double is needed because 1 / 600 in integer arithmetic is 0; as written the
        /// value is about 0.00167, and the high rate of 1 / 150 is four times larger.
        /// </summary>
        public const double Normal_ItemSpawnProbability = (double) 1 / 600;
        public const double High_ItemSpawnProbability = (double) 1 / 150;

        public const float ItemFastMultiplier = 2f;

        public const float ItemSlowMultiplier = 0.5f;

        public const float ItemWindStrength = 4.5f;

        public const float ItemHeartStrength = 7f;

        public const float ItemGiantMultiplier = 2f;
        public const float ItemGiantDensityMultiplier = 20f;

        public const float ItemTinyBallMultiplier = 0.5f;
        public const float ItemTinyBallDensityMultiplier = 0.01f;
        public const float ItemTinyBallDamping = 0.8f;
        public const float ItemTinyBallRestitutionMultiplier = 1f;

        public const float ItemStoneDensityMultiplier = 75f;
        public const float ItemStoneInitialVelocityMultiplier = 0.3f;

        public const float ItemMagnetStrength = 6f;

        public const int StandbyPauseTime = 750;
        public const int StandbyFaceoffTime = 250;
        public const int StandbyGoalTime = 1250;

        public const int RedStartX = 150;
        public const int BlueStartX = 1100;

        public static readonly Vector2 BallSize = new Vector2(40, 40);
        public static readonly Vector2 PlayerSize = new Vector2(36, 64);
        public static readonly Vector2 ItemSize = new Vector2(65, 65);
        public static readonly Vector2 FieldSize = new Vector2(1280, 600);
        /// <summary>
        /// Spans x 120 to 1160 and y 10 to 590 inside the 1280 by 600 field, so both start columns,
        /// 150 and 1100, fall within it.
        /// </summary>
        public static readonly Rectangle InsideField = new Rectangle(120, 10, 1040, 580);
    }

    public class Statistics
    {
        public int GoalsScored;
        public int GoalsAgainst;
        public int OwnGoals;
        public int Kicks;
        public float DistanceRan;

        /// <summary>
        /// Keyed by item type; Reset creates an entry for every type number from 1 up to
        /// ItemTypeCount - 1, and type 0 gets no entry.
        /// </summary>
        public Dictionary<ItemType, int> ItemsTaken;

        public Statistics() {
            // The dictionary must exist before Reset runs, since Reset writes its entries through
            // the indexer.
            ItemsTaken = new Dictionary<ItemType, int>();
            Reset();
        }

        public void Reset() {
            // Assigning through the indexer both adds missing keys and zeroes existing ones, so
            // Reset works on a fresh object or a used one.
            for (int i = 1; i < Item.ItemTypeCount; ++i) {
                ItemsTaken[(ItemType)i] = 0;
            }
            
            GoalsScored = 0;
            GoalsAgainst = 0;
            OwnGoals = 0;
            Kicks = 0;
            DistanceRan = 0;
        }
    }

    public class Team
    {
        /// <summary>
        /// Display decides a player's team by testing membership in this list with Contains.
        /// </summary>
        private List<Object> m_players;
        public List<Object> Players { get { return m_players; } }

        private int m_score;
        public int Score { get { return m_score; } set { m_score = value; } }

        private int m_series_score;
        public int SeriesScore { get { return m_series_score; } set { m_series_score = value; } }

        private Statistics m_stats_current_game;
        public Statistics StatsCurrentGame { get { return m_stats_current_game; } }

        private Statistics m_stats_series;
        public Statistics StatsSeries { get { return m_stats_series; } }

        public Team() {
            m_players = new List<Object>();
            m_stats_current_game = new Statistics();
            m_stats_series = new Statistics();
        }

        /// <summary>
        /// Swaps in a new object rather than clearing the counters, so anyone still holding the
        /// previous StatsCurrentGame reference keeps the old values; the series statistics are not
        /// touched.
        /// </summary>
        public void ResetStatsCurrentGame() {
            m_stats_current_game = new Statistics();
        }
    }

    public class CollisionArgs : EventArgs 
    {
        public int FirstId;
        public int SecondId;
    }

    public class GoalArgs : EventArgs
    {
        public Team Team;
        public bool OwnGoal;
    }

    public class GameStateChangedArgs : EventArgs
    {
        public GameState OldState;
        public GameState NewState;
    }

    public class ItemArgs : EventArgs
    {
        public Item Item;
        public ItemType ItemType;

        public ItemArgs(Item item, ItemType type) {
            this.Item = item;
            this.ItemType = type;
        }
    }

    public class ItemActivatedArgs : ItemArgs
    {
        public int Id;

        public ItemActivatedArgs(Item item, ItemType type, int id)
            : base(item, type) {
            Id = id;
        }
    }

    public class ObjectDeletedArgs : EventArgs
    {
        public Object Object;

        public ObjectDeletedArgs(Object obj) {
            this.Object = obj;
        }
    }
}
