/*
 * Enemy that starts chasing the object named "Batman" after a random delay. From then on it sets
 * its NavMeshAgent destination and Animator "Forward" every frame. Continued contact with a
 * non-invincible Batman pushes him and deals damage. Being hit by "Sword" knocks the enemy back.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour {
    private Animator anim;
    private NavMeshAgent agent;
    private float startWalkingTimer;
    private GameObject target;
    private float forwardAmount = 1f;
    private float meleeDamage = 10f;
    
    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator>();  
        agent = GetComponent<NavMeshAgent>();
        // Gives each enemy a different start delay, between 0 and 1.5 seconds.
        startWalkingTimer = Random.Range(0f, 1.5f);
        target = GameObject.Find("Batman");
    }

    // Update is called once per frame
    void Update () {
        startWalkingTimer -= Time.deltaTime;
            
        // The timer is never reset, so once it passes zero the destination is refreshed every
        // frame.
        if (startWalkingTimer < 0)
        {
            agent.SetDestination(target.transform.position);
            anim.SetFloat("Forward", forwardAmount);    
        }
    }

    void OnCollisionStay(Collision other)
    {
        // OnCollisionStay runs on every physics step of contact, so 10 damage is dealt each step
        // until invincible is true. The push scales with the distance between centers, times 1000.
        if (other.gameObject.name == "Batman" && !other.gameObject.GetComponent<PlayerAI>().invincible)
        {
            other.gameObject.GetComponent<Rigidbody>().AddForce((target.transform.position - transform.position) * 1000f);
            other.gameObject.GetComponent<PlayerAI>().TakeDamage(meleeDamage);
        }
    }

    void OnCollisionEnter(Collision other)
    {
        // Knockback points from the sword toward the enemy and scales with their distance, times
        // 10000.
        if (other.gameObject.name == "Sword")
            gameObject.GetComponent<Rigidbody>().AddForce((transform.position - other.gameObject.transform.position) * 10000f);
    }
}
