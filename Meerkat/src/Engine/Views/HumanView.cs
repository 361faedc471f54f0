/*
 * Presents a match to local players: it runs the drawing processes, reads input, plays sounds and
 * pushes menus. Initialize sets up display, input and sound, queues the playing, time, score and
 * arrow processes, and subscribes to the logic's events through the Engine singleton; Dispose
 * unsubscribes. A goal replaces the first process with a post-goal process, and leaving the goal
 * standby puts a playing process back. Update counts time after game over and pushes the game-over
 * menu once two seconds have passed.
 */
using System;
using Microsoft.Xna.Framework;
using Meerkat.Util;
using Meerkat.Engine.Logic;
using Meerkat.Menus;

namespace Meerkat.Engine.Views
{
    class HumanView : IView
    {
        /// <summary>
        /// The front entry is always the playing or post-goal process, which OnGoal and
        /// OnGameStateChanged swap using RemoveFirst and AddFirst.
        /// </summary>
        ProcessManager m_process_manager;

        Display m_display;
        Input m_input;
        Sound m_sound;

        /// <summary>
        /// Grows only while the state is GameOver, and is reset when the game-over menu is pushed.
        /// </summary>
        TimeSpan m_since_game_over;

        /// <summary>
        /// Music starts on the first Draw rather than in Initialize.
        /// </summary>
        bool m_started_music;

        public HumanView()
        {
            m_process_manager = new ProcessManager();
            m_display = new Display();
            m_input = new Input();
            m_sound = new Sound();
        }

        void RegisterEvents()
        {
            Engine.Instance.Logic.Goal += OnGoal;
            Engine.Instance.Logic.OneMinuteLeft += OnOneMinuteLeft;
            Engine.Instance.Logic.SuddenDeath += OnSuddenDeath;
            Engine.Instance.Logic.GameStateChanged += OnGameStateChanged;
            Engine.Instance.Logic.Collision += OnCollision;
            Engine.Instance.Logic.ItemActivated += OnItemActivated;
        }

        void UnregisterEvents()
        {
            Engine.Instance.Logic.Goal -= OnGoal;
            Engine.Instance.Logic.OneMinuteLeft -= OnOneMinuteLeft;
            Engine.Instance.Logic.SuddenDeath -= OnSuddenDeath;
            Engine.Instance.Logic.GameStateChanged -= OnGameStateChanged;
            Engine.Instance.Logic.Collision -= OnCollision;
            Engine.Instance.Logic.ItemActivated -= OnItemActivated;
        }

        /// <summary>
        /// Clearing first drops any processes left over from an earlier call. PlayingProcess is
        /// added first so that it sits at the front, where the goal handlers expect it.
        /// </summary>
        public bool Initialize(GameSettings settings)
        {
            m_process_manager.Clear();
            if (!m_display.Initialize()) return false;
            if (!m_input.Initialize(settings)) return false;
            if (!m_sound.Initialize()) return false;

            m_started_music = false;

            m_process_manager.Add(
                new PlayingProcess(m_display));
            m_process_manager.Add(
                new DrawTimeProcess(m_display));
            m_process_manager.Add(
                new DrawScoreProcess(m_display));
            m_process_manager.Add(
                new DrawArrowsProcess(m_display, m_input));
            // Dispose must run between two Initialize calls, or every handler is subscribed twice.
            RegisterEvents();

            return true;
        }

        public void Draw(GameTime game_time)
        {
            // The processes are driven from Draw because they render through the display.
            m_process_manager.Update();

            if (!m_started_music)
            {
                m_sound.PlayMusic("in_game_music");
                m_started_music = true;
            }
        }

        public void Update(GameTime game_time)
        {
            if (Engine.Instance.Logic.GameState ==
                GameState.GameOver)
                m_since_game_over += game_time.ElapsedGameTime;

            // This reads the Seconds component, not the total. Because the counter resets at 2,
            // the two never differ here: at about 16 ms per frame, the menu appears roughly 125
            // frames after game over.
            if (m_since_game_over.Seconds >= 2)
            {
                GameOverMenu.Instance.Initialize();
                Application.Instance.States.Push(
                    GameOverMenu.Instance);

                m_since_game_over = TimeSpan.Zero;
            }

            m_input.Update(game_time);
        }
       
        public void Dispose()
        {
            UnregisterEvents();
            m_input.Dispose();
        }

        void OnGameStateChanged(object sender,
            GameStateChangedArgs args)
        {
            // Pausing pushes the pause menu over the match and pauses the music. The music resumes
            // through the OldState check below once the state leaves Paused.
            if (args.NewState == GameState.Paused)
            {
                PauseMenu.Instance.Initialize();
                Application.Instance.States.Push(
                    PauseMenu.Instance);

                m_sound.PlaySound("pause");
                m_sound.PauseMusic();
            }
            else if (args.NewState == GameState.GameOver)
            {
                m_sound.PlaySound("game_over");
                m_sound.PlaySound("cheer");
                m_sound.PlayMusic("in_game_music");
            }

            if (args.OldState == GameState.Paused)
                m_sound.ResumeMusic();

            // The process is replaced only when a post-goal process is in front, so leaving
            // StandbyGoal without a preceding goal leaves the playing process untouched.
            if (args.OldState == GameState.StandbyGoal)
            {
                if (m_process_manager.GetFirst() is PostGoalProcess)
                {
                    m_process_manager.RemoveFirst();
                    m_process_manager.AddFirst(
                        new PlayingProcess(m_display));
                }
            }
            else if (args.OldState == GameState.StandbyPause)
                m_sound.PlaySound("pause");
        }

        void OnGoal(object sender, GoalArgs args)
        {
            m_sound.PlaySound("cheer");
            if (args.OwnGoal)
                m_sound.PlaySound("own_goal");

            // When a goal ends the game, the processes stay as they are, so no post-goal process
            // is shown.
            if (Engine.Instance.Logic.GameState != GameState.GameOver)
            {
                m_process_manager.RemoveFirst();
                m_process_manager.AddFirst(
                    new PostGoalProcess(m_display));
            }
        }

        void OnSuddenDeath(object sender, EventArgs args)
        {
            m_sound.PlayMusic("sudden_death");
        }

        void OnOneMinuteLeft(object sender, EventArgs args)
        {
            m_sound.PlaySound("siren");
        }

        void OnCollision(object sender, CollisionArgs args)
        {
            Logic.Object object_1 =
                Engine.Instance.Logic.Objects[args.FirstId];
            Logic.Object object_2 =
                Engine.Instance.Logic.Objects[args.SecondId];

            // A collision involving the ball always plays the kick sound, with a groan before it
            // when a Stone item is affecting the ball. A collision between two players only
            // groans.
            if (object_1.Type == ObjectType.Ball ||
               object_2.Type == ObjectType.Ball)
            {
                Logic.Object ball = object_1.Type == ObjectType.Ball ?
                    object_1 : object_2;
                bool stoned = false;
                Item[] current_items =
                    Engine.Instance.Logic.GetItemsInEffect(ball);

                foreach (Item item in current_items)
                    if (item.ItemType == ItemType.Stone)
                        stoned = true;

                if (stoned)
                {
                    m_sound.PlaySound("groan");
                }

                m_sound.PlaySound("kick");
            }
            else if (object_1.Type == ObjectType.Player &&
                     object_2.Type == ObjectType.Player)
                m_sound.PlaySound("groan");
        }

        void OnItemActivated(object sender, ItemActivatedArgs args)
        {
            m_sound.PlaySound("item");

            // The team owning the first target counts as the activator's team, and a success sound
            // plays only when that team is behind. For example, with red at 1 and blue at 3 and a
            // red target, the sound is item_trade_success; at 3 to 3 it is a failure.
            if (args.Item.ItemType == ItemType.Trade)
            {
                Team my_team, enemy_team;
                if (Engine.Instance.Logic.RedTeam.Players.Contains(
                    args.Item.Targets[0]))
                {
                    my_team = Engine.Instance.Logic.RedTeam;
                    enemy_team = Engine.Instance.Logic.BlueTeam;
                }
                else
                {
                    my_team = Engine.Instance.Logic.BlueTeam;
                    enemy_team = Engine.Instance.Logic.RedTeam;
                }

                if (my_team.Score < enemy_team.Score)
                {
                    m_sound.PlaySound(
                        "item_trade_success");
                }
                else
                {
                    m_sound.PlaySound(
                        "item_trade_failure");
                }
            }
            else if (args.Item.ItemType != ItemType.Stone)
            {
                m_sound.PlaySound(
                    "item_" + args.Item.ItemType.ToString().ToLower());
            }

            // The flash uses a copy from GetCopy rather than the sprite stored in the shared
            // dictionary.
            Sprite sprite =
                Application.Instance.ResourceManager.Sprites[
                    Display.ItemSpriteNames[args.Item.ItemType]].GetCopy();

            m_process_manager.Add(
                new FlashItemProcess(m_display, args.Id, sprite));
        }
    }
}
