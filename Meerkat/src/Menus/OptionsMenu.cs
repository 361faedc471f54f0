/*
 * A singleton options state with sliders for series type, time limit, score limit, game mode and
 * ball effect. Their starting values come from the trial or full default settings, chosen once
 * when the menu is first built. Leaving by the Back button or the controller's Back copies every
 * slider value into the engine's GameSettings and pops the state. The sliders are disabled while
 * in trial mode, which is rechecked on each Update.
 */
using System;
using System.Collections.Generic;
using Meerkat.Menus;
using Meerkat.Util;
using Meerkat.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Meerkat.Menus
{
	internal class OptionsMenu : Menu, IState, IDisposable
	{
		private Slider<SeriesType> m_series_type;
		
		private Slider<int> m_time;
	
		private Slider<int> m_score;
	
		private Slider<GameMode> m_game_mode;

		private Slider<bool> m_ball_effect;
		
		private Sprite m_background;

		private static OptionsMenu m_instance = null;

		public static OptionsMenu Instance
		{
			get
			{
				if(m_instance == null)
					m_instance = new OptionsMenu();
				return m_instance;
			}
		}

		private OptionsMenu()
		{
			GameSettings settings;
			// Trial mode is checked only when the instance is first made, so later changes do not
			// reset the slider values.
			if(Guide.IsTrialMode)
				settings = GameSettings.TrialDefaultSettings;
			else
				settings = GameSettings.DefaultSettings;
			
			SeriesType[] series_types = {SeriesType.SingleGame, SeriesType.BestOf3, SeriesType.BestOf7};
			string[] series_names = {"Single Game", "Best of 3", "Best of 7"};
			
			m_series_type = new Slider<SeriesType>("Series Type", this, series_types, series_names, settings.series_type);
			
			List<int> time_values = new List<int>();
			List<string> time_strings = new List<string>();
			// Value 0 is shown as " - ".
			time_values.Add(0);
			time_strings.Add(" - ");
			for(int i = 1; i <= 10; i++)
			{
				time_values.Add(i);
				// {0,3} right-aligns the number in three characters: 7 becomes "  7".
				time_strings.Add(string.Format("{0,3}", i));
			}
			
			
			m_time = new Slider<int>("Time Limit", this, time_values.ToArray(), time_strings.ToArray(), settings.time_limit);
			
			List<int> score_values = new List<int>();
			List<string> score_strings = new List<string>();
			score_values.Add(0);
			score_strings.Add(" - ");
			// The score limit runs from 0 to 99, which always fits in the byte it is saved as.
			for(int i = 1; i <= 99; i++)
			{
				score_values.Add(i);
				score_strings.Add(string.Format("{0,3}", i));
			}
			
			m_score = new Slider<int>("Score Limit", this, score_values.ToArray(), score_strings.ToArray(), settings.score_limit);

			GameMode[] types = new GameMode[] {GameMode.NoItems, GameMode.Normal, GameMode.High};
			string[] names = new string[] {"No Items", "Normal", "Extreme"};
			
			m_game_mode = new Slider<GameMode>("Game Mode", this, types, names, settings.game_mode);
			
			bool[] off_on_values = new bool[2] {false, true};
			string[] off_on = new string[2] {"Off", "On"};
			
			m_ball_effect = new Slider<bool>("Ball Effect", this, off_on_values, off_on, settings.ball_effect);

			Button back = new Button("Back", this);
			back.OnClick += OnBack;

			m_items = new MenuItem[] {m_series_type, m_time, m_score, m_game_mode, m_ball_effect, back};
			
			m_offset_y = -1;
			m_align = Alignment.Center;
		}
		
		protected override void ButtonPressed(ButtonPressedArgs args)
		{
			// The controller's Back plays a sound and saves like the Back button, and the press is
			// still passed on to the base menu.
			if(args.Button == Util.Button.Back)
			{
				Application.Instance.ResourceManager.SoundBank.PlayCue("back");
				OnBack(this, EventArgs.Empty);
			}
			
			base.ButtonPressed(args);
		}

		private void OnBack(object sender, EventArgs args)
		{
			// The settings are read, changed and assigned back whole, so the change takes effect
			// even if GameSettings is a value type read as a copy.
			GameSettings settings = Engine.Engine.Instance.GameSettings;
			settings.time_limit = (byte)m_time.Value;
			settings.score_limit = (byte)m_score.Value;
			settings.series_type = m_series_type.Value;
			settings.ball_effect = m_ball_effect.Value;
			settings.game_mode = m_game_mode.Value;
			Engine.Engine.Instance.GameSettings = settings;
			
			Application.Instance.States.Pop();
		}
		
		public bool Initialize()
		{
			m_background = Application.Instance.ResourceManager.Sprites["bg_menu"];
			// Called here and on every Update, so a change in trial status is shown at once.
			SetEnabled();
			FocusFirst();
			return true;
		}
		
		public void Dispose()
		{
			
		}

		private void SetEnabled()
		{
			m_series_type.Enabled = !Guide.IsTrialMode;
			m_time.Enabled = !Guide.IsTrialMode;
			m_score.Enabled = !Guide.IsTrialMode;
			m_game_mode.Enabled = !Guide.IsTrialMode;
			m_ball_effect.Enabled = !Guide.IsTrialMode;
		}

		public void Update(GameTime game_time)
		{
			SetEnabled();
			Update();
		}

		public void Draw(GameTime game_time)
		{
			// A new SpriteBatch is built on every draw call and disposed once drawn.
			SpriteBatch batch = new SpriteBatch(Application.Instance.GraphicsDevice);
			batch.Begin();
			
			m_background.Draw(batch, Rectangle.Empty);
			
			batch.End();
			batch.Dispose();
			base.Draw();
		}
	}
}
