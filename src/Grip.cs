using UnityEngine;

public class Grip : MonoBehaviour {
    public string colliderTag;

    void OnTriggerEnter(Collider other) {
        if (!other.isTrigger) return;
        if (!other.CompareTag(colliderTag)) return;
        var jugglerObject = other.GetComponent<JugglerObject>();
        if (!jugglerObject) return;

        var rb = jugglerObject.rb;
        var vel = rb.velocity;
        if (vel.y >= 0f) return;
        var juggler = GameManager.getJuggler();
        var otherT = other.gameObject.transform;
        if (!juggler.willCatch(jugglerObject, transform)) return;
        rb.isKinematic = true;
        jugglerObject.enableCollider(false);
        juggler.catchObject(jugglerObject, transform);
    }
}
