/*
 * Declares the contract between the game rules and the views. ILogic exposes the objects keyed by
 * integer id, the two teams, the game and standby clocks, and the current GameState. It takes
 * commands by player id and raises events for goals, timing, state changes, collisions and items.
 * Views read state through it and react to those events instead of polling.
 */
using System;
using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Meerkat.Engine.Logic
{
    /// <summary>
    /// The Standby states are pauses between phases. HumanView reacts when the state leaves
    /// StandbyGoal or StandbyPause.
    /// </summary>
    public enum GameState
    {
        Playing,
        StandbyGoal,
        StandbyPause,
        StandbyFaceoff,
        Paused,
        GameOver
    };

    /// <summary>
    /// Pairs a Box2D body with its half extents.
    /// </summary>
    struct PhysicsObject
    {
        public Body Body;
        public float HalfWidth;
        public float HalfHeight;
    }

    public enum ObjectType
    {
        Player,
        Ball,
        Item
    };

    public enum ItemType
    {
        Random,
        Stop,
        Fast,
        Slow,
        Wind,
        Heart,
        Trade,
        Giant,
        Magnet,
        Tiny,
        Stone,
        Chaos
    };

    public delegate void GoalHandler(object sender, GoalArgs args);
    public delegate void SuddenDeathHandler(object sender, EventArgs args);
    public delegate void OneMinuteLeftHandler(object sender, EventArgs args);
    public delegate void GameStateChangedHandler(
        object sender, GameStateChangedArgs args);
    public delegate void CollisionHandler(object sender, CollisionArgs args);
    public delegate void ItemActivatedHandler(
        object sender, ItemActivatedArgs args);
    public delegate void ItemCreatedHandler(object sender, ItemArgs args);
    public delegate void ItemDeactivatedHandler(object sender, ItemArgs args);
    public delegate void ObjectDeletedHandler(object sender, ObjectDeletedArgs args);

    interface ILogic : IDisposable
    {
        /// <summary>
        /// Keyed by object id. The ids carried by CollisionArgs and passed to MovePlayer and
        /// GetVelocity index into this map.
        /// </summary>
        Dictionary<int, Object> Objects { get; }

        Team RedTeam { get; }
        Team BlueTeam { get; }

        TimeSpan TimeRemaining { get; }
        TimeSpan StandbyTimeRemaining { get; }

        Team LastTeamToScore { get; }

        GameState GameState { get; }

        /// <summary>
        /// Returns false on failure, and Engine.Initialize stops in that case.
        /// </summary>
        bool Initialize(GameSettings settings);
        void Update(GameTime game_time);

        void AskForPause();
        void AskForUnpause();

        void MovePlayer(int id, Vector2 movement);
        void ApplyEffectToBall(int player_id, Vector2 effect);

        /// <summary>
        /// HumanView scans this for the ball to tell whether a Stone item is affecting it.
        /// </summary>
        Item[] GetItemsInEffect(Object player);
        
        Vector2 GetVelocity(int id);

        void NewGame();

        event CollisionHandler Collision;
        event GoalHandler Goal;
        event SuddenDeathHandler SuddenDeath;
        event OneMinuteLeftHandler OneMinuteLeft;
        event GameStateChangedHandler GameStateChanged;
        event ItemActivatedHandler ItemActivated;
        event ItemCreatedHandler ItemCreated;
        event ItemDeactivatedHandler ItemDeactivated;
        event ObjectDeletedHandler ObjectDeleted;
    }

    public delegate void PhysicsCollisionHandler(
        object sender, PhysicsCollisionArgs args);
}
