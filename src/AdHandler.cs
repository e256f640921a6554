/*
 * Shows a Unity Ads video and reports the outcome to a listener along with an integer it is given
 * back. showAd stores the caller's data and starts a coroutine that waits up to three seconds of
 * real time for an ad to be ready before showing it or reporting failure. Listener and clientData
 * are single fields, so a second request before the first finishes replaces both.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class AdHandler : MonoBehaviour {

    public enum VideoType {VIDEO, REWARDED_VIDEO};

    public interface Listener {
        void onAddFinished(bool result, int clientData);
    }

    private Listener listener;
    private int clientData;
    private ShowOptions showOptions;

    private void Awake() {
        showOptions = new ShowOptions();
    }

    public void showAd(VideoType type, Listener listener, int clientData) {
        this.clientData = clientData;
        StartCoroutine(showAdWhenReady(type, listener));
    }

    private IEnumerator showAdWhenReady(VideoType type, Listener listener) {
        this.listener = listener;
        showOptions.resultCallback = onAdResult;

        float startTime = Time.realtimeSinceStartup;
        float delay = 0;
        // Uses realtimeSinceStartup so the wait still ends while timeScale is zero; readiness is
        // polled once per frame.
        while (delay < 3 && !Advertisement.IsReady()) {
            yield return null;
            delay = Time.realtimeSinceStartup - startTime;
        }
        if (Advertisement.IsReady()) {
            if (type == VideoType.REWARDED_VIDEO) {
                Advertisement.Show("rewardedVideo", showOptions);
            } else {
                Advertisement.Show("video", showOptions);
            }

        } else {
            onAdResult(ShowResult.Failed);
        }

    }

    private void onAdResult(ShowResult result) {
        // Only Failed counts as false; both Finished and Skipped give true.
        listener.onAddFinished(result != ShowResult.Failed, clientData);
    }

}
