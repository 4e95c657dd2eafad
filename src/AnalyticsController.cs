/*
 * Routes analytics calls from static methods to several backends. Each Log method checks a
 * per-backend static flag and forwards the event, in that backend's own format, to whichever of
 * Google Analytics, Unity Analytics, Fabric Answers and Firebase it supports. Awake looks up a
 * GameObject named "GAv4" and, if it finds one, keeps its tracker and turns Google Analytics on.
 * Start then opens the tracker session and enables Firebase collection, so the flags must already
 * be set when Start runs. The flags are shared static state, and DryRun clears them to silence
 * every guarded call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using Fabric.Answers;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class AnalyticsController : Singleton<AnalyticsController> {
	
	/// <summary>
	/// Set only in Awake. The Log methods test it as a Unity object, so a missing or destroyed
	/// tracker counts as false even while trackingGoogleAnalytics is true.
	/// </summary>
	public static GoogleAnalyticsV4 GATracker {get; private set;}

	/// <summary>
	/// Per-backend switches read by every Log method. Only trackingGoogleAnalytics is turned on in
	/// this class, by Awake; DryRun turns all five off.
	/// </summary>
	public static bool trackingGoogleAnalytics;
	public static bool trackingUnity;
	public static bool trackingFabric;
	public static bool trackingFacebook;
	public static bool trackingFirebase;
	
	// Use this for initialization
	void Awake () {
		// GameObject.Find returns null when no active object has this name, which leaves Google
		// Analytics off.
		if (GameObject.Find("GAv4") != null) {

			GATracker = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
			trackingGoogleAnalytics = true;
		} else { Debug.Log("AnalyticsController not logging");			
		}
	}
	void Start(){
		// Start runs after this object's Awake, so any tracker found there is ready here.
		if (trackingGoogleAnalytics && GATracker){
			GATracker.StartSession();
		}
        // trackingFirebase must already be true when Start runs; setting it later skips this
        // collection switch.
        if (trackingFirebase) {
            Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        }
	}

    /// <summary>
    /// GA receives the numeric val, while Unity Analytics gets only category, action and label
    /// under the event name.
    /// </summary>
    public static void LogEvent(string category, string action, string label, int val = 1, string name = "") {
        if (trackingGoogleAnalytics && GATracker) {
            GATracker.LogEvent(category, action, label, val);
        }
        // An empty name is built from action and label, e.g. action "Play" and label "Intro" give
        // "Play Intro".
        if (name == string.Empty) {
            name = action + " " + label;
        }
        if (trackingUnity) {
            Analytics.CustomEvent(name, new Dictionary<string, object>{
                { "category", category },
                { "action", action },
                { "label", label },
            });
        }
        if (trackingFacebook) {
        }
    }

    /// <summary>
    /// Only Firebase gets these events; an omitted id is sent as an empty item id.
    /// </summary>
    public static void LogCustomEvent(string name, string category, string id = "") {
        if (trackingFirebase) {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(name, new Firebase.Analytics.Parameter[] {
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemCategory, category),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemId, id)
            }
            );
        }
    }

    public static void LogScreen(string screen) {
        if (trackingGoogleAnalytics && GATracker) {
            GATracker.LogScreen(screen);
        }
        if (trackingFirebase) {
            Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen(screen, null);
        }
    }
    
    /// <summary>
    /// The item name becomes the label, so "Sword" yields the Unity event "Store Add Sword"; GA
    /// always gets value 1 whatever the price.
    /// </summary>
    public static void LogAddToCart(double price, string currency, string name, string category, string id) {
	    string evCategory = "Store";
	    string evAction = "Add";
	    string evLabel = name;
        string eventName = evCategory + " " + evAction + " " + evLabel;

	    if (trackingGoogleAnalytics && GATracker) {
	        GATracker.LogEvent(evCategory, evAction, evLabel, 1);
	    }
        if (trackingUnity) {
            Analytics.CustomEvent(eventName, new Dictionary<string, object>{
                { "category", evCategory },
                { "action", evAction },
                { "label", evLabel },
            });
        }
	    if (trackingFacebook) {
	    }
	    if (trackingFabric) {
            // Fabric takes a decimal rounded to two places, e.g. 4.999 becomes 5.00, while
            // Firebase below gets the unrounded double.
            Answers.LogAddToCart((decimal)Math.Round(price, 2),currency,name,category,id);
        }
	    // Firebase gets its predefined add-to-cart event with currency, price and item name;
	    // category and id are not sent to it.
	    if (trackingFirebase) {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventAddToCart, new Firebase.Analytics.Parameter[] {
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterCurrency, currency),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, price),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, name)
            }
            );
        }    
	}

    /// <summary>
    /// count reaches Fabric only; the other backends get a Store/Checkout/name triple built the
    /// same way as LogAddToCart's.
    /// </summary>
    public static void LogCheckout(double price, string currency, string name, string category, int count = 1) {
	    string evCategory = "Store";
	    string evAction = "Checkout";
	    string evLabel = name;
        string eventName = evCategory + " " + evAction + " " + evLabel;

	    if (trackingGoogleAnalytics && GATracker) {
	        GATracker.LogEvent(evCategory, evAction, evLabel, 1);
	    }
        if (trackingUnity) {
            Analytics.CustomEvent(eventName, new Dictionary<string, object>{
                { "category", evCategory },
                { "action", evAction },
                { "label", evLabel },
            });
        }
	    if (trackingFacebook) {
	    }
	    if (trackingFabric) {
            Answers.LogStartCheckout((decimal)Math.Round(price, 2),currency,count);
        }
	    if (trackingFirebase) {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventBeginCheckout, new Firebase.Analytics.Parameter[] {
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterCurrency, currency),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, price),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, name)
            }
            );
        }
	}
	
	/// <summary>
	/// Only Fabric hears about failed purchases, with success passed through; every other backend
	/// logs only when success is true. price goes to GA's item line, Unity and Firebase, while
	/// revenue, tax and shipping go only to GA's transaction call.
	/// </summary>
	public static void LogPurchase(string transaction, string id, double price, double revenue, double tax, double shipping, string currency, string name, string category, bool success = true) {
		// GA's item SKU is the id with a suffix, e.g. "gems100" becomes "gems100_SKU"; the GA
		// transaction call receives the bare id.
		string sku = id + "_SKU";
		if (trackingGoogleAnalytics && GATracker){
			if (success) {
				GATracker.LogItem(transaction, name, sku, category, price, 1);
				GATracker.LogTransaction(transaction, id, revenue, tax, shipping, currency);
			}
		}
        if (trackingUnity) {
            if (success) {
                // Unity's Transaction gets the transaction string as its receipt data, no
                // signature, and the price rounded to two places.
                Analytics.Transaction(id,Convert.ToDecimal(Math.Round(price, 2)),currency,transaction,null);
            }
        }
		if (trackingFacebook) {
		    if (success) {
		    }
        }
        if (trackingFabric) {
            Answers.LogPurchase((decimal)Math.Round(price, 2),currency,success,name,category,id);
        }
        if (trackingFirebase) {
            if (success) {
                Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventEcommercePurchase, new Firebase.Analytics.Parameter[] {
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterCurrency, currency),
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, price),
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterTransactionId, transaction),
                    new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, name)
                }
                );
            }
        }   
	}

    /// <summary>
    /// Only Unity Analytics uses this. Any gender other than exactly "male" is recorded as Female,
    /// since the match is case-sensitive and "Male" also counts as Female. gender must not be null
    /// while trackingUnity is on, or Equals throws.
    /// </summary>
    public static void LogUser(string gender, int year) {
        if (trackingUnity) {
            if (gender.Equals("male")) {
                Analytics.SetUserGender(Gender.Male);
            } else {
                Analytics.SetUserGender(Gender.Female); 
            }
            Analytics.SetUserBirthYear(year);
        }
    }

    /// <summary>
    /// Firebase only; category is sent as the content type, not as the item category.
    /// </summary>
    public static void LogEventSelectContent(string category, string id, string name) {
        if (trackingFirebase) {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSelectContent, new Firebase.Analytics.Parameter[] {
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterContentType, category),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemId, id),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, name)
            });
        }
    }

    public static void LogEventViewItem(string category, string id, string name) {
        if (trackingFirebase) {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventViewItem, new Firebase.Analytics.Parameter[] {
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemCategory, category),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemId, id),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, name),
            });
        }
        // Viewing an item also starts a Fabric level keyed by its id, which
        // LogEventViewItemProgress ends under the same id.
        if (trackingFabric) {
            Answers.LogContentView(name,category,id);
            Answers.LogLevelStart(id);
        }

    }

    /// <summary>
    /// Fabric marks the level a success when progress is 90 or more, e.g. 90 succeeds and 89.9 does
    /// not. Firebase receives progress unchanged as a custom level_progress parameter.
    /// </summary>
    public static void LogEventViewItemProgress(string category, string id, string name, double progress) {
        if (trackingFirebase) {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventViewItem, new Firebase.Analytics.Parameter[] {
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemCategory, category),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemId, id),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, name),
                new Firebase.Analytics.Parameter("level_progress", progress),
            }
            );
        }
        if (trackingFabric) {
            Answers.LogLevelEnd(id,progress,progress >= 90);
        }
    }

    public static void LogEventTutorialBegin(string name) {
        if (trackingFirebase) {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventTutorialBegin, new Firebase.Analytics.Parameter[] {
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, name),
            }
            );
        }
        // Fabric always uses the fixed level name "Tutorial" and ignores name, so this start pairs
        // with the end sent by LogEventTutorialComplete.
        if (trackingFabric) {
            Answers.LogLevelStart("Tutorial");
        }
    }

    public static void LogEventTutorialComplete(string name, double progress) {
        if (trackingFirebase) {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventTutorialComplete, new Firebase.Analytics.Parameter[] {
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemName, name),
            }
            );
        }
        if (trackingFabric) {
            Answers.LogLevelEnd("Tutorial",progress,progress >= 90);
        }
    }
    /// <summary>
    /// Unlike the Log methods, this and SetUserProperty call Firebase without checking
    /// trackingFirebase, so DryRun does not stop them.
    /// </summary>
    public static void SetUserId(string id) {
        Firebase.Analytics.FirebaseAnalytics.SetUserId(id);
    }
    public static void SetUserProperty(string property, string val) {
        Firebase.Analytics.FirebaseAnalytics.SetUserProperty(property, val);
    }

    /// <summary>
    /// After this, every guarded Log call does nothing; GATracker stays assigned but is never
    /// reached.
    /// </summary>
    public static void DryRun() {
        trackingUnity = false;
        trackingFirebase = false;
        trackingFabric = false;
        trackingFacebook = false;
        trackingGoogleAnalytics = false;
    }
}
