/*
 * Traps the current dino in a cage and later breaks it free. When an object whose parent is named
 * "gyroball" enters the trigger, the ball is stopped and pinned to the cage's parent. SpringTrap
 * then plays the close animation and sets the GameManager trapped multiplier to 2. While mTrapped
 * is true, Update counts time and Space presses, and calls BreakTrap once either limit is passed.
 * BreakTrap frees the dino, throws the two cage halves out with physics, sets the multiplier back
 * to 1 and starts the boost.
 */
using UnityEngine;

public class Cage : MonoBehaviour {

	public bool mTrapped = false;

    public bool mBallTrapped = false;
	/// <summary>
	/// Counts Space presses since the last break; Update breaks the trap once this goes above 5,
	/// which is the sixth press.
	/// </summary>
	float mBreak = 0;
	public bool mBroken = false;
	float mTrappedTime = 0;

	// Update is called once per frame
	void Update () {

		if ( mTrapped ) {
		
			mTrappedTime += Time.deltaTime;

			if ( Input.GetKeyDown(KeyCode.Space) )
				RattleCage();

			// The trap breaks after six rattles, or after more than three seconds trapped while
			// launched. BreakTrap clears mTrapped, so these checks stop until the trap is armed
			// again.
			if ( mBreak > 5 || ( mTrappedTime > 3 && GameManager.instance.currentState == GameManager.GameState.launched ) ) {
				BreakTrap();
				mBreak = 0;	
			}
		}
	}

	public void SpringTrap() {
		transform.parent.GetComponent<Animator>().SetTrigger("closeTrap");
		GameManager.instance.mTrappedMultiplier = 2;

		SoundManager.instance.PlayClip( SoundManager.instance.mCageSound, 1 );

        // OnTriggerEnter sets mBallTrapped before it calls SpringTrap, so the keyboard hint stays
        // hidden when the ball springs the trap.
        if (!mBallTrapped)
        {
            if (UIManager.instance.mTrappedKeyboardAnim)
            {
                UIManager.instance.mTrappedKeyboardAnim.SetActive(true);
            }
        }
	}

	void RattleCage() {
		transform.parent.GetComponent<Animator>().SetTrigger("shake");
		mBreak += 1;
	}

	public void BreakTrap() {

		mTrappedTime = 0;
		mTrapped = false;

        if (UIManager.instance.mTrappedKeyboardAnim)
        {
            UIManager.instance.mTrappedKeyboardAnim.SetActive(false);
        }

		// The animator is turned off so it no longer drives the cage halves and physics can move
		// them.
		transform.parent.GetComponent<Animator>().enabled = false;


		transform.GetChild(0).GetComponent<Collider>().enabled = true;
		transform.GetChild(1).GetComponent<Collider>().enabled = true;

		transform.GetChild(0).GetComponent<Rigidbody>().useGravity = true;
		transform.GetChild(1).GetComponent<Rigidbody>().useGravity = true;

		// The halves are pushed apart along x with the same up and forward parts, giving forces of
		// (-100, 50, 300) and (100, 50, 300).
		transform.GetChild(0).GetComponent<Rigidbody>().AddForce( new Vector3( -1, 0.5f, 3 ) * 100 );
		transform.GetChild(1).GetComponent<Rigidbody>().AddForce( new Vector3(  1, 0.5f, 3 ) * 100 );

		GameManager.instance.mCurrentDinoGO.transform.parent = null;

		GameManager.instance.mCurrentDinoController.mAnim.enabled = true;
		// Clears only the z roll and keeps the x and y angles.
		GameManager.instance.mCurrentDinoGO.transform.localEulerAngles = new Vector3( GameManager.instance.mCurrentDinoGO.transform.localEulerAngles.x, GameManager.instance.mCurrentDinoGO.transform.localEulerAngles.y, 0 );

		mBroken = true;

		GameManager.instance.startBoost();
		GameManager.instance.mTrappedMultiplier = 1;

		// The offset is in world axes: one unit up and three along world z.
		GameObject blast = Instantiate ( GameManager.instance.mBlastParticle, transform.position + new Vector3( 0, 1, 3 ), transform.rotation ) as GameObject;

		// Random.Range with int bounds excludes the maximum, so any index in the list can be
		// picked.
		blast.audio.clip = SoundManager.instance.mFenceBreaks[ Random.Range(0, SoundManager.instance.mFenceBreaks.Count) ];
		blast.audio.volume = Random.Range( SoundManager.instance.mFenceBreakVol.x, SoundManager.instance.mFenceBreakVol.y );
		blast.audio.pitch = Random.Range( SoundManager.instance.mFenceBreakPitch.x, SoundManager.instance.mFenceBreakPitch.y );

		blast.audio.Play();

		Destroy(blast, 2);
	}

    void OnTriggerEnter(Collider _other)
    {

		if ( _other.transform.parent && _other.transform.parent.name == "gyroball" ) {

			mBallTrapped = true;

			// The ball's velocity is zeroed before it is reparented and placed, so it stays where
			// it is put.
			_other.transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
			_other.transform.parent = transform.parent;
			_other.transform.position = transform.parent.position;

			SpringTrap();

			ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();

			foreach ( ParticleSystem particle in particles )
				particle.gameObject.SetActive(false);
			
		}
    }
    
}
