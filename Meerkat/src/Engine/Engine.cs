/*
 * Holds the match settings and the singleton that runs one match as an application state. On first
 * access, Engine creates an AuthLogic and picks the trial or full default settings. Initialize
 * passes the current settings to the logic and then to a HumanView, which is created only when the
 * view list is empty. Each Update advances the logic before the views, then asks the logic to
 * pause while the platform guide is visible; Draw only draws the views. ReturnToMenu disposes the
 * logic and views, pops the state stack and forces a garbage collection.
 */
using System;
using System.Collections.Generic;
using Meerkat.Util;
using Meerkat.Engine;
using Meerkat.Engine.Logic;
using Meerkat.Engine.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Meerkat.Engine
{
    /// <summary>
    /// Each value equals the number of games it names, so BestOf7 is 7 and SingleGame is 1.
    /// </summary>
    public enum SeriesType
    {
        SingleGame = 1,
        BestOf3 = 3,
        BestOf7 = 7
    }
    public enum GameMode
    {
        NoItems = 0,
        Normal = 1,
        High = 2
    }

    /// <summary>
    /// GameSettings is a struct, so assigning it copies the fields, but the team arrays are
    /// references that every copy shares.
    /// </summary>
    public struct GameSettings
    {
        public PlayerIndex[] red_team;
        public PlayerIndex[] blue_team;

        public SeriesType series_type;

        public GameMode game_mode;

        /// <summary>
        /// time_limit is in minutes. A byte caps both limits at 255.
        /// </summary>
        public byte time_limit;
        public byte score_limit;

        public bool ball_effect;

        /// <summary>
        /// Each get builds a new struct with new arrays: 3 minutes, 7 goals, best of seven, ball
        /// effect on, normal mode, player one on red and player two on blue.
        /// </summary>
        public static GameSettings DefaultSettings
        {
            get
            {
                GameSettings settings = new GameSettings();
                settings.time_limit = 3;
                settings.score_limit = 7;
                settings.series_type = SeriesType.BestOf7;
                settings.ball_effect = true;
                settings.game_mode = GameMode.Normal;

                settings.red_team = new PlayerIndex[] { PlayerIndex.One };
                settings.blue_team = new PlayerIndex[] { PlayerIndex.Two };

                return settings;
            }
        }

        /// <summary>
        /// Differs from DefaultSettings only in the shorter limits (2 minutes, 5 goals) and a
        /// single game instead of a series.
        /// </summary>
        public static GameSettings TrialDefaultSettings
        {
            get
            {
                GameSettings settings = new GameSettings();
                settings.time_limit = 2;
                settings.score_limit = 5;
                settings.series_type = SeriesType.SingleGame;
                settings.ball_effect = true;
                settings.game_mode = GameMode.Normal;

                settings.red_team = new PlayerIndex[] { PlayerIndex.One };
                settings.blue_team = new PlayerIndex[] { PlayerIndex.Two };

                return settings;
            }
        }
    };

    class Engine : IState
    {
        ILogic m_logic;
        List<IView> m_views;
        GameSettings m_settings;

        /// <summary>
        /// Created lazily by Instance and never reset, so the same logic object and settings carry
        /// over from one match to the next.
        /// </summary>
        static Engine m_instance = null;
        public Logic.ILogic Logic { get { return m_logic; } }

        public GameSettings GameSettings
        {
            get { return m_settings; }
            set { m_settings = value; }
        }

        static public Engine Instance
        {
            get
            {
                if (m_instance == null) m_instance = new Engine();
                return m_instance;
            }
        }

        /// <summary>
        /// Private, so only Instance constructs it. Trial mode is checked only here, so the
        /// settings and Item.ItemTypeCount chosen now last for the life of the singleton.
        /// </summary>
        Engine()
        {
            m_logic = new AuthLogic();
            m_views = new List<Views.IView>();

            if (Guide.IsTrialMode)
            {
                m_settings = GameSettings.TrialDefaultSettings;
                Item.ItemTypeCount = 9;
            }
            else
            {
                m_settings = GameSettings.DefaultSettings;
            }
        }

        /// <summary>
        /// The logic must initialize before the view, and a false from either ends the call with
        /// false. Only the first view is initialized. Dispose empties the list, so the next call
        /// builds a fresh HumanView.
        /// </summary>
        public bool Initialize()
        {
            if (!m_logic.Initialize(m_settings)) return false;

            if (m_views.Count == 0)
            {
                m_views.Add(new Views.HumanView());
            }
            if (!m_views[0].Initialize(m_settings))
                return false;

            return true;
        }

        public void Update(GameTime game_time)
        {
            m_logic.Update(game_time);
            foreach (IView view in m_views)
                view.Update(game_time);

            // Checked after both updates, so the frame in which the guide appears still runs
            // normally before the pause request.
            if (Guide.IsVisible) m_logic.AskForPause();
        }

        public void Draw(GameTime game_time)
        {
            foreach (IView view in m_views)
                view.Draw(game_time);
        }

        /// <summary>
        /// Disposal comes before the pop so that the views unsubscribe from the logic's events
        /// before the menu state resumes.
        /// </summary>
        public void ReturnToMenu()
        {
            Dispose();
            Application.Instance.States.Pop();

            GC.Collect();
        }

        /// <summary>
        /// The logic object is kept and reused by the next Initialize, while the views are dropped.
        /// </summary>
        public void Dispose()
        {
            m_logic.Dispose();
            foreach (IView view in m_views)
                view.Dispose();

            m_views.Clear();
        }
    }
}
