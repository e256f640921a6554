/*
 * Binds a popup's headline and body text, remembers who asked for it, and hands the yes/no answer
 * back when a button calls onResult. Results go to the Listener given to show, or to
 * GameManager.getJuggler() when none was given. Awake records the start position so callers that
 * move the panel can put it back with resetPosition.
 */
using UnityEngine.UI;
using UnityEngine;

public class PopupDialog : MonoBehaviour
{
    public Text infoText;
    public Text headline;
    public GameObject helpButton;

    private Listener listener;
    private int clientData;
    private Vector3 startPos;

    void Awake()
    {
        // Captured once at wake-up, so resetPosition undoes any Translate applied later, such as
        // the downward shift Purchaser gives before each failure message.
        startPos = transform.position;
    }

    public void resetPosition()
    {
        transform.position = startPos;
    }

    public void show(string headline, string text)
    {
        // Passing a null listener sends the answer to the juggler, with clientData 0.
        show(null, 0, headline, text);
    }

    public void show(Listener listener, int clientData, string headline, string text)
    {
        this.listener = listener;
        this.clientData = clientData;
        infoText.text = text;
        this.headline.text = headline;
    }

    public void onResult(bool result)
    {
        // The panel hides before the callback runs, so a listener may show it again from inside
        // onPopupResult.
        gameObject.SetActive(false);
        if (listener == null)
        {
            GameManager.getJuggler().onPopupResult(clientData, result);
        }
        else
        {
            listener.onPopupResult(clientData, result);
        }
    }

    public interface Listener
    {
        void onPopupResult(int data, bool result);
    }

    public void enableHelp(bool enable)
    {
        helpButton.SetActive(enable);
    }
}
