/*
 * Wraps the Unibill billing library in a singleton. Start stops and deactivates the object when no
 * unibillInventory resource exists; otherwise it hooks the Unibill callbacks and starts
 * initialisation. Purchase creates a request message and then starts the purchase, or, when
 * billing isn't ready, creates a not-ready message after 0.75 seconds. Purchase callbacks become
 * MessageRmtPurchaseComplete, Cancelled and Failed messages, which BankManager registers for.
 */
using UnityEngine;
using System.Collections;

public class BillingManager : MonoBehaviour {
	
	protected bool mReady = false;

    public static BillingManager instance;

    public static bool Ready
    {
        // False until onBillerReady reports a state other than CRITICAL_ERROR.
        get { return instance != null && instance.mReady; }
    }

	void Awake() {
		if (instance == null)
		{
		    instance = this;
		}
		else
		{
		    Destroy(gameObject);
		    return;
		}
	}

	void Start ()
    {

		if (Resources.Load("unibillInventory") == null){
			Debug.LogError("You must define your purchasable inventory within the inventory editor!");
			this.gameObject.SetActive(false);
			return;
		}


		Unibiller.onBillerReady += onBillerReady;
		Unibiller.onTransactionsRestored += onTransactionsRestored;
		
		
		Unibiller.onPurchaseCancelled += onCancelled;
		Unibiller.onPurchaseFailed += onFailed;
		Unibiller.onPurchaseComplete += onPurchased;

        Debug.Log("Attempting biller initialize");

        Unibiller.Initialise();
	}

    private void OnApplicationPause(bool pauseStatus)
    {
        // Retries initialisation on each resume until billing is ready.
        if (!pauseStatus && !mReady)
        {
            Unibiller.Initialise();
        }
    }

    public static void Purchase(string productId)
    {
        // The request message is created before readiness is checked, so it comes first either
        // way.
        new MessageRmtPurchaseRequest(productId);
        if (Ready == true)
        {
            Unibiller.initiatePurchase(productId);
        }
        else
        {
            instance.DoDelayedNotReady();
        }
    }

    private void DoDelayedNotReady()
    {
        StartCoroutine(DelayedRmtNotReady());
    }

    private IEnumerator DelayedRmtNotReady()
    {
        yield return new WaitForSeconds(0.75f);
        new MessageRmtNotReady();
    }

	private void onBillerReady(UnibillState state){
		mReady = state != UnibillState.CRITICAL_ERROR;

        Debug.Log("onBillerReady:" + state);
	}
	
	
	private void onTransactionsRestored (bool success){
        Debug.Log("Transactions restored.");
	}
	
	//the full PurchasableItem info is returned here
	private void onPurchased(PurchasableItem item){
        Debug.Log("Purchase OK: " + item.Id);
        Debug.Log(string.Format("{0} has now been purchased {1} times.", item.name,
												 Unibiller.GetPurchaseCount(item)));
        new MessageRmtPurchaseComplete(item);
	}
	
	private void onCancelled(PurchasableItem item){
        Debug.Log("Purchase cancelled: " + item.Id);
        new MessageRmtPurchaseCancelled(item);
	}

	private void onFailed(PurchasableItem item){
		// Only the first error is reported; "NO_ERROR" is sent when Unibill gives none.
		UnibillError[] errors = Unibiller.Errors;
		if(errors != null && errors.Length > 0) {
            Debug.LogWarning("Purchase " + item.Id + " failed with error: " + errors[0].ToString());
            new MessageRmtPurchaseFailed(item, errors[0].ToString());
				
		}
        else
        {
            Debug.LogWarning("Purchase " + item.Id + " failed with no error given");
            new MessageRmtPurchaseFailed(item, "NO_ERROR");
        }
	}
}
