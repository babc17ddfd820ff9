/*
 * Shows health in a GUI text, counts down a one-second invincibility window, and drives a
 * three-step click combo through the Animator's "Attack" integer.
 */
using UnityEngine;

public class PlayerAI : MonoBehaviour {

	GUIText text;
	float health = 100;
	float invincibilityTimer = 1;
	public bool invincible;

	Animator anim;
	
	int attack = 0;
	float attackTimer;

	static readonly float ATTACK_1_TIME = 0.2f;
	static readonly float ATTACK_2_TIME = 0.2f;
	static readonly float ATTACK_3_TIME = 0.4f;

	// Use this for initialization
	void Start () {

		text = GameObject.Find ("GUI Text").GetComponent<GUIText>();
		anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {

		text.text = health.ToString ();

		if(invincibilityTimer > 0) {

			invincibilityTimer -= Time.deltaTime;

			invincible = true;
		} else {
			invincible = false;
		}

		PlayerInput();
	}

	public void TakeDamage( float damage ) {
		health -= damage;
		invincibilityTimer = 1;

		if(health <= 0) {
			//KillPlayer
			Application.LoadLevel("batman_test");
		}

	}

	void PlayerInput() {

		// Each click moves attack to 1, 2, then 3 and refills the timer, and clicks at 3 do
		// nothing. A click at 0 sets 0.2 s; once the timer falls below zero, the next Update
		// returns attack to 0.
		if(Input.GetMouseButtonDown(0)) {

			if(attack == 0)
            {
				attack += 1;
				attackTimer = ATTACK_1_TIME;
            } else if (attack == 1) {
				attack += 1;
				attackTimer = ATTACK_2_TIME;
            } else if (attack == 2) {
				attack += 1;
				attackTimer = ATTACK_3_TIME;
            }
		}


		if(attackTimer < 0) {
            attack = 0;
		}

		anim.SetInteger ("Attack", attack);

		attackTimer -= Time.deltaTime;

	}
}
