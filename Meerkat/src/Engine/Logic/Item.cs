using System;
using Microsoft.Xna.Framework;
using Meerkat.Util;

namespace Meerkat.Engine.Logic
{
    /// <summary>
    /// Represents one of many types of items.
    /// </summary>
    public abstract class Item : Object
    {
        /// <summary>
        /// The targets of the item. Populated by DetermineTarget method.
        /// </summary>
        protected Object[] m_targets;

        /// <summary>
        /// The targets of the item. Populated by DetermineTarget method.
        /// </summary>
        public Object[] Targets
        {
            get
            {
                return m_targets;
            }
            set
            {
                m_targets = value;
            }
        }

        /// <summary>
        /// The time remaining before the item stops having its effect.
        /// </summary>
        protected TimeSpan m_time_remaining;

        /// <summary>
        /// The time remaining before the item stops having its effect.
        /// </summary>
        public TimeSpan TimeRemaining
        {
            get
            {
                return m_time_remaining;
            }
            set
            {
                m_time_remaining = value;
            }
        }

        /// <summary>
        /// The type of item.
        /// </summary>
        protected ItemType m_item_type;

        /// <summary>
        /// The type of item.
        /// </summary>
        public ItemType ItemType
        {
            get
            {
                return m_item_type;
            }
        }

        /// <summary>
        /// The desirability of this item. High weight == less likely to appear.
        /// </summary>
        protected int m_weight;

        /// <summary>
        /// The desirability of this item. High weight == less likely to appear.
        /// </summary>
        public int Weight
        {
            get
            {
                return m_weight;
            }
        }

        protected Physics m_physics;

        /// <summary>
        /// Construct a generic item.
        /// </summary>
        /// <param name="physics">Bindings to the physics engine.</param>
        public Item(Physics physics)
            : base(ObjectType.Item)
        {
            m_targets = null;
            m_physics = physics;
            // MaxValue marks an item whose effect has not yet started. Each ApplyEffect replaces
            // it with the real duration on its first call, and OneTimeItem uses it to run Execute
            // exactly once.
            m_time_remaining = TimeSpan.MaxValue;
            m_dimensions = new Rectangle(0, 0, (int)Constants.ItemSize.X, (int)Constants.ItemSize.Y);
            m_weight = 0;
        }

        /// <summary>
        /// Selects the targets as a result of using the item.
        /// </summary>
        /// <param name="source">The object initiating the use of the item.</param>
        public abstract void DetermineTarget(Object source);

        /// <summary>
        /// Applies the effect of the item on its target.
        /// </summary>
        public abstract void ApplyEffect();

        /// <summary>
        /// Gets the ball currently in play.
        /// </summary>
        /// <returns>The ball currently in play.</returns>
        private Object GetBall()
        {
            foreach (Object obj in Engine.Instance.Logic.Objects.Values)
            {
                if (obj.Type == ObjectType.Ball)
                {
                    return obj;
                }
            }

            // When there is no ball, the result is a new unregistered object with id -1, not null.
            return new Object(ObjectType.Ball);
        }

        /// <summary>
        /// Gets the team that initiated use of the item.
        /// </summary>
        /// <param name="source">The object initiating use of the item.</param>
        /// <returns>The team that initiated use of the item.</returns>
        private Team GetSameTeam(Object source)
        {
            // A source on neither team counts as Blue for GetSameTeam and gets Blue as its
            // opponent from GetOpposingTeam.
            Team team = Engine.Instance.Logic.BlueTeam;

            if (Engine.Instance.Logic.RedTeam.Players.Contains(source))
            {
                team = Engine.Instance.Logic.RedTeam;
            }
            else if (Engine.Instance.Logic.BlueTeam.Players.Contains(source))
            {
                team = Engine.Instance.Logic.BlueTeam;
            }

            return team;
        }

        /// <summary>
        /// Gets the team opposing the player that initiated use of the item.
        /// </summary>
        /// <param name="source">The object initiating use of the item.</param>
        /// <returns>The team opposing the team that initiated use of the item.</returns>
        private Team GetOpposingTeam(Object source)
        {
            Team team = Engine.Instance.Logic.BlueTeam;

            if (Engine.Instance.Logic.RedTeam.Players.Contains(source))
            {
                team = Engine.Instance.Logic.BlueTeam;
            }
            else if (Engine.Instance.Logic.BlueTeam.Players.Contains(source))
            {
                team = Engine.Instance.Logic.RedTeam;
            }

            return team;
        }

        /// <summary>
        /// Implements a targeting mechanism that singles out a member in the opposing team.
        /// </summary>
        /// <param name="source">The object initiating use of the item.</param>
        protected void TargetSingleOpponent(Object source)
        {
            Team team = GetOpposingTeam(source);

            // This throws if the opposing team has no players.
            int index = Application.Instance.Random.Next(0, team.Players.Count);

            m_targets = new Object[1] { team.Players[index] };
        }

        /// <summary>
        /// Implements a targeting mechanism that singles out everything on the field.
        /// </summary>
        protected void TargetEverything()
        {
            System.Collections.Generic.List<Object> objects = new System.Collections.Generic.List<Object>();

            foreach (Object obj in Engine.Instance.Logic.Objects.Values)
            {
                objects.Add(obj);
            }

            m_targets = objects.ToArray();
        }

        /// <summary>
        /// Implements a targeting mechanism that singles out every member of the opposing team.
        /// </summary>
        /// <param name="source">The object initiating use of the item.</param>
        protected void TargetOpposingTeam(Object source)
        {
            Team team = GetOpposingTeam(source);

            m_targets = team.Players.ToArray();
        }

        /// <summary>
        /// Implements a targeting mechanism that zeros in on the ball only.
        /// </summary>
        protected void TargetBall()
        {
            m_targets = new Object[1] { GetBall() };
        }

        /// <summary>
        /// Implements a targeting mechanism that confines its target to the object initiating its use.
        /// </summary>
        /// <param name="source">The object initiating use of the item.</param>
        protected void TargetSelf(Object source)
        {
            m_targets = new Object[1] { source };
        }

        /// <summary>
        /// Tells whether an object is already suffering from an effect like the one this item produces.
        /// </summary>
        /// <param name="target">The object to check.</param>
        /// <returns>Whether the object is suffering same effect.</returns>
        protected bool IsSameItemTypeInEffect(Object target)
        {
            Item[] items;

            items = Engine.Instance.Logic.GetItemsInEffect(target);

            foreach (Item item in items)
            {
                // Another item of the same type counts only if it outlasts this one. The ending
                // item then leaves the size or stone state in place for the longer item to undo.
                if (!item.Equals(this) && item.ItemType == this.ItemType && this.m_time_remaining < item.TimeRemaining)
                {
                    return true;
                }
            }

            return false;
        }

        public static int ItemTypeCount = 12;

        /// <summary>
        /// Returns an item of type specified. If ItemType.Random is specified, an instance of a random type is created.
        /// </summary>
        /// <param name="type">The ItemType to create or ItemType.Random.</param>
        /// <param name="physics">Bindings to the physics engine.</param>
        /// <returns>An instantiation of the specified item type.</returns>
        public static Item CreateItem(ItemType type, Physics physics)
        {
            ItemType item_type;

            if (type == ItemType.Random)
            {
                // We use 'ItemTypeCount' here to generate a random item.
                int index;

                // The upper bound of Next is exclusive, so this yields 1..11, which are the eleven
                // types in the switch. This assumes those types are numbered 1..11 and that Random
                // is not one of them.
                index = Application.Instance.Random.Next(1, ItemTypeCount);

                item_type = (ItemType)index;
            }
            else
            {
                item_type = type;
            }

            // Create an instance of the selected item type.
            switch (item_type)
            {
                case ItemType.Stop:
                    return new ItemStop(physics);

                case ItemType.Fast:
                    return new ItemFast(physics);

                case ItemType.Slow:
                    return new ItemSlow(physics);

                case ItemType.Wind:
                    return new ItemWind(physics);

                case ItemType.Heart:
                    return new ItemHeart(physics);

                case ItemType.Trade:
                    return new ItemTrade(physics);

                case ItemType.Giant:
                    return new ItemGiant(physics);

                case ItemType.Tiny:
                    return new ItemTiny(physics);

                case ItemType.Stone:
                    return new ItemStone(physics);

                case ItemType.Magnet:
                    return new ItemMagnet(physics);

                case ItemType.Chaos:
                    return new ItemChaos(physics);
            }

            // Any type the switch does not handle falls back to Stop.
            return new ItemStop(physics);
        }

        /// <summary>
        /// Compares two items' weights for sorting purposes.
        /// </summary>
        /// <param name="x">The first item.</param>
        /// <param name="y">The second item.</param>
        /// <returns>Whether x > y.</returns>
        public static int Compare(Item x, Item y)
        {
            return x.m_weight.CompareTo(y.m_weight);
        }
    }

    /// <summary>
    /// An item that has its effect applied one time.
    /// </summary>
    abstract class OneTimeItem : Item
    {
        /// <summary>
        /// Carries out the effect of this one-time item. This is called only once.
        /// </summary>
        protected abstract void Execute();

        /// <summary>
        /// Construct a new item that executes a one time effect.
        /// </summary>
        /// <param name="physics">Bindings to the physics engine.</param>
        public OneTimeItem(Physics physics)
            : base(physics)
        {
        }

        /// <summary>
        /// Applies the effect to the target if this item has just been acquired.
        /// </summary>
        public override void ApplyEffect()
        {
            // The effect runs on the first call only. TimeRemaining is then zero, so the item is
            // finished straight away.
            if (m_time_remaining == TimeSpan.MaxValue)
            {
                Execute();

                m_time_remaining = TimeSpan.Zero;
            }
        }
    }

    /// <summary>
    /// Stops the opposing team from moving by setting their maximum movement velocity to zero for a few seconds.
    /// </summary>
    class ItemStop : Item
    {
        public ItemStop(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Stop;
            m_weight = 1;
        }

        public override void DetermineTarget(Object source)
        {
            TargetOpposingTeam(source);
        }

        public override void ApplyEffect()
        {
            if (m_time_remaining == TimeSpan.MaxValue)
            {
                m_time_remaining = new TimeSpan(0, 0, 3);
            }

            if (m_time_remaining > TimeSpan.Zero)
            {
                foreach (Object target in m_targets)
                {
                    // Targets are frozen while time remains. Once it runs out every target is set
                    // to 400, whatever limit it had before.
                    target.Extra["max_velocity"] = 0f;
                }
            }
            else
            {
                foreach (Object target in m_targets)
                {
                    target.Extra["max_velocity"] = Constants.PlayerMaxVelocity;
                }
            }
        }
    }

    /// <summary>
    /// Speeds the player up by setting its maximum velocity to 800 (twice the standard maximum) for a few seconds.
    /// </summary>
    class ItemFast : Item
    {
        public ItemFast(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Fast;
            m_weight = 0;
        }

        public override void DetermineTarget(Object source)
        {
            TargetSelf(source);
        }

        public override void ApplyEffect()
        {
            if (m_time_remaining == TimeSpan.MaxValue)
            {
                m_time_remaining = new TimeSpan(0, 0, 5);
            }

            if (m_time_remaining > TimeSpan.Zero)
            {
                foreach (Object target in m_targets)
                {
                    target.Extra["max_velocity"] = Constants.PlayerMaxVelocity * Constants.ItemFastMultiplier;
                }
            }
            else
            {
                foreach (Object target in m_targets)
                {
                    target.Extra["max_velocity"] = Constants.PlayerMaxVelocity;
                }
            }
        }
    }

    /// <summary>
    /// Slows the opposing team down by setting their maximum velocity to 200 (half the standard maximum) for a few seconds.
    /// </summary>
    class ItemSlow : Item
    {
        public ItemSlow(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Slow;
            m_weight = 0;
        }

        public override void DetermineTarget(Object source)
        {
            TargetOpposingTeam(source);
        }

        public override void ApplyEffect()
        {
            if (m_time_remaining == TimeSpan.MaxValue)
            {
                m_time_remaining = new TimeSpan(0, 0, 5);
            }

            if (m_time_remaining > TimeSpan.Zero)
            {
                foreach (Object target in m_targets)
                {
                    target.Extra["max_velocity"] = Constants.PlayerMaxVelocity * Constants.ItemSlowMultiplier;
                }
            }
            else
            {
                foreach (Object target in m_targets)
                {
                    target.Extra["max_velocity"] = Constants.PlayerMaxVelocity;
                }
            }
        }
    }

    /// <summary>
    /// Adds a directional wind force for all objects on the playing field.
    /// </summary>
    class ItemWind : Item
    {
        private Vector2 m_angle;

        public ItemWind(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Wind;
            m_weight = 0;

            // Next's upper bound is exclusive, so each component is in -50..48. If both are zero,
            // there is no direction to normalize and the wind stays still.
            m_angle.X = Application.Instance.Random.Next(-50, 49);
            m_angle.Y = Application.Instance.Random.Next(-50, 49);

            if (m_angle != Vector2.Zero)
                m_angle.Normalize();
        }

        public override void DetermineTarget(Object source)
        {
            TargetEverything();
        }

        public override void ApplyEffect()
        {
            if (m_time_remaining == TimeSpan.MaxValue)
            {
                m_time_remaining = new TimeSpan(0, 0, 5);
            }

            if (m_time_remaining > TimeSpan.Zero)
            {
                foreach (Object target in m_targets)
                {
                    if (target.Type != ObjectType.Item)
                    {
                        // An impulse is applied on every call while time remains, so the total
                        // push grows with the number of updates.
                        m_physics.ApplyImpulse(target.Id, m_angle * Constants.ItemWindStrength);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Provides a repulsive pulse around the a player to keep others away temporarily.
    /// </summary>
    class ItemHeart : Item
    {
        public ItemHeart(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Heart;
            m_weight = 0;
        }

        public override void DetermineTarget(Object source)
        {
            TargetSelf(source);
        }

        public override void ApplyEffect()
        {
            if (m_time_remaining == TimeSpan.MaxValue)
            {
                m_time_remaining = new TimeSpan(0, 0, 5);
            }

            if (m_time_remaining > TimeSpan.Zero)
            {
                foreach (Object target in m_targets)
                {
                    // The push direction is built from the corners of the two rectangles, not
                    // their centres. Overlapping corners give a zero vector, which normalizes to
                    // NaN and is skipped.
                    Vector2 vector = new Vector2(target.Dimensions.X, target.Dimensions.Y);

                    foreach (Object obj in Engine.Instance.Logic.Objects.Values)
                    {
                        if (obj.Type == ObjectType.Player)
                        {
                            bool is_target = false;

                            foreach (Object target_target in m_targets)
                            {
                                if (target_target.Equals(obj))
                                {
                                    is_target = true;
                                    break;
                                }
                            }

                            if (!is_target)
                            {
                                Vector2 vec;

                                vec = new Vector2(obj.Dimensions.Location.X, obj.Dimensions.Location.Y) - vector;

                                vec.Normalize();

                                if (!float.IsNaN(vec.X) && !float.IsNaN(vec.Y))
                                {
                                    m_physics.ApplyImpulse(obj.Id, vec * Constants.ItemHeartStrength);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Exchanges the score of both teams only if it benefits the team using the item.
    /// </summary>
    class ItemTrade : OneTimeItem
    {
        public ItemTrade(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Trade;
            m_weight = 0;
        }

        public override void DetermineTarget(Object source)
        {
            TargetSelf(source);
        }

        protected override void Execute()
        {
            Team my_team, opponent_team;

            // Only act if it benefits the team using the item.
            if (Engine.Instance.Logic.RedTeam.Players.Contains(m_targets[0]))
            {
                my_team = Engine.Instance.Logic.RedTeam;
                opponent_team = Engine.Instance.Logic.BlueTeam;
            }
            else
            {
                my_team = Engine.Instance.Logic.BlueTeam;
                opponent_team = Engine.Instance.Logic.RedTeam;
            }

            if (my_team.Score < opponent_team.Score)
            {
                int temp = my_team.Score;
                my_team.Score = opponent_team.Score;
                opponent_team.Score = temp;
            }
        }
    }

    /// <summary>
    /// Doubles the player's size for a few seconds.
    /// </summary>
    class ItemGiant : Item
    {
        private bool m_transformed;

        public ItemGiant(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Giant;
            m_weight = 0;
            m_transformed = false;
        }

        public override void ApplyEffect()
        {
            if (m_time_remaining == TimeSpan.MaxValue)
            {
                m_time_remaining = new TimeSpan(0, 0, 3);
            }

            foreach (Object target in m_targets)
            {
                // Only do it one time per player (to support multiple ball game).
                if (!m_transformed && m_time_remaining > TimeSpan.Zero)
                {
                    Vector2 velocity;
                    velocity = m_physics.GetVelocity(target.Id);

                    // The body is removed and registered again so the physics shape takes the new
                    // size. Velocity is saved first and restored afterwards so the player keeps
                    // moving.
                    m_physics.DeleteObject(target);

                    Rectangle dimensions;
                    dimensions = target.Dimensions;

                    dimensions.Width = (int)(Constants.PlayerSize.X * Constants.ItemGiantMultiplier);
                    dimensions.Height = (int)(Constants.PlayerSize.Y * Constants.ItemGiantMultiplier);
                    target.Dimensions = dimensions;

                    m_physics.RegisterObject(target);
                    m_physics.SetVelocity(target.Id, velocity);

                    m_transformed = true;
                }
                else if (m_time_remaining <= TimeSpan.Zero)
                {
                    if (IsSameItemTypeInEffect(target))
                    {
                        break;
                    }

                    Vector2 velocity;
                    velocity = m_physics.GetVelocity(target.Id);

                    m_physics.DeleteObject(target);

                    Rectangle dimensions;
                    dimensions = target.Dimensions;

                    dimensions.Width = (int)Constants.PlayerSize.X;
                    dimensions.Height = (int)Constants.PlayerSize.Y;
                    target.Dimensions = dimensions;

                    m_physics.RegisterObject(target);
                    m_physics.SetVelocity(target.Id, velocity);
                }
            }
        }

        public override void DetermineTarget(Object source)
        {
            TargetSelf(source);
        }
    }

    /// <summary>
    /// Shrinks the ball in game.
    /// </summary>
    class ItemTiny : Item
    {
        private bool m_transformed;

        public ItemTiny(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Tiny;
            m_weight = 0;
            m_transformed = false;
        }

        public override void ApplyEffect()
        {
            if (m_time_remaining == TimeSpan.MaxValue)
            {
                m_time_remaining = new TimeSpan(0, 0, 5);
            }

            foreach (Object target in m_targets)
            {
                // The speed limit is lifted on every call and set to 800 only on expiry, so the
                // ball has no cap while shrunk.
                target.Extra["max_velocity"] = float.PositiveInfinity;

                // Only do it one time per ball (to support multiple ball game).
                if (!m_transformed && m_time_remaining > TimeSpan.Zero)
                {
                    Vector2 velocity;
                    velocity = m_physics.GetVelocity(target.Id);

                    m_physics.DeleteObject(target);

                    Rectangle dimensions;
                    dimensions = target.Dimensions;

                    dimensions.Width = (int)(Constants.BallSize.X * Constants.ItemTinyBallMultiplier);
                    dimensions.Height = (int)(Constants.BallSize.Y * Constants.ItemTinyBallMultiplier);
                    target.Dimensions = dimensions;

                    m_physics.RegisterObject(target);
                    m_physics.SetVelocity(target.Id, velocity);

                    m_transformed = true;
                }
                else if (m_time_remaining <= TimeSpan.Zero)
                {
                    if (IsSameItemTypeInEffect(target))
                    {
                        break;
                    }

                    Vector2 velocity;
                    velocity = m_physics.GetVelocity(target.Id);

                    m_physics.DeleteObject(target);

                    Rectangle dimensions;
                    dimensions = target.Dimensions;

                    dimensions.Width = (int)Constants.BallSize.X;
                    dimensions.Height = (int)Constants.BallSize.Y;
                    target.Dimensions = dimensions;

                    m_physics.RegisterObject(target);
                    m_physics.SetVelocity(target.Id, velocity);

                    target.Extra["max_velocity"] = Constants.BallMaxVelocity;
                }
            }
        }

        public override void DetermineTarget(Object source)
        {
            TargetBall();
        }
    }

    /// <summary>
    /// Changes the properties of the ball in game.
    /// </summary>
    class ItemStone : Item
    {
        private bool m_transformed;

        public ItemStone(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Stone;
            m_weight = 0;
            m_transformed = false;
        }

        public override void DetermineTarget(Object source)
        {
            TargetBall();
        }

        public override void ApplyEffect()
        {
            if (m_time_remaining == TimeSpan.MaxValue)
            {
                m_time_remaining = new TimeSpan(0, 0, 5);
            }

            foreach (Object target in m_targets)
            {
                // Only do it one time per ball (to support multiple ball game).
                if (!m_transformed && m_time_remaining > TimeSpan.Zero)
                {
                    Vector2 velocity;
                    velocity = m_physics.GetVelocity(target.Id);

                    m_physics.DeleteObject(target);

                    target.Extra["is_stone"] = true;

                    m_physics.RegisterObject(target);
                    // The ball is re-registered after the is_stone flag is set so the physics body
                    // reflects it, and it keeps 30% of its speed.
                    m_physics.SetVelocity(target.Id, velocity * Constants.ItemStoneInitialVelocityMultiplier);

                    m_transformed = true;
                }
                else if (m_time_remaining <= TimeSpan.Zero)
                {
                    if (IsSameItemTypeInEffect(target))
                    {
                        break;
                    }

                    Vector2 velocity;
                    velocity = m_physics.GetVelocity(target.Id);

                    m_physics.DeleteObject(target);

                    if (target.Extra.ContainsKey("is_stone"))
                    {
                        target.Extra.Remove("is_stone");
                    }

                    m_physics.RegisterObject(target);
                    m_physics.SetVelocity(target.Id, velocity);
                }
            }
        }
    }

    /// <summary>
    /// Attracts the ball towards the location of the player that currently has this item.
    /// </summary>
    class ItemMagnet : Item
    {
        public ItemMagnet(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Magnet;
            m_weight = 0;
        }

        public override void DetermineTarget(Object source)
        {
            TargetSelf(source);
        }

        public override void ApplyEffect()
        {
            if (m_time_remaining == TimeSpan.MaxValue)
            {
                m_time_remaining = new TimeSpan(0, 0, 3);
            }

            foreach (Object target in m_targets)
            {
                if (m_time_remaining > TimeSpan.Zero)
                {
                    Point pos = target.Dimensions.Location;

                    foreach (Object obj in Engine.Instance.Logic.Objects.Values)
                    {
                        if (obj.Type == ObjectType.Ball)
                        {
                            Vector2 vec;

                            // The pull is aimed from the ball's corner toward the player's corner.
                            // Every ball is pulled, 6 units of impulse on each call.
                            vec = new Vector2(pos.X - obj.Dimensions.X, pos.Y - obj.Dimensions.Y);

                            vec.Normalize();

                            if (!float.IsNaN(vec.X) && !float.IsNaN(vec.Y))
                            {
                                m_physics.ApplyImpulse(obj.Id, vec * Constants.ItemMagnetStrength);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Randomly teleports each player on the playing field.
    /// </summary>
    class ItemChaos : OneTimeItem
    {
        public ItemChaos(Physics physics)
            : base(physics)
        {
            m_item_type = ItemType.Chaos;
            m_weight = 0;
        }

        public override void DetermineTarget(Object source)
        {
            TargetEverything();
        }

        protected override void Execute()
        {
            Point position;

            position = new Point();

            foreach (Object target in m_targets)
            {
                // The range is reduced by the target's size, so every target stays inside the
                // field. Items are moved as well.
                position.X = Application.Instance.Random.Next(Constants.InsideField.Left, Constants.InsideField.Right - target.Dimensions.Width);
                position.Y = Application.Instance.Random.Next(Constants.InsideField.Top, Constants.InsideField.Bottom - target.Dimensions.Height);

                m_physics.SetPosition(target.Id, position);
            }
        }
    }
}
