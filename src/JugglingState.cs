/*
 * Animator state behaviour that blends the juggler's hands, elbows and head toward scene targets
 * while the state runs. OnStateEnter caches the juggler's transforms and parameter hashes.
 * OnStateUpdate eases the IK weights and look height each frame, and OnStateIK applies them;
 * during a pirouette it also pins the feet. Weights fade rather than switch: at 4 per second a
 * full blend takes a quarter second.
 */
using UnityEngine;

public class JugglingState : StateMachineBehaviour {

    Juggler juggler;
    Transform jugglerTransform;
    Transform leftHand;
    Transform rightHand;
    Transform spinRightFoot;
    Transform rightElbow;
    Transform leftElbow;
    Transform refTrf;
    Vector3 refPos;
    Vector3 spinLeftFootPosition = new Vector3();
    float ikWeightSpeed = 4f;
    /// <summary>
    /// Shared weight for hand and elbow IK, kept between 0 and 1.
    /// </summary>
    float ikWeights;
    /// <summary>
    /// Head look-at weight between 0 and 1, restarted at 0 on each entry.
    /// </summary>
    float ikWeightsHead;
    float balanceLookHeight = 3f;
    float lookHeight;
    float lookSpeed = 4f;
    int CLAP;
    int IN_AIR;
    int FALL_BWD;
    Vector3 lookAtPosition = new Vector3();

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ikWeightsHead = 0f;
        juggler = GameManager.getJuggler();
        jugglerTransform = juggler.transform;
        refTrf = GameManager.referenceTransform;
        refPos = refTrf.position;
        // Captured once at entry, so the left foot stays planted where it stood when the state
        // began.
        spinLeftFootPosition = animator.GetBoneTransform(HumanBodyBones.LeftFoot).transform.position;
        spinRightFoot = juggler.spinRightFoot;
        rightHand = juggler.rightHand.transform;
        leftHand = juggler.leftHand.transform;
        rightElbow = juggler.rightElbow;
        leftElbow = juggler.leftElbow;
        CLAP = Animator.StringToHash("Clap");
        IN_AIR = Animator.StringToHash("InAir");
        FALL_BWD = Animator.StringToHash("FallBwd");
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        bool lookAtJuggleObject = juggler.lookAtClub || (animator.GetBool(IN_AIR) && !animator.GetBool(FALL_BWD));
        // Ramps toward 1 while watching a balanced club or in the air without falling backward,
        // and toward 0 otherwise; from 0 it reaches 1 in 0.25 s.
        ikWeightsHead = Mathf.Clamp01(ikWeightsHead + ikWeightSpeed * Time.deltaTime * (lookAtJuggleObject ? 1 : -1));

        // A clap on layer 4 drops hand IK at once so the clap animation is not pulled toward the
        // hand targets, and the look height is left as it is.
        if (animator.GetCurrentAnimatorStateInfo(4).shortNameHash == CLAP)
        {
            ikWeights = 0;
            return;
        }

        // Fades hand IK out during any layer 0 transition and back in otherwise.
        ikWeights = Mathf.Clamp01(ikWeights + ikWeightSpeed * Time.deltaTime * (animator.IsInTransition(0) ? -1 : 1));
        // Look height eases toward the balance height, the pirouette look-up height when it is
        // positive, or the juggler's own look height, in that priority.
        if (juggler.lookAtClub)
            lookHeight = Util.lerpTo(lookHeight, balanceLookHeight, lookSpeed);
        else if (juggler.doPirouette && juggler.lookUpInPirouette > 0)
            lookHeight = Util.lerpTo(lookHeight, juggler.lookUpInPirouette, lookSpeed);
        else 
            lookHeight = Util.lerpTo(lookHeight, juggler.getLookAtHeight(), lookSpeed);
    }

    override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetIKPosition(AvatarIKGoal.RightHand, rightHand.position);
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeights);
        animator.SetIKRotation(AvatarIKGoal.RightHand, rightHand.rotation);
        animator.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeights);

        animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHand.position);
        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeights);
        animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHand.rotation);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikWeights);

        animator.SetIKHintPosition(AvatarIKHint.RightElbow, rightElbow.position);
        animator.SetIKHintPositionWeight(AvatarIKHint.RightElbow, ikWeights);

        animator.SetIKHintPosition(AvatarIKHint.LeftElbow, leftElbow.position);
        animator.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, ikWeights);

        if (juggler.inPirouette())
        {
            animator.SetIKPosition(AvatarIKGoal.LeftFoot, spinLeftFootPosition);
            animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
            if (spinRightFoot)
            {
                animator.SetIKPosition(AvatarIKGoal.RightFoot, spinRightFoot.position);
                // Right foot weight peaks mid-spin: spinLerpPosition 0 or 1 gives 0, 0.5 gives 1,
                // and 0.25 gives 0.5.
                animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1 - Mathf.Abs(0.5f - juggler.spinLerpPosition) * 2);
            }
        }

        // Target sits above the reference point by the look height plus the juggler's height, and
        // 2 units back along the reference forward axis.
        lookAtPosition = refPos + refTrf.up * (lookHeight + jugglerTransform.position.y) - 2 * refTrf.forward;
        animator.SetLookAtPosition(lookAtPosition);
        animator.SetLookAtWeight(ikWeightsHead);
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Clears InAir on leaving, since it would otherwise keep the head look-at condition true
        // on the next entry.
        animator.SetBool(IN_AIR, false);
    }
}
