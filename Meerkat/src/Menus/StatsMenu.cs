/*
 * Shows team statistics on two pages over the paused game, each value given as this game's figure
 * followed by the series figure in parentheses. A single instance is reused. Each Initialize
 * clears and rebuilds both pages from the current Team statistics, selects the first page and then
 * runs the base setup that captures the background and sets focus. The Next and Previous buttons
 * swap m_items between the pages, and Back or the controller's back button pops this state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Meerkat.Engine;
using Meerkat.Engine.Logic;
using Meerkat.Engine.Views;
using Meerkat.Util;

namespace Meerkat.Menus
{
    internal class StatsMenu : InGameMenu
    {
		private List<MenuItem[]> m_pages;
		private int m_current_page;

		/// <summary>
		/// Created on first access and kept, which is why Initialize clears m_pages before
		/// building.
		/// </summary>
		private static StatsMenu m_instance;
		public static StatsMenu Instance {
			get {
				if (m_instance == null) {
					m_instance = new StatsMenu();
				}
				return m_instance;
			}
		}

        private StatsMenu()
            : base()
        {
            m_align = Alignment.Center;
            m_offset_y = -1;
			m_pages = new List<MenuItem[]>();
        }

        public override bool Initialize() {
			m_pages.Clear();
			Color red_color = new Color(255, 50, 50);
            Color blue_color = Color.DarkTurquoise;
            SpriteFont font = Application.Instance.ResourceManager.MenuFont;
            Team red = Engine.Engine.Instance.Logic.RedTeam;
            Team blue = Engine.Engine.Instance.Logic.BlueTeam;
            
            Button back_button = new Button("Back", this);
            back_button.OnClick += OnBack;
            Button next_button = new Button("Next Page >>", this);
            next_button.OnClick += OnNext;
            Button prev_button = new Button("<< Previous Page", this);
            prev_button.OnClick += OnPrevious;
            Spacer spacer10 = new Spacer(10, this);
            
            // Series score
            const int columns = 3;
            Table table = new Table(columns, new Alignment[columns], this);
            // The current game value comes first and the series value follows in parentheses, for
            // example 2 (5); vf does the same with two decimals, as in 1.25 (3.40).
            const string f = "{0} ({1})";
            const string vf = "{0:0.00} ({1:0.00})";
			
			// Score
			table.AddRow(new Label("Goals Scored", font, Color.White, this),
				new Label(String.Format(f, red.StatsCurrentGame.GoalsScored, red.StatsSeries.GoalsScored), font, red_color, this),
				new Label(String.Format(f, blue.StatsCurrentGame.GoalsScored, blue.StatsSeries.GoalsScored), font, blue_color, this));
			table.AddRow(new Label("Own Goals", font, Color.White, this),
				new Label(String.Format(f, red.StatsCurrentGame.OwnGoals, red.StatsSeries.OwnGoals), font, red_color, this),
				new Label(String.Format(f, blue.StatsCurrentGame.OwnGoals, blue.StatsSeries.OwnGoals), font, blue_color, this));
			table.AddRow(new Label("Kicks", font, Color.White, this),
				new Label(String.Format(f, red.StatsCurrentGame.Kicks, red.StatsSeries.Kicks), font, red_color, this),
				new Label(String.Format(f, blue.StatsCurrentGame.Kicks, blue.StatsSeries.Kicks), font, blue_color, this));
			table.AddRow(new Label("Distance ran (km)", font, Color.White, this),
				new Label(String.Format(vf, red.StatsCurrentGame.DistanceRan, red.StatsSeries.DistanceRan), font, red_color, this),
				new Label(String.Format(vf, blue.StatsCurrentGame.DistanceRan, blue.StatsSeries.DistanceRan), font, blue_color, this));
			m_pages.Add(new MenuItem[] { table, spacer10, next_button, back_button });

			// Six columns hold two item types per row, each as icon, red count and blue count; the
			// icon columns 0 and 3 are centered, and the rest keep the enum's default value.
			Alignment[] align = new Alignment[6];
			align[0] = Alignment.Center;
			align[3] = align[0];
			table = new Table(6, align, this);

            List<MenuItem> row = new List<MenuItem>(6);
			int totals_red = 0;
			int totals_blue = 0;
			int totals_series_red = 0;
			int totals_series_blue = 0;
            for (int i = 1; i < Item.ItemTypeCount; ++i) {
                string item_name = Display.ItemSpriteNames[(ItemType) i];
                Sprite sprite = Application.Instance.ResourceManager.Sprites[item_name];

                row.Add(new Image(sprite, this));
                row.Add(new Label(String.Format(f, red.StatsCurrentGame.ItemsTaken[(ItemType) i], red.StatsSeries.ItemsTaken[(ItemType) i]), font, red_color, this));
                row.Add(new Label(String.Format(f, blue.StatsCurrentGame.ItemsTaken[(ItemType) i], blue.StatsSeries.ItemsTaken[(ItemType) i]), font, blue_color, this));
				
                // A row is flushed after each even type number, so types 1 and 2 share the first
                // row, types 3 and 4 the next, and so on.
                if (i % 2 == 0) {
                    table.AddRow(row.ToArray());
                    row.Clear();
                }
				totals_red += red.StatsCurrentGame.ItemsTaken[(ItemType) i];
				totals_blue += blue.StatsCurrentGame.ItemsTaken[(ItemType) i];
				totals_series_red += red.StatsSeries.ItemsTaken[(ItemType) i];
				totals_series_blue += blue.StatsSeries.ItemsTaken[(ItemType) i];
            }
			// With an even number of types the row is empty here, and Total with its two sums gets
			// three empty labels as padding; with an odd number, the last type's three cells share
			// the row with the totals.
			row.Add (new Label("Total", font, Color.White, this));
			row.Add (new Label(String.Format(f, totals_red, totals_series_red), font, red_color, this));
			row.Add (new Label(String.Format(f, totals_blue, totals_series_blue), font, blue_color, this));
			if (row.Count > 0) {
                while (row.Count < 6) {
                    row.Add(new Label("", this));
                }
				table.AddRow(row.ToArray ());
			}
			m_pages.Add (new MenuItem[] { table, prev_button, back_button } );
            
			// The page must be selected before base.Initialize, because the base calls FocusFirst,
			// which reads m_items.
			SelectPage(0);

            return base.Initialize();
        }

        protected override void ButtonPressed(ButtonPressedArgs args) {
            // Back plays its cue and pops this state, and the press is still forwarded to the
            // focused item afterwards.
            if (args.Button == Meerkat.Util.Button.Back) {
                Application.Instance.ResourceManager.SoundBank.PlayCue("back");
                OnBack(this, EventArgs.Empty);
            }

            base.ButtonPressed(args);
        }

		private void SelectPage(int index) {
			m_items = m_pages[index];
			m_current_page = index;
            m_offset_y = -1;
			// The pages differ in size, so the cached box is recomputed and re-centered for each
			// one.
			m_dimensions = CalculateDimensions();
			FocusFirst();
		}

		private void OnPrevious(object sender, EventArgs e) {
			// There is no bounds check: the Previous button only appears on the second page and
			// Next only on the first, so the index stays at 0 or 1.
			SelectPage(m_current_page - 1);
		}

		private void OnNext(object sender, EventArgs e) {
			SelectPage(m_current_page + 1);
		}

        private void OnBack(object sender, EventArgs e) {
            Application.Instance.States.Pop();
        }
    }
}
