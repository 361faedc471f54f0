/*
 * Maps each controller index in the game settings to a player id by team order, creates a
 * Controller for each index and polls them every frame. On each Update, a disconnected controller
 * asks for a pause, and stick movement and effect are passed to the logic with Y negated and
 * scaled by the frame time. Pressing Start asks for a pause and hands the menus a controller for
 * that player. Initialize reads the teams' players by position, so they must already exist.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Meerkat.Util;
using Meerkat.Menus;
using Meerkat.Engine.Logic;

namespace Meerkat.Engine.Views
{
	internal class Input : IDisposable
	{
		private Dictionary<PlayerIndex, int> m_players;
		public Dictionary<PlayerIndex, int> Players
		{
			get{return m_players;}
		}
		private Dictionary<PlayerIndex, Controller> m_controllers;
		public Dictionary<PlayerIndex, Controller> Controllers
		{
			get{return m_controllers;}
		}
		
		public Input()
		{
			m_players = new Dictionary<PlayerIndex, int>();
			m_controllers = new Dictionary<PlayerIndex, Controller>();
		}
		
		public bool Initialize(GameSettings settings)
		{
			m_players.Clear();
			m_controllers.Clear();
			// The i-th red controller index is paired with the i-th red player, so the team needs
			// at least as many players as listed indexes; an index listed in both teams ends up
			// mapped to the blue player.
			for(int i = 0; i < settings.red_team.Length; i++)
			{
				int player_id = Engine.Instance.Logic.RedTeam.Players[i].Id;
				m_players[settings.red_team[i]] = player_id;
			}
			
			for(int i = 0; i < settings.blue_team.Length; i++)
			{
				int player_id = Engine.Instance.Logic.BlueTeam.Players[i].Id;
				m_players[settings.blue_team[i]] = player_id;
			}
			
			foreach(PlayerIndex index in m_players.Keys)
			{
				// Controllers from an earlier Initialize are dropped above; their handlers stay
				// attached to those objects.
				m_controllers[index] = new Controller(index);
				m_controllers[index].ButtonPressed += OnButtonPressed;
			}
			
			return true;
		}
		
		public void Dispose()
		{
			
			m_players = null;
		}
		
		private void OnButtonPressed(object sender, ButtonPressedArgs args)
		{
			if(args.Button == Meerkat.Util.Button.Start)
			{
				AskForPause();
				// Menus get a fresh controller for the player who pressed Start, so only that
				// player drives the pause menu.
				Menu.SetController(new Controller(args.Player));
			}
		}
		
		private void AskForPause()
		{
			if(Engine.Instance.Logic.GameState == GameState.Playing)
				Engine.Instance.Logic.AskForPause();
		}
		
		public void Update(GameTime game_time)
		{
			Vector2 move;
			foreach(PlayerIndex index in m_controllers.Keys)
			{
				m_controllers[index].Update();
				// This asks again on every frame while the controller is disconnected; AskForPause
				// only forwards the request while the game is Playing.
				if(!m_controllers[index].IsConnected)
					AskForPause();

				move = m_controllers[index].GetPosition();
				if(move != Vector2.Zero)
				{
					move.Y = -move.Y;
					// Milliseconds is the millisecond part of the elapsed time, so a 16 ms frame
					// scales the movement by 0.016.
					Engine.Instance.Logic.MovePlayer(m_players[index], move * (game_time.ElapsedGameTime.Milliseconds / 1000.0f));
				}

				Vector2 effect = m_controllers[index].GetEffect();
				if(effect != Vector2.Zero)
				{
					effect.Y = -effect.Y;
					Engine.Instance.Logic.ApplyEffectToBall(m_players[index], effect * (game_time.ElapsedGameTime.Milliseconds / 1000.0f));
				}
			}
		}
	}
}
