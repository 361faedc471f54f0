/*
 * Keeps one sprite per logic object id and swaps those sprites as the game logic raises events.
 * The constructor subscribes to item creation, activation, deactivation and object deletion.
 * Initialize builds the sprite table with default ball and player sprites, and the handlers then
 * add, replace or drop entries by id. BeginDraw and EndDraw bracket one frame on a shared
 * SpriteBatch, with EndDraw dimming the screen while the game is paused, and TranslateFromLogic
 * shifts logic coordinates down onto the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Meerkat.Engine.Logic;
using Meerkat.Util;

namespace Meerkat.Engine.Views
{
    internal class Display
    {

        private Dictionary<int, Sprite> m_sprites;
        public Dictionary<int, Sprite> Sprites { get { return m_sprites; } }

        /// <summary>
        /// Maps each item type to its resource sprite name; it is public and static, and StatsMenu
        /// reads it to find item icons.
        /// </summary>
        public static Dictionary<ItemType, string> ItemSpriteNames;
        static Display() {
            ItemSpriteNames = new Dictionary<ItemType, string>();
            ItemSpriteNames.Add(ItemType.Chaos, "item_chaos");
            ItemSpriteNames.Add(ItemType.Fast, "item_fast");
            ItemSpriteNames.Add(ItemType.Giant, "item_giant");
            ItemSpriteNames.Add(ItemType.Heart, "item_heart");
            ItemSpriteNames.Add(ItemType.Magnet, "item_magnet");
            ItemSpriteNames.Add(ItemType.Random, "item_random");
            ItemSpriteNames.Add(ItemType.Slow, "item_slow");
            ItemSpriteNames.Add(ItemType.Stone, "item_stone");
            ItemSpriteNames.Add(ItemType.Stop, "item_stop");
            ItemSpriteNames.Add(ItemType.Tiny, "item_tiny");
            ItemSpriteNames.Add(ItemType.Trade, "item_trade");
            ItemSpriteNames.Add(ItemType.Wind, "item_wind");
        }

        private SpriteBatch m_sprite_batch;
        private Sprite m_field_sprite;
        public Sprite FieldSprite { get { return m_field_sprite; } }
        private Sprite m_item_container_sprite;
        public Sprite ItemContainerSprite { get { return m_item_container_sprite; } }
        private Texture2D m_white_pixel;
        private Rectangle m_full_screen;

        public Display() {
            m_sprite_batch = new SpriteBatch(
                Application.Instance.GraphicsDevice);

            // The handlers write into m_sprites, which Initialize creates, so Initialize has to
            // run before the logic raises any of these events.
            Engine.Instance.Logic.ItemCreated += OnItemCreated;
            Engine.Instance.Logic.ItemActivated += OnItemActivated;
            Engine.Instance.Logic.ItemDeactivated += OnItemDeactivated;
            Engine.Instance.Logic.ObjectDeleted += OnObjectDeleted;
        }

        private void OnObjectDeleted(object sender, ObjectDeletedArgs args) {
            if (m_sprites.ContainsKey(args.Object.Id)) {
                m_sprites.Remove(args.Object.Id);
            }
        }

        private void OnItemCreated(object sender, ItemArgs args) {
            // Each item gets its own GetCopy of the named resource sprite under the item's id; the
            // indexer replaces any sprite already stored for that id.
            m_sprites[args.Item.Id] = Application.Instance.ResourceManager.Sprites[ItemSpriteNames[args.ItemType]].GetCopy();
        }

        private void OnItemActivated(object sender, ItemArgs args) {
            // Only Stop changes its targets' look: each targeted player becomes the statue sprite
            // of its team, and a target on neither team keeps its sprite.
            switch (args.Item.ItemType) {
                case ItemType.Stop:
                    foreach (Logic.Object obj in args.Item.Targets) {
                        if (Engine.Instance.Logic.RedTeam.Players.Contains(obj)) {
                            m_sprites[obj.Id] = Application.Instance.ResourceManager.Sprites["redplayer_statue"].GetCopy();
                        } else if (Engine.Instance.Logic.BlueTeam.Players.Contains(obj)) {
                            m_sprites[obj.Id] = Application.Instance.ResourceManager.Sprites["blueplayer_statue"].GetCopy();
                        }
                    }
                    break;
            }
            // Once the item is activated, its own sprite is dropped from the table; Remove on an
            // absent id just returns false.
            m_sprites.Remove(args.Item.Id);
        }

        /// <summary>
        /// The default sprite comes back only when no other item of the same type is still
        /// affecting the target; the other targets are still looked at.
        /// </summary>
        private void OnItemDeactivated(object sender, ItemArgs args) {
            foreach (Logic.Object obj in args.Item.Targets) {
                Logic.Item[] items = Engine.Instance.Logic.GetItemsInEffect(obj);
                if (items.Any(item => item.ItemType == args.Item.ItemType)) continue;
                // Only Stop has a sprite to restore; deactivating any other type leaves the
                // target's sprite unchanged.
                switch (args.Item.ItemType) {
                    case ItemType.Stop:
                        this.AssignDefaultSprite(obj);
                        break;
                }
                
            }
        }

        /// <summary>
        /// Picks the base sprite by object type and, for players, by team list; any other object
        /// type, or a player on neither team, gets no entry here.
        /// </summary>
        private void AssignDefaultSprite(Logic.Object obj) {
            switch (obj.Type) {
                case ObjectType.Ball:
                    m_sprites[obj.Id] = Application.Instance.ResourceManager.Sprites["ball"].GetCopy();
                    break;
                case ObjectType.Player:
                    if (Engine.Instance.Logic.RedTeam.Players.Contains(obj)) {
                        m_sprites[obj.Id] = Application.Instance.ResourceManager.Sprites["redplayer"].GetCopy();
                    } else if (Engine.Instance.Logic.BlueTeam.Players.Contains(obj)) {
                        m_sprites[obj.Id] = Application.Instance.ResourceManager.Sprites["blueplayer"].GetCopy();
                    }
                    break;
            }
        }

        public bool Initialize() {
            m_sprites = new Dictionary<int, Sprite>();
            m_white_pixel = new Texture2D(
                Application.Instance.GraphicsDevice,
                1, 1);
            m_white_pixel.SetData<Color>(new Color[] { Color.White });
            m_full_screen = new Rectangle(0, 0, 1280, 720);
            m_field_sprite = Application.Instance.ResourceManager.Sprites["field"];
            m_item_container_sprite = Application.Instance.ResourceManager.Sprites["item_container"];

            // Every object already known to the logic gets its default sprite; objects added later
            // rely on the event handlers.
            foreach (int id in Engine.Instance.Logic.Objects.Keys) {
                Logic.Object obj = Engine.Instance.Logic.Objects[id];
                this.AssignDefaultSprite(obj);
            }

            return true;
        }

        public SpriteBatch BeginDraw() {
            m_sprite_batch.Begin();
            return m_sprite_batch;
        }

        public void EndDraw() {
            // Drawn last inside the same batch, so the 20 percent black overlay lies over
            // everything the caller drew between BeginDraw and EndDraw.
            if (Engine.Instance.Logic.GameState == GameState.Paused) {
                m_sprite_batch.Draw(m_white_pixel, m_full_screen,
                    new Color(Color.Black, 0.2f));
            }

            m_sprite_batch.End();
        }

        public Vector2 TranslateFromLogic(Point src) {
            // Logic space starts 120 pixels below the top of the screen: logic point (150, 300)
            // lands at (150, 420), and the field's bottom edge at y 600 maps to 720, the bottom of
            // the screen.
            return new Vector2(src.X, src.Y + 120);
        }
    }
}
