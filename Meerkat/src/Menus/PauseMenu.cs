/*
 * A singleton in-game pause menu. Initialize registers the button and game-state handlers. When
 * the game leaves the Paused state, the handlers are removed and the stack is popped down to and
 * including this menu, which also closes statistics or controls opened from it. Resume and Exit
 * hand menu input back to any controller.
 */
using System;
using Meerkat.Util;
using Meerkat.Engine;
using Meerkat.Engine.Logic;

namespace Meerkat.Menus
{
	public class PauseMenu : InGameMenu
	{
		private Button m_resume;
		private Button m_stats;
		private Button m_controls;
		private Button m_exit;
		
		private static PauseMenu m_instance = null;

		public static PauseMenu Instance
		{
			get
			{
				if(m_instance == null)
					m_instance = new PauseMenu();
				return m_instance;
			}
		}
		
		private PauseMenu()
		{
			m_resume = new Button("Resume", this);
			m_stats = new Button("Statistics", this);
			m_controls = new Button("Controls", this);
			m_exit = new Button("Exit", this);

            // A separator divides Resume from the other buttons.
            m_items = new MenuItem[]
            {
                m_resume, new Separator(this), m_stats, m_controls, m_exit
            };
		}
		
		private void RegisterEvents()
		{
			m_resume.OnClick += OnResume;
			m_stats.OnClick += OnStats;
			m_controls.OnClick += OnControls;
			m_exit.OnClick += OnExit;
			Engine.Engine.Instance.Logic.GameStateChanged += OnGameStateChanged;
		}
		
		private void UnregisterEvents()
		{
			m_resume.OnClick -= OnResume;
			m_stats.OnClick -= OnStats;
			m_controls.OnClick -= OnControls;
			m_exit.OnClick -= OnExit;
			Engine.Engine.Instance.Logic.GameStateChanged -= OnGameStateChanged;
		}
		
		public override bool Initialize()
		{
			RegisterEvents();
			return base.Initialize();
		}

		private void OnGameStateChanged(object sender, GameStateChangedArgs args)
		{
			if(args.NewState != GameState.Paused)
			{
				UnregisterEvents();
				// Pops from the top until this menu is no longer on the stack, removing any
				// submenu pushed above it.
				while(Application.Instance.States.Contains(this))
					Application.Instance.States.Pop();
			}
		}

		private void OnResume(object sender, EventArgs e)
		{
			Engine.Engine.Instance.Logic.AskForUnpause();
			// While paused, the menu follows only the controller that pressed Start; this lets any
			// controller drive the menus again.
			SetController(new AnyController());
		}

		private void OnExit(object sender, EventArgs e)
		{
			// Handlers are removed first, so the state change from returning to the menu does not
			// also run the pop loop in OnGameStateChanged.
			UnregisterEvents();
			SetController(new AnyController());
			Application.Instance.States.Pop();			
			Engine.Engine.Instance.ReturnToMenu();
		}
		
		private void OnStats(object sender, EventArgs e)
		{
			// Statistics are pushed above the pause menu and are popped with it when the game
			// leaves the Paused state.
			StatsMenu.Instance.Initialize();
			Application.Instance.States.Push(StatsMenu.Instance);
		}
		
		private void OnControls(object sender, EventArgs e)
		{
			ControlsMenu.Instance.Initialize();
			Application.Instance.States.Push(ControlsMenu.Instance);
		}
	}
}
