/*
 * Jumps straight to the "ButtonClick" animator state, with no cross-fade time.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ButtonAnimator : MonoBehaviour
{
	public void AnimateClick()
	{
		GetComponent<Animator>().CrossFade("ButtonClick", 0);
	}
}
