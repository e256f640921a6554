/*
 * Gates an item behind a credit cost through two popups. A confirmation tagged BUY comes first,
 * then a notice tagged PURCHASE whose close calls the stored listener.
 */
using UnityEngine;

public class LockedItem : MonoBehaviour, PopupDialog.Listener
{
    const int BUY = 1000;
    const int PURCHASE = 2000;

    public interface Listener
    {
        void onPurchased();
    }

    public int cost;
    public CreditHandler creditHandler;
    public PopupDialog popup;
    public PopupDialog info;
    public bool purchased;
    Listener listener;

    public void verifyUnlock(Listener listener)
    {
        // Items already purchased return at once and never call the listener.
        if (purchased)
            return;

        this.listener = listener;
        int credits = creditHandler.getCredits();
        // The shortfall notice has no listener, so closing it leads nowhere further.
        if (credits >= cost)
            popup.show(this, BUY, "Purchase", "Unlock " + gameObject.name + " for " + cost + " credits?");
        else
            info.show("Unsufficient credits", cost + " credits is required to unlock " + gameObject.name + ".");
    }

    void unlock()
    {
        // Marks the item purchased and subtracts the cost before showing the notice.
        purchased = true;
        creditHandler.addCredits(-1 * cost);
        info.show(this, PURCHASE, "Congratulations!", "You unlocked " + gameObject.name);
    }

    public void onPopupResult(int data, bool result)
    {
        if (data == BUY)
        {
            // A declined confirmation leaves credits and state unchanged.
            if (result)
                unlock();
        }
        else if (data == PURCHASE)
            listener.onPurchased();
    }
}
