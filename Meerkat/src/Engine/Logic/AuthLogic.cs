using System;
using System.Collections.Generic;
using Meerkat.Util;
using Microsoft.Xna.Framework;

namespace Meerkat.Engine.Logic
{
    /// <summary>
    /// Authoritative rules engine for one match: owns the object table, both teams, the ball and
    /// the physics world, and moves the match between Paused, standby, Playing, StandbyGoal and
    /// GameOver states while raising events.
    /// </summary>
    class AuthLogic : ILogic, IDisposable
    {
        #region Variable Declarations

        private Rectangle m_field_dimensions;
        /// <summary>
        /// Keyed by Id from AssignObject; physics positions are looked up here by the same id, so
        /// every registered physics object must also be in this table.
        /// </summary>
        private Dictionary<int, Object> m_objects;
        /// <summary>
        /// Items already picked up; they are no longer in m_objects and keep applying effects until
        /// their TimeRemaining runs out.
        /// </summary>
        private List<Item> m_items_in_effect;
        /// <summary>
        /// Ids start at 1 after Initialize and are never reused within a match, so a removed item's
        /// id cannot collide with a later object.
        /// </summary>
        private int m_last_id_assigned;
        private Team m_red_team, m_blue_team;
        private Object m_ball;
        private Physics m_physics;
        private GameSettings m_settings;
        private TimeSpan m_time_remaining;
        private TimeSpan m_standby_time_remaining;
        private GameState m_game_state;

        /// <summary>
        /// Window after a ball touch during which ApplyEffectToBall still works; counts down from
        /// 500 ms to zero.
        /// </summary>
        private TimeSpan m_time_remaining_to_effect;
        /// <summary>
        /// Last object to touch the ball; used for own-goal detection and ball effects, and stays
        /// null until the first touch.
        /// </summary>
        private Object m_last_player_to_kick;
        private Team m_last_team_to_score;

        #endregion

        #region Public Variables

        public Dictionary<int, Object> Objects
        {
            get { return m_objects; }
        }
        public Team RedTeam
        {
            get { return m_red_team; }
        }
        public Team BlueTeam
        {
            get { return m_blue_team; }
        }
        public TimeSpan TimeRemaining
        {
            get { return m_time_remaining; }
        }
        public TimeSpan StandbyTimeRemaining
        {
            get { return m_standby_time_remaining; }
        }
        public GameState GameState
        {
            get { return m_game_state; }
        }
        public Team LastTeamToScore
        {
            get { return m_last_team_to_score; }
        }

        #endregion

        #region Public Events

        public event CollisionHandler Collision;
        public event GoalHandler Goal;
        public event SuddenDeathHandler SuddenDeath;
        public event OneMinuteLeftHandler OneMinuteLeft;
        public event GameStateChangedHandler GameStateChanged;
        public event ItemActivatedHandler ItemActivated;
        public event ItemCreatedHandler ItemCreated;
        public event ItemDeactivatedHandler ItemDeactivated;
        public event ObjectDeletedHandler ObjectDeleted;

        #endregion

        #region ILogic Methods

        public AuthLogic()
        {
            m_time_remaining = new TimeSpan(0);
            m_standby_time_remaining = TimeSpan.Zero;
            m_physics = new Physics();
            m_objects = new Dictionary<int, Object>();
            m_items_in_effect = new List<Item>();
            // The engine subscribes to its own Goal event so that scoring bookkeeping runs even
            // with no outside listener.
            Goal += new GoalHandler(OnGoal);
            m_physics.PhysicsCollision += new PhysicsCollisionHandler(OnPhysicsCollision);
        }

        #endregion

        #region Clean Up Methods

        public void Dispose()
        {
            m_physics.Dispose();
        }

        #endregion

        #region Object Manipulation Methods

        /// <summary>
        /// Ids are assigned by pre-increment, so the first object after Initialize gets 1.
        /// </summary>
        private void AssignObject(Object obj)
        {
            // assign an id
            ++m_last_id_assigned;
            obj.Id = m_last_id_assigned;

            // add the object to dictionary
            m_objects[obj.Id] = obj;
        }

        private Object CreateObject(ObjectType type)
        {
            // create new object
            Object obj = new Object(type);

            // assign an id, etc.
            AssignObject(obj);

            return obj;
        }

        /// <summary>
        /// Spawns one random pick-up somewhere inside the field with a margin from the edges.
        /// </summary>
        private void CreateItem()
        {
            // pick a random item type
            ItemType type = (ItemType)Application.Instance.Random.Next(Item.ItemTypeCount);

            Item item = Item.CreateItem(type, m_physics);

            // position the item
            Rectangle r = item.Dimensions;
            // The upper bound is exclusive and 50 short of the far edge so the item lies fully
            // inside; the field must be wider than 60 or Next throws.
            r.X = Application.Instance.Random.Next(Constants.InsideField.X + 10, (Constants.InsideField.X + Constants.InsideField.Width) - 50);
            r.Y = Application.Instance.Random.Next(Constants.InsideField.Y + 10, (Constants.InsideField.Y + Constants.InsideField.Height) - 50);
            item.Dimensions = r;

            // register the object
            AssignObject(item);
            // Must come after AssignObject because physics reports positions by Id.
            m_physics.RegisterObject(item);

            // fire event
            if (ItemCreated != null) ItemCreated(this, new ItemArgs(item, type));
        }

        #endregion

        #region Program Loop Methods

        /// <summary>
        /// Rebuilds the whole match: objects, teams, physics, ball, players and walls, then starts
        /// a new game. Series scores go back to zero here and only here.
        /// </summary>
        public bool Initialize(GameSettings settings)
        {
            // save settings
            m_settings = settings;
            
            // reset variables
            m_objects.Clear();
            // Any ids left in physics from a previous match would have no entry in m_objects once
            // this clears it.
            m_items_in_effect.Clear();

            // create teams
            m_red_team = new Team();
            m_red_team.SeriesScore = 0;
            m_blue_team = new Team();
            m_blue_team.SeriesScore = 0;

            // create physics enviroment
            m_physics.Initialize();
            m_field_dimensions = new Rectangle(0, 0,
                (int)Constants.FieldSize.X, (int)Constants.FieldSize.Y);

            // reset id assignment
            m_last_id_assigned = 0;

            // create ball and register with physics
            m_ball = CreateObject(ObjectType.Ball);
            m_ball.Dimensions = new Rectangle(0, 0,
                (int)Constants.BallSize.X, (int)Constants.BallSize.Y);
            m_physics.RegisterObject(m_ball);
            // The cap is read by LimitBallVelocity and ApplyEffectToBall; the ball must always
            // have this key or the cast in ApplyEffectToBall fails.
            m_ball.Extra["max_velocity"] = Constants.BallMaxVelocity;

            // create the red team
            for (int i = 0; i < m_settings.red_team.Length; ++i)
            {
                // create player and register with physics
                Object obj = CreateObject(ObjectType.Player);
                obj.Dimensions = new Rectangle(0, 0,
                    (int)Constants.PlayerSize.X, (int)Constants.PlayerSize.Y);
                m_red_team.Players.Add(obj);
                m_physics.RegisterObject(obj);
                // Without this key MovePlayer ignores the player.
                obj.Extra["max_velocity"] = Constants.PlayerMaxVelocity;
            }

            // create blue team
            for (int i = 0; i < m_settings.blue_team.Length; ++i)
            {
                // create player and register with physics
                Object obj = CreateObject(ObjectType.Player);
                obj.Dimensions = new Rectangle(0, 0,
                    (int)Constants.PlayerSize.X, (int)Constants.PlayerSize.Y);
                m_blue_team.Players.Add(obj);
                m_physics.RegisterObject(obj);
                obj.Extra["max_velocity"] = Constants.PlayerMaxVelocity;
            }

            // create walls
            MakeWalls();

            // set game state
            m_game_state = GameState.Paused;

            // start game
            NewGame();

            return true;
        }

        /// <summary>
        /// Starts one game within the series: a 750 ms standby, reset positions, zero scores and
        /// per-game stats, a clock reset and cleared items. Series stats stay.
        /// </summary>
        public void NewGame()
        {
            // simulate a faceoff
            StandbyPause();

            // reset field
            ResetField();
            
            // reset positions
            UpdatePositions();

            // reset teams
            m_red_team.Score = 0;
            m_red_team.StatsCurrentGame.Reset();
            m_blue_team.Score = 0;
            m_blue_team.StatsCurrentGame.Reset();

            // game over time

            if (m_settings.time_limit != 0)
            {
                // time_limit is in whole minutes; for example 5 gives 00:05:00.
                m_time_remaining = new TimeSpan(0, m_settings.time_limit, 0);
            }
            else
            {
                // With no limit the clock is never read down, because AdjustGameClock returns
                // early when time_limit is 0.
                m_time_remaining = TimeSpan.MaxValue;
            }
            
            // clear items
            ClearItems();
        }

        // physical walls
        public void MakeWalls()
        {
            m_physics.RegisterWall(new Rectangle(110, 0, 1060, 10));
            m_physics.RegisterWall(new Rectangle(110, 590, 1060, 10));
            m_physics.RegisterWall(new Rectangle(110, 0, 10, 165));
            m_physics.RegisterWall(new Rectangle(110, 425, 10, 165));
            m_physics.RegisterWall(new Rectangle(1160, 0, 10, 165));
            m_physics.RegisterWall(new Rectangle(1160, 425, 10, 165));
            m_physics.RegisterWall(new Rectangle(0, 165, 120, 10));
            m_physics.RegisterWall(new Rectangle(0, 425, 120, 10));
            m_physics.RegisterWall(new Rectangle(1160, 165, 120, 10));
            m_physics.RegisterWall(new Rectangle(1160, 425, 120, 10));
            m_physics.RegisterWall(new Rectangle(0, 165, 1, 250));
            m_physics.RegisterWall(new Rectangle(1270, 165, 1, 250));
        }

        /// <summary>
        /// Counts down the effect window and the match clock, then signals one minute left, sudden
        /// death or the end of the game.
        /// </summary>
        private void AdjustGameClock(GameTime game_time)
        {
            // adjust "time remaining to effect"
            if (m_time_remaining_to_effect > TimeSpan.Zero)
            {
                m_time_remaining_to_effect -= game_time.ElapsedGameTime;
            }
            if (m_time_remaining_to_effect < TimeSpan.Zero)
            {
                m_time_remaining_to_effect = TimeSpan.Zero;
            }

            // no game clock running.
            if (m_settings.time_limit == 0 || m_time_remaining == TimeSpan.Zero)
            {
                return;
            }

            // advance the clock
            TimeSpan new_time = m_time_remaining - game_time.ElapsedGameTime;

            // determine whether the time has fallen below one minute for the first time
            if (new_time.Minutes == 0 && m_time_remaining.Minutes == 1 && OneMinuteLeft != null)
            {
                OneMinuteLeft(this, EventArgs.Empty);
            }

            // determine whether the game is over.
            if (new_time <= TimeSpan.Zero)
            {
                m_time_remaining = TimeSpan.Zero;

                // determine whether the game is over
                if (m_red_team.Score == m_blue_team.Score)
                {
                    // tie goes to overtime!
                    if (SuddenDeath != null) SuddenDeath(this, EventArgs.Empty);
                }
                else
                {
                    GameOver();
                }
            }
            // the game is still on.
            else
            {
                m_time_remaining = new_time;
            }
        }

        // gets the positions of the objects from physics. Updates dimensions variable
        private void UpdatePositions()
        {
            // get new positions from physics
            Dictionary<int, Point> positions = m_physics.GetAllPositions();

            // save positions in Object instances
            foreach (int id in positions.Keys)
            {
                Point pos = positions[id];
                // Every id that physics reports must be in m_objects, or this throws
                // KeyNotFoundException.
                Rectangle dim = m_objects[id].Dimensions;

                if (m_objects[id].Type == ObjectType.Player && m_game_state == GameState.Playing)
                {
                    Vector2 distance;
                    distance.X = pos.X - dim.X;
                    distance.Y = pos.Y - dim.Y;

                    if (m_red_team.Players.Contains(m_objects[id]))
                    {
                        // Stored distance is in pixels divided by 10000; for example a 30-pixel
                        // step adds 0.003.
                        m_red_team.StatsCurrentGame.DistanceRan += distance.Length() / 10000;
                        m_red_team.StatsSeries.DistanceRan += distance.Length() / 10000;
                    }
                    else
                    {
                        m_blue_team.StatsCurrentGame.DistanceRan += distance.Length() / 10000;
                        m_blue_team.StatsSeries.DistanceRan += distance.Length() / 10000;
                    }
                }

                dim.X = pos.X;
                dim.Y = pos.Y;
                m_objects[id].Dimensions = dim;
            }
        }

        // reduce the velocity of the ball    
        private void LimitBallVelocity()
        {
            // get ball's velocity
            Vector2 vel = m_physics.GetVelocity(m_ball.Id);

            // if the velocity exceeds maximum, reduce it to the maximum
            if (m_ball.Extra.ContainsKey("max_velocity") && vel.Length() > (float)m_ball.Extra["max_velocity"])
            {
                // Normalize keeps the direction and the length becomes the cap; for example (600,
                // 800) becomes (480, 640) at a cap of 800.
                vel.Normalize();
                m_physics.SetVelocity(m_ball.Id, vel * (float)m_ball.Extra["max_velocity"]);
            }
        }

        /// <summary>
        /// One server tick; each state has its own work, and Paused does nothing at all.
        /// </summary>
        public void Update(GameTime game_time)
        {
            // if paused, don't do anything
            if (m_game_state == GameState.Paused) return;

            // if playing, advance the game state
            if (m_game_state == GameState.Playing)
            {
                // try to create a new item
                if (m_settings.game_mode != GameMode.NoItems)
                {
                    // The chance is per frame; at 60 fps Normal gives about one item every 10 s
                    // and High about one every 2.5 s.
                    double prob = 0.0;
                    if (m_settings.game_mode == GameMode.Normal)
                        prob = Constants.Normal_ItemSpawnProbability;
                    else if (m_settings.game_mode == GameMode.High)
                        prob = Constants.High_ItemSpawnProbability;

                    if (Application.Instance.Random.NextDouble() < prob)
                    {
                        CreateItem();
                    }

                    // update items
                    UpdateItems(game_time);
                }

                // reduce the ball's velocity if it exceeds maximum.
                LimitBallVelocity();

                // advance the physics environment
                m_physics.Update(game_time);

                // get new positions from physics
                UpdatePositions();

                // advance game clock if it exists
                AdjustGameClock(game_time);

                // apply the rules of the game, unless the clock has just ended it
                if (m_game_state == GameState.Playing)
                    ApplyRules();
            }
            // if in the standby state, advance standby timer
            else if (m_game_state == GameState.StandbyPause ||
                m_game_state == GameState.StandbyFaceoff)
            {
                // Players are turned back on only when the standby ends; after a goal they were
                // turned off in OnGoal.
                m_standby_time_remaining -= game_time.ElapsedGameTime;
                if (m_standby_time_remaining <= TimeSpan.Zero)
                {
                    SetPlayersActive(true);
                    ChangeGameState(GameState.Playing);
                }
            }
            // if waiting for the animation for a goal to complete, update physics
            // and advance timer.
            else if (m_game_state == GameState.StandbyGoal)
            {
                // advance the physics environment
                m_physics.Update(game_time);

                // get new positions from physics
                UpdatePositions();

                // update items in effect
                UpdateItems(game_time);

                // update standby timer
                m_standby_time_remaining -= game_time.ElapsedGameTime;
                if (m_standby_time_remaining <= TimeSpan.Zero)
                {
                    StandbyGoalFinished();
                }
            }
            // only when game over, update physics and get new position
            else if (m_game_state == GameState.GameOver)
            {
                // advance the physics environment (allows users to remain connected)
                m_physics.Update(game_time);

                // get new positions from physics
                UpdatePositions();
            }
        }

        #endregion
        
        #region StandBy methods

        /// <summary>
        /// Standby lengths: 750 ms before play resumes after a pause or a new game, 250 ms after a
        /// faceoff and 1250 ms for a goal.
        /// </summary>
        private void StandbyPause()
        {
            m_standby_time_remaining = new TimeSpan(0, 0, 0, 0, Constants.StandbyPauseTime);
            ChangeGameState(GameState.StandbyPause);
        }

        private void StandbyFaceoff()
        {
            m_standby_time_remaining = new TimeSpan(0, 0, 0, 0, Constants.StandbyFaceoffTime);
            ChangeGameState(GameState.StandbyFaceoff);
        }

        private void StandbyGoal()
        {
            m_standby_time_remaining = new TimeSpan(0, 0, 0, 0, Constants.StandbyGoalTime);
            ChangeGameState(GameState.StandbyGoal);
        }

        /// <summary>
        /// The team that was scored on gets the faceoff.
        /// </summary>
        private void StandbyGoalFinished()
        {
            ResetBall();
            UpdatePositions();

            // A goal must have happened before this runs; m_last_team_to_score is null otherwise.
            if (m_last_team_to_score.Equals(m_red_team))
            {
                Faceoff(m_blue_team);
            }
            else
            {
                Faceoff(m_red_team);
            }
        }

        #endregion

        #region Player Action Methods

        public void AskForPause()
        {
            if (m_game_state == GameState.Playing)
            {
                ChangeGameState(GameState.Paused);
            }
        }

        /// <summary>
        /// Unpausing goes through a 750 ms standby and does not return to Playing right away.
        /// </summary>
        public void AskForUnpause()
        {
            if (m_game_state == GameState.Paused)
            {
                StandbyPause();
            }
        }

        /// <summary>
        /// Movement only works while Playing and while the object is under its speed cap; the check
        /// is on current speed, so one impulse can still push it past the cap.
        /// </summary>
        public void MovePlayer(int id, Vector2 movement)
        {
            // m_objects[id] throws for an unknown id.
            if (m_game_state == GameState.Playing && m_objects[id].Extra.ContainsKey("max_velocity"))
            {
                if (GetVelocity(id).Length() < (float)m_objects[id].Extra["max_velocity"])
                {
                    // The movement vector is multiplied by 400; for example (1, 0) gives an
                    // impulse of (400, 0).
                    m_physics.ApplyImpulse(id, movement * Constants.MovementStrength);
                }
            }
        }

        #endregion

        #region Physics Methods

        public Vector2 GetVelocity(int id)
        {
            return m_physics.GetVelocity(id);
        }

        #endregion

        #region Starting Formation Methods (Set Position & Velocity)
        /// <summary>
        /// Lines the team up in a column at x = pos_x around the vertical center. Positions go to
        /// physics only, so Dimensions change on the next UpdatePositions.
        /// </summary>
        private void ResetPlayers(Team t, int pos_x)
        {
            // a default offset
            int offset = 0;

            // if even number of players, create an offset to hide the ball
            if (t.Players.Count % 2 == 0)
            {
                // With an even count the first player sits 70 above center, so the players
                // straddle the ball instead of covering it.
                offset = 70;
            }

            // a dummy variable
            Point new_position = new Point();
            new_position.X = pos_x;

            foreach (Object p in t.Players)
            {
                // set the new position
                new_position.Y = m_field_dimensions.Height / 2 - offset - p.Dimensions.Height / 2;
                m_physics.SetPosition(p.Id, new_position);
                // set velocity to zero
                m_physics.SetVelocity(p.Id, Vector2.Zero);

                // reverse offset on each iteration
                if (offset > 1) offset = -offset;
                else if (offset <= 0) offset = -offset + 90;
            }
        }

        // sets whether the players participate in physics calculation
        private void SetPlayersActive(bool active)
        {
            foreach (Object p in m_red_team.Players)
            {
                m_physics.SetActive(p.Id, active);
            }

            foreach (Object p in m_blue_team.Players)
            {
                m_physics.SetActive(p.Id, active);
            }
        }

        private void ResetBall()
        {
            // The 20-pixel offset puts the ball's top-left corner near the field center.
            m_physics.SetPosition(m_ball.Id, new Point(
                m_field_dimensions.Width / 2 - 20,
                m_field_dimensions.Height / 2 - 20));
            m_physics.SetVelocity(m_ball.Id, Vector2.Zero);
        }

        private void ResetField()
        {
            ResetBall();
            // Red starts on the left at x 150 and blue on the right at x 1100, which matches the
            // goal tests in ApplyRules.
            ResetPlayers(m_red_team, Constants.RedStartX);
            ResetPlayers(m_blue_team, Constants.BlueStartX);
        }

        #endregion

        #region Goal detection & Response Methods

        // determines whether a goal has been scored, and if so which team would benefit
        private void ApplyRules()
        {
            // blue team scored a goal if the right border of the ball reached past left goal
            if (m_ball.Dimensions.X + m_ball.Dimensions.Width < 110)
            {
                // red team always gets scored on
                m_blue_team.Score++;

                // fire event, if subscribed
                if (Goal != null)
                {
                    GoalArgs args = new GoalArgs();
                    args.Team = m_blue_team;

                    // if the player that last hit the ball is in red team, it's an own goal
                    if (m_red_team.Players.Contains(m_last_player_to_kick))
                    {
                        args.OwnGoal = true;
                    }

                    Goal(this, args);
                }
            }
            // red team scored if the left border reached past right goal
            else if (m_ball.Dimensions.X > 1170)
            {
                // blue team always gets scored on
                m_red_team.Score++;

                // fire event, if subscribed
                if (Goal != null)
                {
                    GoalArgs args = new GoalArgs();
                    args.Team = m_red_team;

                    // if the player that last hit the ball is in blue team, it's an own goal
                    if (m_blue_team.Players.Contains(m_last_player_to_kick))
                    {
                        args.OwnGoal = true;
                    }

                    Goal(this, args);
                }
            }
        }
        
        // the behavior when a goal is scored
        private void OnGoal(object sender, GoalArgs args)
        {
            // save last scoring team
            m_last_team_to_score = args.Team;

            // determine the team that was scored on
            Team other_team;

            if (args.Team.Equals(m_red_team))
            {
                other_team = m_blue_team;
            }
            else
            {
                other_team = m_red_team;
            }

            // update the team statistics
            args.Team.StatsCurrentGame.GoalsScored++;
            args.Team.StatsSeries.GoalsScored++;
            other_team.StatsCurrentGame.GoalsAgainst++;
            other_team.StatsSeries.GoalsAgainst++;

            if (other_team.Players.Contains(m_last_player_to_kick))
            {
                other_team.StatsCurrentGame.OwnGoals++;
                other_team.StatsSeries.OwnGoals++;
            }

            // determine whether the game has ended.
            if (m_settings.score_limit != 0)
            {
                // With a score limit of 0 there is no limit; a team reaching or passing the limit
                // ends the game.
                if (m_red_team.Score >= m_settings.score_limit ||
                    m_blue_team.Score >= m_settings.score_limit)
                {
                    GameOver();
                    return;
                }
            }
            // A zero clock here means sudden death, or a goal on the last tick, so the goal
            // decides the game.
            if (m_time_remaining == TimeSpan.Zero)
            {
                GameOver();
                return;
            }

            // need to ensure that a goal doesn't trigger mulitple Goal events.
            StandbyGoal();

            // clear items
            this.ClearItems();

            // disable movement of players
            SetPlayersActive(false);

            // reset players to initial positions
            ResetPlayers(m_red_team, Constants.RedStartX);
            ResetPlayers(m_blue_team, Constants.BlueStartX);
        }

        /// <summary>
        /// Gives the series point to the leader; on a tie, blue gets it.
        /// </summary>
        private void GameOver()
        {
            // update series score
            if (m_red_team.Score > m_blue_team.Score)
            {
                m_red_team.SeriesScore += 1;
            }
            else
            {
                m_blue_team.SeriesScore += 1;
            }

            // change game state
            ChangeGameState(GameState.GameOver);
        }

        #endregion

        #region Faceoff Methods
        /// <summary>
        /// Pushes the ball with a strength of 50 in a random direction within ±45° of the x axis,
        /// toward red's side when red is given; the receiving team is the one scored on.
        /// </summary>
        private void Faceoff(Team t)
        {
            Vector2 impulse;

            double random = Application.Instance.Random.NextDouble() * Math.PI / 2 - Math.PI / 4;
            impulse.X = (float)Math.Cos(random);
            impulse.Y = (float)Math.Sin(random);

            // Sin and cos give a unit vector, so the impulse length is always 50.
            impulse *= Constants.FaceoffStrength;

            if (t.Equals(m_red_team))
            {
                impulse.X = -impulse.X;
            }

            m_physics.ApplyImpulse(m_ball.Id, impulse);
            StandbyFaceoff();
        }

        #endregion

        #region Physics Response Methods

        /// <summary>
        /// Setting the same state again does nothing and fires no event.
        /// </summary>
        private void ChangeGameState(GameState new_state)
        {
            if (new_state == m_game_state) 
                return;

            GameStateChangedArgs args = new GameStateChangedArgs();
            args.OldState = m_game_state;
            m_game_state = new_state;
            args.NewState = new_state;
            if (GameStateChanged != null)
            {
                GameStateChanged(this, args);
            }
        }

        // update's player's last hit time if appropriate
        private void OnPhysicsCollision(object sender, PhysicsCollisionArgs args)
        {
            // Ignores contacts with ids not in the table, such as walls or items already removed.
            if (!m_objects.ContainsKey(args.first_id) ||
                !m_objects.ContainsKey(args.second_id))
            {
                return;
            }
            
            // if there exists an item involved in the collision, pick-up the item
            if ((m_objects[args.first_id].Type == ObjectType.Item) ||
                (m_objects[args.second_id].Type == ObjectType.Item))
            {
                // assign item and the other object
                Item item;
                Object obj;
                if (m_objects[args.first_id].Type == ObjectType.Item)
                {
                    item = (Item)m_objects[args.first_id];
                    obj = m_objects[args.second_id];
                }
                else
                {
                    item = (Item)m_objects[args.second_id];
                    obj = m_objects[args.first_id];
                }

                // only players can pick up items
                if (obj.Type == ObjectType.Player)
                {
                    // remove the item
                    m_physics.DeleteObject(item);
                    m_objects.Remove(item.Id);

                    // determine those affected by effect
                    item.DetermineTarget(obj);

                    // apply item
                    m_items_in_effect.Add(item);

                    // Anything not on red counts as blue.
                    if (m_red_team.Players.Contains(obj))
                    {
                        m_red_team.StatsCurrentGame.ItemsTaken[item.ItemType]++;
                        m_red_team.StatsSeries.ItemsTaken[item.ItemType]++;
                    }
                    else
                    {
                        m_blue_team.StatsCurrentGame.ItemsTaken[item.ItemType]++;
                        m_blue_team.StatsSeries.ItemsTaken[item.ItemType]++;
                    }

                    // fire event
                    if (ItemActivated != null)
                    {
                        ItemActivated(this, new ItemActivatedArgs(item, item.ItemType, obj.Id));
                    }
                }
            }
            // collision is player-ball collision or player-wall collision.
            else
            {
                CollisionArgs collisionargs = new CollisionArgs();
                collisionargs.FirstId = args.first_id;
                collisionargs.SecondId = args.second_id;

                // update player who last hit the ball
                if (m_objects[collisionargs.FirstId].Type == ObjectType.Ball ||
                    m_objects[collisionargs.SecondId].Type == ObjectType.Ball)
                {
                    if (m_objects[collisionargs.FirstId].Type == ObjectType.Ball)
                    {
                        // This records whatever hit the ball, not only players.
                        m_last_player_to_kick = m_objects[collisionargs.SecondId];
                    }
                    else
                    {
                        m_last_player_to_kick = m_objects[collisionargs.FirstId];
                    }

                    // allow ball effect to be applied
                    m_time_remaining_to_effect = new TimeSpan(0, 0, 0, 0, Constants.EffectLength);

                    // update statistics
                    if (m_red_team.Players.Contains(m_last_player_to_kick))
                    {
                        m_red_team.StatsCurrentGame.Kicks++;
                        m_red_team.StatsSeries.Kicks++;
                    }
                    else
                    {
                        m_blue_team.StatsCurrentGame.Kicks++;
                        m_blue_team.StatsSeries.Kicks++;
                    }
                }

                // fire event, if registered
                if (Collision != null)
                {
                    Collision(this, collisionargs);
                }
            }
        }

        #endregion

        #region Ball Effect methods

        // adds an unexpected effect to the ball within a syncronous "time to move" after a player collision
        public void ApplyEffectToBall(int player_id, Vector2 effect)
        {
            // make sure ball effect is allowed
            if (!m_settings.ball_effect) return;

            // do not allow ball effect if there is a currently active stone item
            Item[] items = GetItemsInEffect(m_ball);
            foreach (Item item in items)
            {
                if (item.ItemType == ItemType.Stone) return;
            }

            // step 1: must have latest effect on ball
            if (m_objects[player_id] == m_last_player_to_kick)
            {
                // step 2: can't exceed max. velocity
                Vector2 ball_velocity = GetVelocity(m_ball.Id);
                // This cast needs the max_velocity key set in Initialize.
                if (ball_velocity.Length() < (float)m_ball.Extra["max_velocity"])
                {
                    // step 3: must be within time limit
                    m_physics.ApplyImpulse(m_ball.Id, effect * Constants.EffectStrength *
                        (m_time_remaining_to_effect.Milliseconds / (float)Constants.EffectLength));
                }
            }
        }

        #endregion

        #region Item Handling Methods

        // updates items in effect and scraps old ones
        private void UpdateItems(GameTime game_time)
        {
            // Expired items are collected into this list because removing them during the foreach
            // would break the enumeration.
            List<Item> expired_items = new List<Item>(m_items_in_effect.Count);
            // The list is sorted with Item.Compare so effects run in a fixed order each frame.
            InsertionSort.Sort(m_items_in_effect, new Comparison<Item>(Item.Compare));
            foreach (Item item in m_items_in_effect)
            {
                // apply item's effect
                item.ApplyEffect();

                // look for items with time remaining <= 0 (scrap it)
                if (item.TimeRemaining <= TimeSpan.Zero)
                {
                    expired_items.Add(item);
                }
                // advance item's clock
                else
                {
                    item.TimeRemaining -= game_time.ElapsedGameTime;
                }
            }

            // update and propogate deletion
            foreach (Item item in expired_items)
            {
                m_items_in_effect.Remove(item);
                if (ItemDeactivated != null)
                {
                    ItemDeactivated(this, new ItemArgs(item, item.ItemType));
                }
            }
        }

        // get items in effect that target specified object
        public Item[] GetItemsInEffect(Object target)
        {
            // An item that lists a target more than once comes back more than once.
            List<Item> rtn = new List<Item>();
            foreach (Item item in m_items_in_effect)
            {
                foreach (Object o in item.Targets)
                {
                    if (o == target)
                    {
                        rtn.Add(item);
                    }
                }
            }
            return rtn.ToArray();
        }

        // clear items
        private void ClearItems()
        {
            // Ids are gathered first because removing from the dictionary while going through its
            // keys would throw.
            List<int> items = new List<int>();
            foreach (int id in m_objects.Keys)
            {
                // delete Item type objects
                if (m_objects[id].Type == ObjectType.Item)
                {
                    items.Add(id);
                }
            }
            foreach (int id in items)
            {
                m_physics.DeleteObject(m_objects[id]);
                if (ObjectDeleted != null)
                {
                    // The event is raised before Remove, so handlers still see the object in the
                    // table.
                    ObjectDeleted(this, new ObjectDeletedArgs(m_objects[id]));
                }
                m_objects.Remove(id);
            }

            // clear items in effect
            foreach (Item item in m_items_in_effect)
            {
                item.TimeRemaining = TimeSpan.Zero;
            }
        }

        #endregion
    }
}
