/*
 * Decides whether the demo is available by checking a promo code against a remote server. On
 * Awake, QueryPromoCodeAvailability reads the stored code and, if there is one, posts it for
 * validation; RedeemPromoCode asks the user for a code and posts it for activation. Both requests
 * send a JSON payload passed through Cipher.Encrypt, together with Cipher.iv. WWW_GET routes each
 * response into success or failure handlers that set demoIsAvailable, update PlayerPrefs and show
 * a modal. PlayerPrefs holds the code, a verified flag, and a ShowPromoCodeModel flag that carries
 * an activation forward into the next validation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Mime;
using System.Runtime.InteropServices.ComTypes;
using SimpleJSON;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using JSON = SimpleJSON.JSON;

public class DemoManager : Singleton<DemoManager> {

    public bool deletePlayerPrefs;
    public bool debugOverrideDemo;

    /// <summary>
    /// Starts false and turns true only after a successful activation, a successful validation, or
    /// the network-error fallback in WWW_GET.
    /// </summary>
    public bool demoIsAvailable { get; private set; }

    private string demoPromoCodePlayerPrefsPKey = "demoCode";
    private string promoCodeVerifiedPlayerPrefsPKey ="promoCodeVerified";

    void Awake() {
        QueryPromoCodeAvailability();
    }

    public void RedeemPromoCode() {
        Singleton<UIModalController>.Instance.DisplayInputPanel(LanguageManager.GetValue("enterPromoCode"), LanguageManager.GetValue("promoCodeHelp"),UserEntersPromoCode);
    }
  
    public void UserEntersPromoCode(string promoCode) {
        ActivatePromoCode(promoCode);
    }

    /// <summary>
    /// The payload is {"version":1,"promoCode":&lt;code&gt;}; a response counts as accepted only
    /// when both status and codeStatus are "OK".
    /// </summary>
    private void ActivatePromoCode(string promoCode) {
        JSONNode encodedContent = JSON.Parse("{}");
        encodedContent["version"].AsInt = 1;
        encodedContent["promoCode"] = promoCode;
        string encodedString = Cipher.Encrypt(encodedContent.ToString());
        WWWForm form = new WWWForm();
        form.AddField("data", encodedString);
        form.AddField("iv", Cipher.iv);

        string url = "https://app.promo-server.example/api/promoCode/activate";
        WWW www = new WWW(url, form); 

        Action<string> keyRequestWWWCallback = delegate(string response) {
            JSONNode responseStringObj = JSON.Parse(response);
            bool requestOk = responseStringObj["status"].Value == "OK";
            bool codeOk = responseStringObj["codeStatus"].Value == "OK";
            if (requestOk && codeOk) {
                PromoCodeActivationSuccess(promoCode);
            } else {
                PromoCodeActivationFail(promoCode,responseStringObj["errorCode"]);
            }
            // Set after every answered activation, whether it succeeded or not, so the next
            // successful validation shows the remaining-days panel once and then clears this flag.
            PlayerPrefs.SetInt("ShowPromoCodeModel", 1);
        };
        StartCoroutine(WWW_GET(www, keyRequestWWWCallback));
    }

    private void PromoCodeActivationSuccess(string promoCode) {
        PlayerPrefs.SetString(demoPromoCodePlayerPrefsPKey, promoCode);
        demoIsAvailable = true;
        Singleton<UIModalController>.Instance.DisplayInfoPanel(LanguageManager.GetValue("promoCodeActivation"),
                LanguageManager.GetValue("enjoyIxrelor"), ContentManager.ReloadUI, null, true, false);        
    }

    /// <summary>
    /// Only a consumed code is wiped from storage here. An unknown error code leaves errorMsg
    /// empty, so the panel shows a title with no message.
    /// </summary>
    private void PromoCodeActivationFail(string promoCode, string errorCode) {
        string errorMsg = string.Empty;
        switch (errorCode) {
            case "ERROR_PROMOCODE_WRONG":
                errorMsg = LanguageManager.GetValue("ERROR_PROMOCODE_WRONG");
                break;
            case "ERROR_PROMOCODE_USED":
                errorMsg = LanguageManager.GetValue("ERROR_PROMOCODE_USED");
                break;
            case "ERROR_PROMOCODE_CONSUMED":
                errorMsg = LanguageManager.GetValue("ERROR_PROMOCODE_CONSUMED");
                PlayerPrefs.SetString(demoPromoCodePlayerPrefsPKey, string.Empty);
                break;
        }
        Singleton<UIModalController>.Instance.DisplayInfoPanel(LanguageManager.GetValue("promoCodeActivation"), errorMsg);
    }

    private void QueryPromoCodeAvailability() {
        // Check if we already have a validated demo code

        string promoCode = PlayerPrefs.GetString(demoPromoCodePlayerPrefsPKey,string.Empty);
        bool promoCodeVerified = PlayerPrefs.GetInt(promoCodeVerifiedPlayerPrefsPKey,0) == 1;

        promoCodeVerified = false;
        
        if (promoCode != string.Empty && promoCodeVerified) {            
            demoIsAvailable = true;
            return;
        }

        // Without a stored code no request is made, and the demo stays unavailable until a code is
        // activated.
        if (promoCode == string.Empty) {
            demoIsAvailable = false;
            return;
        }

        // The stored code is posted to the validate endpoint in the same encrypted payload shape
        // that activation uses.
        JSONNode encodedContent = JSON.Parse("{}");
        encodedContent["version"].AsInt = 1;
        encodedContent["promoCode"] = promoCode;
        string encodedString = Cipher.Encrypt(encodedContent.ToString());
        WWWForm form = new WWWForm();
        form.AddField("data", encodedString);
        form.AddField("iv", Cipher.iv);

        string url = "https://app.promo-server.example/api/promoCode/validate";
        WWW www = new WWW(url, form);

        Action<string> keyRequestWWWCallback = delegate(string response) {
            JSONNode responseStringObj = JSON.Parse(response);
            bool requestOk = responseStringObj["status"].Value == "OK";
            bool codeOk = responseStringObj["codeStatus"].Value == "OK";
            if (requestOk && codeOk) {
                PromoCodeValidationSuccess(promoCode,responseStringObj["remainingDays"]);
            } else {
                PromoCodeValidationFail(promoCode, responseStringObj["errorCode"]);
            }
        };
        StartCoroutine(WWW_GET(www, keyRequestWWWCallback));

    }
  
    /// <summary>
    /// daysLeft comes from the server's remainingDays, e.g. 5 is shown between the two localized
    /// phrases. Both branches end in ContentManager.ReloadUI, either as the panel callback or
    /// called directly.
    /// </summary>
    private void PromoCodeValidationSuccess(string promoCode, string daysLeft) {
        demoIsAvailable = true;
        PlayerPrefs.SetInt(promoCodeVerifiedPlayerPrefsPKey, 1);
        if (PlayerPrefs.GetInt("ShowPromoCodeModel",0) == 1) {
            Singleton<UIModalController>.Instance.DisplayInfoPanel(LanguageManager.GetValue("ixrelorDemo"),
            LanguageManager.GetValue("enjoyIxrelor") + " " + daysLeft + " " +  LanguageManager.GetValue("daysLeft"),
             ContentManager.ReloadUI, null, false, false);
            PlayerPrefs.SetInt("ShowPromoCodeModel", 0);
        } else {
            ContentManager.ReloadUI();
        }
    }

    private void PromoCodeValidationFail(string promoCode, string errorCode) {
        string errorMsg = string.Empty;
        switch (errorCode) {
            case "ERROR_PROMOCODE_WRONG":
                errorMsg = LanguageManager.GetValue("ERROR_PROMOCODE_WRONG");
                break;
            case "ERROR_PROMOCODE_USED":
                errorMsg = LanguageManager.GetValue("ERROR_PROMOCODE_USED");
                break;
            case "ERROR_PROMOCODE_CONSUMED":
                errorMsg = LanguageManager.GetValue("ERROR_PROMOCODE_CONSUMED");
                break;
        }
        // Unlike activation failure, every validation failure, unknown codes included, clears the
        // stored code, so the next launch sends no request.
        PlayerPrefs.SetString(demoPromoCodePlayerPrefsPKey, string.Empty);
        Singleton<UIModalController>.Instance.DisplayInfoPanel(LanguageManager.GetValue("promoCodeValidation"),errorMsg, ContentManager.ReloadUI, null, true, false);
        demoIsAvailable = false;
    }

    /// <summary>
    /// On a transport error the callback is skipped, so ShowPromoCodeModel is not set. If a code is
    /// already stored, access is granted as though activation had succeeded; otherwise a
    /// server-error panel is shown.
    /// </summary>
    IEnumerator WWW_GET(WWW www, Action<string> callback) {
        yield return www;

        if (www.error == null) {
            callback(www.text);
        } else {
            string storedPromoCode = PlayerPrefs.GetString(demoPromoCodePlayerPrefsPKey, string.Empty);
            if (storedPromoCode != string.Empty) {
                PromoCodeActivationSuccess(storedPromoCode);
            } else {
                Singleton<UIModalController>.Instance.DisplayInfoPanel(LanguageManager.GetValue("errorTitle"), LanguageManager.GetValue("serverError"));
            }
            
        }
    }

}
