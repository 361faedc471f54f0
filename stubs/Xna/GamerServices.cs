// Stand-in for Microsoft XNA Framework 3.1: Xbox LIVE services, not rebuilt. The game runs as an
// unpaid trial and nobody is signed in; only a test's own call changes either.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool s_trial_mode = true;

        public static bool IsTrialMode { get { return s_trial_mode; } }
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// The last player for whom the marketplace was shown; nothing is bought.
        /// </summary>
        internal static PlayerIndex? MarketplaceShownFor { get; set; }

        public static void ShowMarketplace(PlayerIndex player)
        {
            MarketplaceShownFor = player;
        }

        /// <summary>
        /// For tests only.
        /// </summary>
        internal static void SetTrialMode(bool trial_mode)
        {
            s_trial_mode = trial_mode;
        }
    }

    public class GamerPrivileges
    {
        internal bool m_allow_purchase_content;

        public bool AllowPurchaseContent { get { return m_allow_purchase_content; } }
    }

    public abstract class Gamer
    {
        private static SignedInGamerCollection s_signed_in = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return s_signed_in; } }
    }

    public class SignedInGamer : Gamer
    {
        private GamerPrivileges m_privileges = new GamerPrivileges();

        internal SignedInGamer()
        {
        }

        public GamerPrivileges Privileges { get { return m_privileges; } }
    }

    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        private Dictionary<PlayerIndex, SignedInGamer> m_gamers = new Dictionary<PlayerIndex, SignedInGamer>();

        public SignedInGamer this[PlayerIndex index]
        {
            get { return m_gamers.GetValueOrDefault(index); }
        }

        /// <summary>
        /// For tests only: signs a gamer in at that index, or out with null.
        /// </summary>
        internal void SetGamer(PlayerIndex index, bool? allow_purchase_content)
        {
            m_gamers.Remove(index);
            if (allow_purchase_content.HasValue)
                m_gamers[index] = new SignedInGamer { Privileges = { m_allow_purchase_content = allow_purchase_content.Value } };
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            return m_gamers.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
