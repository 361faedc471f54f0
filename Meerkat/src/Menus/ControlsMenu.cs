/*
 * A singleton in-game menu that lists the controls and returns to the previous state. Its items
 * are built once, in the private constructor. Initialize subscribes the Back button, and every
 * exit goes through OnBack, which unsubscribes and pops the state stack. Initialize must therefore
 * run each time the menu is pushed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Meerkat.Menus
{
    public class ControlsMenu : InGameMenu
    {
        Button m_back;
        
        static ControlsMenu m_instance = null;
        public static ControlsMenu Instance
        {
            get
            {
                if (m_instance == null) m_instance = new ControlsMenu();
                return m_instance;
            }
        }

        /// <summary>
        /// Runs once, on the first Instance access, so the menu font must already be loaded by
        /// then, or a null font is captured for good.
        /// </summary>
        private ControlsMenu()
        {
            SpriteFont sub_font = Application.Instance.ResourceManager.MenuFont;
            
            m_back = new Button("Back", this);
            
            // A one-column table with its column aligned left.
            Table table = new Table(1, new Alignment[] { Alignment.Left }, this);
            table.AddRow(
                new Label("- Use the Left Stick to move your player on the field", sub_font, Color.White, this));
            table.AddRow(
                new Label("- Use the Right Stick to apply some effect to the ball after kicking it", sub_font,
                          Color.White, this));
            table.AddRow(
                new Label("- Grab Items to have an advantage for a short time!", sub_font,
                          Color.White, this));

            m_items = new MenuItem[]
            {
                new Label("Controls", this),
                table,
                new Separator(this),
                m_back
            };
        }

        void RegisterEvents()
        {
            m_back.OnClick += OnBack;
        }

        void UnregisterEvents()
        {
            m_back.OnClick -= OnBack;
        }

        public override bool Initialize()
        {
            RegisterEvents();
            return base.Initialize();
        }

        /// <summary>
        /// The controller Back button plays the back cue and leaves the menu the same way a Back
        /// click does. The base handling still runs afterward.
        /// </summary>
        protected override void ButtonPressed(Util.ButtonPressedArgs args)
        {
            if (args.Button == Util.Button.Back)
            {
                Application.Instance.ResourceManager.SoundBank.PlayCue(
                    "back");
                OnBack(this, EventArgs.Empty);
            }
            base.ButtonPressed(args);
        }

        /// <summary>
        /// Unsubscribing before the pop keeps the next Initialize from adding a second handler.
        /// </summary>
        void OnBack(object sender, EventArgs e)
        {
            UnregisterEvents();
            Application.Instance.States.Pop();
        }
    }
}
