/*
 * Gives falling objects to the juggler at this grip. Only trigger colliders tagged with
 * colliderTag that are moving downward and that willCatch accepts are caught; their physics is
 * frozen and their collider turned off before catchObject.
 */
using UnityEngine;

public class Grip : MonoBehaviour {
    public string colliderTag;

    void OnTriggerEnter(Collider other) {
        if (!other.isTrigger) return;
        if (!other.CompareTag(colliderTag)) return;
        var jugglerObject = other.GetComponent<JugglerObject>();
        if (!jugglerObject) return;

        var rb = jugglerObject.rb;
        if (rb.velocity.y >= 0f) return;
        var juggler = GameManager.getJuggler();
        if (!juggler.willCatch(jugglerObject, transform)) return;
        rb.isKinematic = true;
        jugglerObject.enableCollider(false);
        juggler.catchObject(jugglerObject, transform);
    }
}
