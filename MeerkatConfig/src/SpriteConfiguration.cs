/*
 * Holds the asset name that every sprite configuration, animated or not, inherits.
 */
using System;

namespace Meerkat.Config {

  public class SpriteConfiguration {

    public String asset_name;
  }
}
