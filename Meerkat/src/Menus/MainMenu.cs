/*
 * A singleton title-menu state that builds its buttons according to trial mode, keeps the menu
 * music playing and draws the background before the items. Each Update checks the platform trial
 * status and rebuilds the items when it changes, so the Buy button appears or disappears. Every
 * button opens its submenu by initializing it and pushing it onto the application's state stack.
 */
using System;
using Meerkat;
using Meerkat.Util;
using Meerkat.Menus;
using Meerkat.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Meerkat.Menus
{
	public class MainMenu : Menu, IState, IDisposable
	{
		private static MainMenu m_instance = null;

		private Sprite m_background;

		private Cue m_music;
		
		/// <summary>
		/// The last trial status seen; it starts false, so if the game is in trial mode, the first
		/// Update rebuilds the items with Buy.
		/// </summary>
		private bool m_trial_mode;

		private Button m_buy;

		public static MainMenu Instance
		{
			get
			{
				if(m_instance == null)
					m_instance = new MainMenu();
				return m_instance;
			}
		}

		private MainMenu()
		{
			m_align = Alignment.Center;
			// -1 centres the menu vertically.
			m_offset_y = -1;
			// Buy is made once and hooked once here, while the other buttons are recreated by each
			// CreateItems.
			m_buy = new Button("Buy Full Version", this);
			m_buy.OnClick += OnBuy;
		}

		public void CreateItems()
		{
			Button new_game = new Button("New Game", this);
			new_game.OnClick += OnNewGame;
			Button options = new Button("Options", this);
			options.OnClick += OnOptions;
			Button credits = new Button("Credits", this);
			credits.OnClick += OnCredits;
			Button quit = new Button("Quit", this);
			quit.OnClick += OnQuit;

			if(!m_trial_mode)
				m_items = new MenuItem[] {new_game, options, credits, quit};
			else
				m_items = new MenuItem[] {new_game, options, credits, m_buy, quit};
			
			m_dimensions = CalculateDimensions();
		}
		
		public void Dispose()
		{
			
		}

		private void OnNewGame(object sender, EventArgs e)
		{
			PickSides.Instance.Initialize();
			Application.Instance.States.Push(PickSides.Instance);
		}
		
		private void OnOptions(object sender, EventArgs e)
		{
			OptionsMenu.Instance.Initialize();
			Application.Instance.States.Push(OptionsMenu.Instance);
		}
		
		private void OnCredits(object sender, EventArgs e)
		{
			CreditsMenu.Instance.Initialize();
			Application.Instance.States.Push(CreditsMenu.Instance);
		}
		
		private void OnBuy(object sender, EventArgs e)
		{
			TrialSplashState.Instance.Initialize();
			Application.Instance.States.Push(TrialSplashState.Instance);
		}
		
		private void OnQuit(object sender, EventArgs e)
		{
			// This state is popped before the game is told to exit.
			Application.Instance.States.Pop();
			Application.Instance.ExitGame();
		}
		
		public bool Initialize()
		{
			// Made on the first show and reused after.
			if(m_sprite_batch == null)
				m_sprite_batch = new SpriteBatch(Application.Instance.GraphicsDevice);
			m_background = Application.Instance.ResourceManager.Sprites["bg_menu"];
			CreateItems();
			FocusFirst();
			return true;
		}

		public void Update(GameTime game_time)
		{
			// A stopped XACT cue cannot be replayed, so a fresh cue is fetched when none exists or
			// the last one has stopped, which restarts the music once it ends.
			if(m_music == null || m_music.IsStopped)
				m_music = Application.Instance.ResourceManager.SoundBank.GetCue("menu_music");
			if(!m_music.IsPlaying)
				m_music.Play();
			
			if(Guide.IsTrialMode)
				m_buy.Enabled = Marketplace.CanAnyonePurchase();
			
			if(Guide.IsTrialMode != m_trial_mode)
			{
				m_trial_mode = Guide.IsTrialMode;
				CreateItems();
				FocusFirst();
			}
				
			// The base menu's Update handles focus and input for the items.
			Update();
		}

		public void Draw(GameTime game_time)
		{
			m_sprite_batch.Begin();
			m_background.Draw(m_sprite_batch, Rectangle.Empty);
			m_sprite_batch.End();
			
			base.Draw();
		}
	}
}
