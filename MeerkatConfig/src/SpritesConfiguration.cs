/*
 * Maps string keys to sprite settings, whose values may be animated sprite subclasses.
 */
using System.Collections.Generic;

namespace Meerkat.Config {
  public class SpritesConfiguration {
    public Dictionary<string, SpriteConfiguration> sprites;
  }
}
