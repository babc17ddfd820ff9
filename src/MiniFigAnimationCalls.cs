/*
 * Plays one of the first two small footstep clips at 0.1 volume unless mDontPlayFootStep is set.
 */
using UnityEngine;

public class MiniFigAnimationCalls : MonoBehaviour {

	public bool mDontPlayFootStep;


	public void PlayFootStep()
	{

		if(!mDontPlayFootStep)
		{
			SoundManager.instance.PlayClip(SoundManager.instance.mSmallFootSteps[Random.Range(0,2)],0.1f);
		}

	}


}
