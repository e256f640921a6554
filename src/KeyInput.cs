/*
 * Maps keyboard keys to juggler actions each frame. E and U balance a club; D, S, A and J, K, L
 * throw cross, low and same-hand from the hands stored in left and right. Space claps and Q
 * catches. Releasing any throw key of a hand, or Space, clears that pending input.
 */
using UnityEngine;

public class KeyInput : MonoBehaviour {

    JuggleHand left, right;
    Juggler juggler;

    void OnEnable()
    {
        juggler = GameManager.getJuggler();
        left = juggler.rightHand;
        right = juggler.leftHand;
    }

	void Update () {
        if (Input.GetKeyDown(KeyCode.E))
            juggler.balanceClub(false);
        if (Input.GetKeyDown(KeyCode.U))
            juggler.balanceClub(true);

        // Only one throw key per hand counts per frame, and a key-up is checked only when no throw
        // key of that hand went down.
        if (Input.GetKeyDown(KeyCode.D))
            left.throwObject(TrickHandler.ThrowType.CROSS, false);
        else if (Input.GetKeyDown(KeyCode.S))
            left.throwObject(TrickHandler.ThrowType.LOW, false);
        else if (Input.GetKeyDown(KeyCode.A))
            left.throwObject(TrickHandler.ThrowType.SAME_HAND, false);
        else if (Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.S) || Input.GetKeyUp(KeyCode.D))
            juggler.clearInput(false);

        if (Input.GetKeyDown(KeyCode.J))
            right.throwObject(TrickHandler.ThrowType.CROSS, false);
        else if (Input.GetKeyDown(KeyCode.K))
            right.throwObject(TrickHandler.ThrowType.LOW, false);
        else if (Input.GetKeyDown(KeyCode.L))
            right.throwObject(TrickHandler.ThrowType.SAME_HAND, false);
        else if (Input.GetKeyUp(KeyCode.J) || Input.GetKeyUp(KeyCode.K) || Input.GetKeyUp(KeyCode.L))
            juggler.clearInput(true);

        if (Input.GetKeyDown(KeyCode.Space))
            juggler.doClap();
        else if (Input.GetKeyUp(KeyCode.Space))
            juggler.clearInput();

        if (Input.GetKeyDown(KeyCode.Q))
            juggler.doCatch();
    }
}
