// Stand-in for Microsoft XNA Framework 3.1: with no window and no gamepad, the terminal stands in
// for both when the game runs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Reads standard input line by line and carries the lines out at the start of frames: pad
    /// presses held for some frames, waits, and a print of what the last frame drew.
    /// </summary>
    internal class Terminal
    {
        private ConcurrentQueue<string> m_lines = new ConcurrentQueue<string>();
        /// <summary>
        /// Frames that the current line still takes; the pads are released on its last one.
        /// </summary>
        private int m_busy_frames;
        private bool m_release_at_end;
        private int m_cues_shown;

        public Terminal()
        {
            Console.WriteLine("Commands, one a line: 'P BUTTON ... [N]' holds buttons of pads P (1-4) for N frames " +
                "(A B X Start Up Down Left Right RUp RDown RLeft RRight), 'wait N', 'show'.");
            Release();

            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    m_lines.Enqueue(line);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        public void BeforeFrame()
        {
            if (m_busy_frames > 0)
            {
                --m_busy_frames;
                if (m_busy_frames == 0 && m_release_at_end)
                    Release();
                return;
            }

            string line;
            while (m_lines.TryDequeue(out line))
            {
                if (CarryOut(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                    return;
            }
        }

        /// <summary>
        /// Returns whether the line takes frames.
        /// </summary>
        private bool CarryOut(string[] words)
        {
            int frames;
            if (words.Length == 0)
                return false;
            if (words.Length == 1 && words[0] == "show")
            {
                Show();
                return false;
            }
            if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out frames) && frames > 0)
            {
                m_busy_frames = frames - 1;
                m_release_at_end = false;
                return true;
            }

            int pairs = words.Length / 2;
            frames = 1;
            Vector2[,] sticks = new Vector2[4, 2];
            List<Buttons>[] buttons = new List<Buttons>[4];
            bool readable = pairs > 0 && (words.Length % 2 == 0 || int.TryParse(words[words.Length - 1], out frames)) && frames > 0;
            for (int i = 0; readable && i < pairs; ++i)
            {
                int pad;
                readable = int.TryParse(words[2 * i], out pad) && pad >= 1 && pad <= 4 &&
                    Press(words[2 * i + 1], pad - 1, sticks, buttons);
            }
            if (!readable)
            {
                Console.WriteLine("Cannot read the line '" + String.Join(" ", words) + "'; it is ignored.");
                return false;
            }

            for (int pad = 0; pad < 4; ++pad)
            {
                if (buttons[pad] != null)
                    GamePad.SetState((PlayerIndex)pad, new GamePadState(sticks[pad, 0], sticks[pad, 1], 0, 0, buttons[pad].ToArray()));
            }
            m_busy_frames = frames;
            m_release_at_end = true;
            return true;
        }

        private static bool Press(string button, int pad, Vector2[,] sticks, List<Buttons>[] buttons)
        {
            string[] directions = { "Up", "Down", "Left", "Right", "RUp", "RDown", "RLeft", "RRight" };
            Vector2[] vectors = { new Vector2(0, 1), new Vector2(0, -1), new Vector2(-1, 0), new Vector2(1, 0) };
            Buttons pressed;

            if (buttons[pad] == null)
                buttons[pad] = new List<Buttons>();

            int direction = Array.IndexOf(directions, button);
            if (direction >= 0)
                sticks[pad, direction / 4] += vectors[direction % 4];
            else if (Enum.TryParse(button, out pressed) && (pressed == Buttons.A || pressed == Buttons.B ||
                pressed == Buttons.X || pressed == Buttons.Start))
                buttons[pad].Add(pressed);
            else
                return false;
            return true;
        }

        /// <summary>
        /// Pads One and Two stay connected with nothing held; Three and Four are not connected.
        /// </summary>
        private static void Release()
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0));
            GamePad.SetState(PlayerIndex.Two, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0));
            GamePad.SetState(PlayerIndex.Three, new GamePadState());
            GamePad.SetState(PlayerIndex.Four, new GamePadState());
        }

        private void Show()
        {
            foreach (DrawRecord record in SpriteBatch.Drawn)
                Console.WriteLine(record);
            Console.WriteLine("cues: " + String.Join(", ", SoundBank.Started.GetRange(m_cues_shown, SoundBank.Started.Count - m_cues_shown)));
            m_cues_shown = SoundBank.Started.Count;
        }
    }
}
