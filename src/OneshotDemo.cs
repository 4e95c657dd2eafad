/*
 * Deletes the stored promo verification flag from PlayerPrefs on Awake.
 */
using UnityEngine;

public class OneshotDemo: MonoBehaviour {

	private string promoCodeVerifiedPlayerPrefsPKey ="promoCodeVerified";

    void Awake() {
		PlayerPrefs.DeleteKey(promoCodeVerifiedPlayerPrefsPKey);
	}
}
