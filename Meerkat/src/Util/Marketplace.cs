/*
 * Checks signed-in gamer privileges to decide whether a purchase can be offered, either for one
 * controller or for any signed-in gamer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;

namespace Meerkat.Util
{
    public static class Marketplace
    {
        public static bool CanPurchase(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            // A controller with no signed-in gamer cannot purchase.
            if (gamer == null) return false;
            if (!gamer.Privileges.AllowPurchaseContent) return false;

            return true;
        }

        public static bool CanAnyonePurchase()
        {
            // Returns true at the first gamer allowed to purchase, and false when nobody is signed
            // in.
            foreach (SignedInGamer player in Gamer.SignedInGamers)
                if (player.Privileges.AllowPurchaseContent) return true;

            return false;
        }
    }
}
