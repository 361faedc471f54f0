/*
 * A singleton end-of-game menu that shows a random commentary line, the series score and buttons,
 * with Rematch offered only while the series is undecided. Initialize rebuilds the items and
 * registers button and game-state handlers. Those handlers are removed, and the menu popped, when
 * the state leaves GameOver or when Exit is chosen. The commentary list is chosen by whether the
 * series is over and by the score gap, and the same line is never picked twice in a row.
 */
using System;
using Meerkat.Engine;
using Meerkat.Engine.Logic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Meerkat.Menus
{
	internal class GameOverMenu : InGameMenu
	{
		private Button m_rematch;
		private Button m_stats;
		private Button m_exit;
		
		/// <summary>
		/// Created lazily on the first access to Instance.
		/// </summary>
		private static GameOverMenu m_instance = null;

		public static GameOverMenu Instance
		{
			get
			{
				if(m_instance == null)
					m_instance = new GameOverMenu();
				return m_instance;
			}
		}
		
		/// <summary>
		/// The last line shown, so the next pick can avoid it.
		/// </summary>
		private string m_previous_commentary = "";
		
		private string[] m_commentary_series_over =
		{
			"{0} won the series !",
			"Better luck next time, {1}"
		};
		
		private string[] m_commentary_tied =
		{
			"It's completely tied!",
			"Who will come on top?",
			"Who will give that little extra to win?",
			"Each side is holding their own"
		};
		
		private string[] m_commentary_close =
		{
			"{0} Team is ahead!",
			"Another shot at {0}, {1}?",
			"Come on, {1}!",
			"Will {0} win this series?",
			"What an exciting battle!"
		};
		
		private string[] m_commentary_domination =
		{
			"{1} is getting destroyed!",
			"What a domination by {0}!",
			"I think I heard a {1} player crying",
			"Not even close!",
			"Shame on {1}!",
			"Is {0} playing alone?",
			"{1}'s coach was just fired",
			"A stuffed doll would do a better job",
			"Too strong for the league",
			"Godlike!",
			"Time to retire, {1}.",
			"No contest!"
		};
		
		private GameOverMenu()
		{
			m_rematch = new Button("Rematch", this);
			m_stats = new Button("Statistics", this);
			m_exit = new Button("Exit", this);
		}
		
		private bool IsSeriesOver()
		{
			int red_score = Engine.Engine.Instance.Logic.RedTeam.SeriesScore;
			int blue_score = Engine.Engine.Instance.Logic.BlueTeam.SeriesScore;

			// A team has won the series once it holds more than half of the series length: with a
			// value of 3, a team with 2 wins gives 4 > 3, while a team with 1 win gives 2, which
			// is not.
			if(red_score * 2 > (int)Engine.Engine.Instance.GameSettings.series_type)
				return true;
			if(blue_score * 2 > (int)Engine.Engine.Instance.GameSettings.series_type)
				return true;
			return false;
		}

		private string GetCommentary()
		{
			int red_score = Engine.Engine.Instance.Logic.RedTeam.SeriesScore;
			int blue_score = Engine.Engine.Instance.Logic.BlueTeam.SeriesScore;
			int score_difference = Math.Abs(red_score - blue_score);
			
			string[] commentary;
			// The series being over takes precedence; otherwise a gap of 0 is tied, 1 or 2 is
			// close and 3 or more is domination.
			if(IsSeriesOver())
				commentary = m_commentary_series_over;
			else if(score_difference == 0)
				commentary = m_commentary_tied;
			else if(score_difference <= 2)
				commentary = m_commentary_close;
			else
				commentary = m_commentary_domination;
			
			string winner, loser;
			// On a tie, Blue is named the winner, which only matters in the lines that use
			// placeholders.
			if(red_score > blue_score)
			{
				winner = "Red";
				loser = "Blue";
			}
			else
			{
				winner = "Blue";
				loser = "Red";
			}
			
			int index;
			// Draws again while the pick equals the previous line; every list holds at least two
			// distinct lines, so the loop ends.
			do
			{
				index = Application.Instance.Random.Next(commentary.Length);
			} while(commentary[index] == m_previous_commentary);
			m_previous_commentary = commentary[index];
			
			// {0} is replaced by the winner and {1} by the loser; lines without placeholders pass
			// through unchanged.
			return string.Format(commentary[index], winner, loser);
		}
		
		private void RegisterEvents()
		{
			m_rematch.OnClick += OnRematch;
			m_stats.OnClick += OnStats;
			m_exit.OnClick += OnExit;
			Engine.Engine.Instance.Logic.GameStateChanged += OnGameStateChanged;
		}
		
		private void UnregisterEvents()
		{
			m_rematch.OnClick -= OnRematch;
			m_stats.OnClick -= OnStats;
			m_exit.OnClick -= OnExit;
			Engine.Engine.Instance.Logic.GameStateChanged -= OnGameStateChanged;
		}
		
		public override bool Initialize()
		{
			int red_score = Engine.Engine.Instance.Logic.RedTeam.SeriesScore;
			int blue_score = Engine.Engine.Instance.Logic.BlueTeam.SeriesScore;
			string score = string.Format("{0} - {1}", red_score, blue_score);

			// Slots 0 and 1 are filled with labels below; Rematch is left out once the series is
			// decided.
			if(IsSeriesOver())
			{
				m_items = new MenuItem[]
				{
					null, null, new Spacer(50, this), m_stats, m_exit
				};
			}
			else
			{
				m_items = new MenuItem[]
				{
					null, null, new Spacer(50, this), m_rematch, m_stats, m_exit
				};
			}
			
			m_items[0] = new Label(GetCommentary(), this);
			m_items[1] = new Label(score, this);

			m_dimensions = Rectangle.Empty;

			// These handlers are removed in OnGameStateChanged or OnExit.
			RegisterEvents();
			return base.Initialize();
		}

		private void OnGameStateChanged(object sender, GameStateChangedArgs args)
		{
			// Any state other than GameOver closes this menu; Rematch only calls NewGame and
			// relies on this handler to close the menu if that changes the state.
			if(args.NewState != GameState.GameOver)
			{
				UnregisterEvents();
				Application.Instance.States.Pop();
			}
		}

		private void OnRematch(object sender, EventArgs args)
		{
			Engine.Engine.Instance.Logic.NewGame();
		}
		
		private void OnExit(object sender, EventArgs e)
		{
			// Handlers are removed before leaving, so a later state change cannot run
			// OnGameStateChanged and pop a second state.
			UnregisterEvents();
			Application.Instance.States.Pop();
			Engine.Engine.Instance.ReturnToMenu();
		}
		
		private void OnStats(object sender, EventArgs e)
		{
			// Statistics are pushed on top, and this menu stays underneath.
			StatsMenu.Instance.Initialize();
			Application.Instance.States.Push(StatsMenu.Instance);
		}
	}
}
