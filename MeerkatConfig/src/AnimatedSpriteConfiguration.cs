/*
 * Adds frame timing and frame width to the base sprite settings for animated sprites.
 */
namespace Meerkat.Config {
  public class AnimatedSpriteConfiguration : SpriteConfiguration {

    public int time_per_frame;

    public int frame_width;
  }
}
