using UnityEngine;

public class GameVariantManager : MonoBehaviour {


	public bool isLimitedVersion;
	public bool isSteamVersion;
	public bool usesIAP;
        public bool multiplayerRequiresLogin;
        public string standaloneBuyUrl;
        public string steamBuyUrl;
        public string supportUrl;

	static GameVariantManager main;
	/// <summary>
	/// Lazily finds a GameVariantManager in the scene on first use and caches it, so every static
	/// accessor reads that one instance's fields; while none is found, each access searches again.
	/// </summary>
	static GameVariantManager Main
	{
		get {
			if (main == null) {
				main = FindObjectOfType<GameVariantManager> ();
			}
			return main;
		}
	}
        /// <summary>
        /// Limited only when IAP is on and the complete product has zero purchases; with IAP off
        /// this is always false, whatever isLimitedVersion holds.
        /// </summary>
        public static bool IsLimitedVersion() {
            return (GameVariantManager.UsesIAP () && Unibiller.GetPurchaseCount ("com.brimemex.wqcomplete") == 0);
        }
        public static bool IsSteamVersion() {
            return Main.isSteamVersion;
        }
        public static bool UsesIAP() {
            return Main.usesIAP;
        }
        public static bool MultiplayerRequiresLogin() {
            return Main.multiplayerRequiresLogin;
        }
        /// <summary>
        /// Mobile gives index 0 free and other platforms give 0 to 2; any other index needs IAP off
        /// or a bodies or combo purchase. On mobile with IAP on and no purchases, index 1 returns
        /// false.
        /// </summary>
        public static bool HasBodyExtra(int index) {
            if (GUIScaleManager.IsMobile ()) {
                if (index == 0) {
                    return true;
                }
            } else if (index == 0 ||
                index == 1 || index == 2) {
                return true;
            }
            return (!GameVariantManager.UsesIAP() || Unibiller.GetPurchaseCount("com.brimemex.wqbodies") > 0 || Unibiller.GetPurchaseCount("com.brimemex.wqcombo") > 0);
        }
        /// <summary>
        /// Only index 0 is free; the rest need IAP off or a coats or combo purchase.
        /// </summary>
        public static bool HasPeltPackage (int index) {
            if (index == 0) {
                return true;
            }
            return (!GameVariantManager.UsesIAP() || Unibiller.GetPurchaseCount("com.brimemex.wqcoats") > 0 || Unibiller.GetPurchaseCount("com.brimemex.wqcombo") > 0);
        }
        /// <summary>
        /// Steam builds return the Steam URL.
        /// </summary>
        public static string StandaloneBuyUrl {
            get {
            if (IsSteamVersion() ) {
                                return Main.steamBuyUrl;
                            }
                           return Main.standaloneBuyUrl;
                    }
        }
        public static string SupportUrl {
                    get {
                            return Main.supportUrl;
                    }
            }
}
