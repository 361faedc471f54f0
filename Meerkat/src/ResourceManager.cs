/*
 * Loads and caches the audio banks, sprites and fonts used by menus and matches. The constructor
 * opens the sound bank. Each Load method loads its wave bank, sprite set or font only if it is not
 * already loaded, so repeated calls cost little and LoadEverything works after partial loading.
 * Sprites from all three configuration files share one dictionary keyed by name, and the first
 * entry loaded under a name wins.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Meerkat.Util;
using Meerkat.Config;

namespace Meerkat
{
    public class ResourceManager
    {
        SoundBank m_sound_bank;
        WaveBank m_wave_bank_game_effects;
        WaveBank m_wave_bank_menu_effects;
        WaveBank m_wave_bank_music;

        /// <summary>
        /// One dictionary for game, menu and item sprites, so names must be unique across the
        /// configuration files.
        /// </summary>
        Dictionary<string, Sprite> m_sprites;

        SpriteFont m_menu_font;
        SpriteFont m_menu_label_font;

        SpriteFont m_digital_font;

        public SoundBank SoundBank { get { return m_sound_bank; } }
        public Dictionary<string, Sprite> Sprites { get { return m_sprites; } }

        public SpriteFont MenuFont { get { return m_menu_font; } }
        public SpriteFont MenuLabelFont { get { return m_menu_label_font; } }

        public SpriteFont DigitalFont { get { return m_digital_font; } }

        public ResourceManager()
        {
            m_sprites = new Dictionary<string, Sprite>();

            // Requires Application.Instance.AudioEngine to exist before the manager is
            // constructed.
            m_sound_bank = new SoundBank(
                Application.Instance.AudioEngine,
                @"Content/Audio/Sound Bank.xsb");
        }

        public void LoadMusic()
        {
            if (m_wave_bank_music == null)
            {
                // The offset and packet-size arguments select XNA's streaming WaveBank
                // constructor, so music is streamed rather than held in memory. The audio engine
                // is updated right away so the streaming bank can start preparing.
                m_wave_bank_music = new WaveBank(
                    Application.Instance.AudioEngine,
                    @"Content/Audio/music.xwb", 0, 16);
                Application.Instance.AudioEngine.Update();
            }
        }

        public void LoadGameEffects()
        {
            if (m_wave_bank_game_effects == null)
            {
                m_wave_bank_game_effects = new WaveBank(
                    Application.Instance.AudioEngine,
                    @"Content/Audio/game_effects.xwb");
            }
        }

        public void LoadMenuEffects()
        {
            if (m_wave_bank_menu_effects == null)
            {
                m_wave_bank_menu_effects = new WaveBank(
                    Application.Instance.AudioEngine,
                    @"Content/Audio/menu_effects.xwb");
            }
        }

        /// <summary>
        /// Loads a SpritesConfiguration through the content pipeline and builds a sprite for each
        /// name not yet present. The texture path is "Images/" plus the asset name, so asset "ball"
        /// loads "Images/ball". Animated entries become AnimatedSprite with their frame width and
        /// time per frame, other non-null entries become plain Sprite, and null entries are
        /// skipped.
        /// </summary>
        void LoadSprites(string config_file)
        {
            SpritesConfiguration sprites_config =
                Application.Instance.Content.Load<SpritesConfiguration>(
                config_file);

            foreach (String sprite_name in sprites_config.sprites.Keys)
            {
                // Skipping existing names keeps the sprite already stored and avoids reloading its
                // texture when a configuration is read again.
                if (!m_sprites.ContainsKey(sprite_name))
                {
                    string asset_name = @"Images/" +
                        sprites_config.sprites[sprite_name].asset_name;
                    Texture2D texture =
                        Application.Instance.Content.Load<Texture2D>(
                        asset_name);

                    // The animated type is tested first because an animated entry would also pass
                    // the plain non-null test below.
                    if (sprites_config.sprites[sprite_name] is
                        AnimatedSpriteConfiguration)
                    {
                        AnimatedSpriteConfiguration animated_config =
                            (AnimatedSpriteConfiguration)
                            sprites_config.sprites[sprite_name];
                        AnimatedSprite sprite =
                            new AnimatedSprite(
                                texture, animated_config.frame_width,
                            animated_config.time_per_frame);
                        
                        m_sprites[sprite_name] = sprite;
                    }
                    else if (sprites_config.sprites[sprite_name] != null)
                    {
                        Sprite sprite = new Sprite(texture);
                        m_sprites[sprite_name] = sprite;
                    }
                }
            }
        }

        public void LoadGameSprites()
        {
            LoadSprites(@"Images/ConfigGame");

            // Like the sprites, the font is loaded once and kept.
            if (m_digital_font == null)
                m_digital_font =
                    Application.Instance.Content.Load<SpriteFont>(
                    @"digital_font");
        }

        public void LoadMenuSprites()
        {
            LoadSprites(@"Images/ConfigMenu");

            if (m_menu_font == null)
                m_menu_font =
                    Application.Instance.Content.Load<SpriteFont>(
                    @"menu_font");

            if (m_menu_label_font == null)
                m_menu_label_font =
                    Application.Instance.Content.Load<SpriteFont>(
                    @"menu_label_font");
        }

        public void LoadItemsSprites()
        {
            LoadSprites(@"Images/ConfigItems");
        }

        /// <summary>
        /// Loads music, then menu effects and sprites, then game effects, game sprites and item
        /// sprites. Parts already loaded are skipped.
        /// </summary>
        public void LoadEverything()
        {
            LoadMusic();
            LoadMenuEffects();
            LoadMenuSprites();
            LoadGameEffects();
            LoadGameSprites();
            LoadItemsSprites();
        }
    }
}
