/*
 * Animator state behaviour for a lemming's throw. On entry it makes the bomb, then keeps the bomb
 * in the hand each frame until the clip is 72.5% played, tosses it, and on exit frees the X axis
 * and sets walking again.
 */
using UnityEngine;

public class BombThrowBehaviour : StateMachineBehaviour {

	bool isCreated = false;
	bool isThrown = false;
	Lemming lemming;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		isCreated = false;
		isThrown = false;
		lemming = animator.gameObject.GetComponent<Lemming>();
		lemming.CreateBomb ();
		isCreated = true;
	}
	
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// The toss is checked before the hand is repositioned, so the bomb is not pulled back to
		// the hand on the frame it is thrown.
		if (isThrown == false && stateInfo.normalizedTime > 0.725f) {
			lemming.TossBomb();
			isThrown = true;
		}

		if (isCreated == true && isThrown == false) {
			lemming.PositionBombOnHand ();
		}
	}
	
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		lemming.FreezeX (false);
		lemming.Walk (true);
	}

}
