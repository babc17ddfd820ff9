/*
 * Makes a level obstacle react to hits and to leaving or entering the camera's view. A trigger hit
 * from an object whose parent is named "gyroball" breaks it into physics-driven children, sends
 * rage and destruction points to the game's managers, and cuts electricity. Visibility events,
 * from this renderer or passed on by ObstacleChild, put the obstacle to sleep off screen and wake
 * it again. A generator powers or unpowers every non-generator sibling under the same parent.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {

    [Range(0.0f, 100.0f)]
    public float mRageInc = 0;
    [Range(0.0f, 1000.0f)]
    public int mStudsInc = 0;
    [Range(0.0f, 1000.0f)]
    public int mPointsInc = 0;
    [Range(0.0f, 5.0f)]
    public int mDestructionLevelRequired = 0;

    public bool mHasBeenHit = false;
    public float mEnableObjectTimer = 0.1f;

    /// <summary>
    /// Gates both visibility handlers. OnBecameInvisible runs only while this is true, and
    /// OnBecameVisible only while it is false; it starts true so the first invisibility event takes
    /// effect.
    /// </summary>
    public bool visibleAndActive = true;
    /// <summary>
    /// When false, OnBecameInvisible does nothing, so the obstacle keeps its physics, colliders and
    /// audio while off screen.
    /// </summary>
    public bool mDisableWhenInvisible = true;
    public bool mIsFence = false;
    public bool mIsGenerator = false;
    public bool mIsElectric = false;
    [Range(0.0f, 3000.0f)]
    public float mRageDecreasePercentageOfMax = 0;
    /// <summary>
    /// Effect object shown while electric. Several paths call SetActive on it with no null check,
    /// so it must be assigned on electric obstacles and on each non-generator sibling of a
    /// generator.
    /// </summary>
    public GameObject mElectricityGO;
    Component[] particles;
    Component[] colliders;

    void Awake()
    {
        // GetComponentsInChildren also returns components on this object itself, so colliders
        // includes the obstacle's own collider if it has one.
        particles = GetComponentsInChildren<ParticleSystem>();
        colliders = GetComponentsInChildren<Collider>();
    }

    void Start ()
    {
        if (mIsElectric)
        {
            mElectricityGO.gameObject.SetActive(false);
        }

        // Unity sends OnBecameInvisible only when visibility changes, so an obstacle already off
        // screen at start is put to sleep by calling the handler directly.
        if (GetComponent<Renderer>() && !GetComponent<Renderer>().isVisible)
        {
            OnBecameInvisible();
        }

        // A BadObstacle asleep at start has every child hidden; OnBecameVisible shows them again.
        if (GetComponent<BadObstacle>() && !visibleAndActive)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void TurnOnElectricity()
    {
        // Walks every child of the parent, this generator included. Each child needs an Obstacle
        // component, or GetComponent returns null and the access throws.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            if (!transform.parent.GetChild(i).GetComponent<Obstacle>().mIsGenerator)
            {
                transform.parent.GetChild(i).GetComponent<Obstacle>().mIsElectric = true;
                transform.parent.GetChild(i).GetComponent<Obstacle>().mElectricityGO.SetActive(true);
            }
        }
    }

    public void TurnOffElectricity()
    {
        if (GetComponent<AudioSource>().enabled)
        {
            GetComponent<AudioSource>().Play();
        }

        for (int i = 0; i < transform.parent.childCount; i++)
        {
            if (!transform.parent.GetChild(i).GetComponent<Obstacle>().mIsGenerator)
            {
                // Each non-generator sibling needs a child named "ElectricalShort" with a
                // ParticleSystem, which plays before its electricity is cleared.
                transform.parent.GetChild(i).FindChild("ElectricalShort").GetComponent<ParticleSystem>().Play();
                transform.parent.GetChild(i).GetComponent<Obstacle>().mIsElectric = false;
                transform.parent.GetChild(i).GetComponent<Obstacle>().mElectricityGO.SetActive(false);
            }
        }
    }

    public void EnableChildCollision()
    {
        if (colliders.Length > 0)
        {
            foreach (Collider child in colliders)
            {
                // Only colliders whose object also has a Rigidbody are switched on and made
                // non-kinematic, so they fall under physics; plain colliders are left as they are.
                if(child.GetComponent<Rigidbody>()){
                    child.GetComponent<Collider>().enabled = true;
                    if(child.GetComponent<Rigidbody>()){
                        child.GetComponent<Rigidbody>().isKinematic = false;
                    }
                }
            }
        }
        // This runs after the loop, so the obstacle's own collider ends disabled even if the loop
        // just enabled it.
        GetComponent<Collider>().enabled = false;
    }

    public void DisableChildCollision()
    {
        if (colliders.Length > 0)
        {
            foreach (Collider child in colliders)
            {
                if (child.GetComponent<Rigidbody>())
                {
                    child.GetComponent<Collider>().enabled = false;
                    if (child.GetComponent<Rigidbody>())
                    {
                        child.GetComponent<Rigidbody>().isKinematic = true;
                    }
                }
            }
        }
        GetComponent<Collider>().enabled = false;
    }

    public void EnrageDino()
    {
        GameManager.instance.mCurrentDinoController.EnrageDinosaur(mRageInc);
    }

    void OnTriggerEnter(Collider other)
    {
        // Hits from objects without a parent, or whose parent has any other name, are ignored.
        if (other.transform.parent) {
            if (other.transform.parent.name == "gyroball") {
                EnableChildCollision();
                EnrageDino();
                UIManager.instance.AddDestructionPoints(mPointsInc,transform);

                // An electric obstacle loses its charge and hides every cached particle system,
                // both on this object and on its children.
                if (mIsElectric)
                {
                    mIsElectric = false;
                    foreach (ParticleSystem p in particles)
                    {
                        p.gameObject.SetActive(false);
                    }
                }
                if (mIsGenerator)
                {
                    TurnOffElectricity();
                }

                if (GetComponent<BadObstacle>()){
                    foreach (ParticleSystem p in particles)
                    {
                        p.gameObject.SetActive(false);
                    }
                    GetComponent<BadObstacle>().mHasBeenDisabled = true;
                    GetComponent<Collider>().enabled = false;
                }
            }
        }
    }

    public void OnBecameVisible()
    {
        // Several ObstacleChild renderers may pass on the same event, and the flag lets only the
        // first one wake the obstacle.
        if (!visibleAndActive)
        {
            visibleAndActive = true;

            if (mIsGenerator)
            {
                TurnOnElectricity();
            }

            if (!mIsGenerator && mIsElectric)
            {
                mElectricityGO.gameObject.SetActive(true);
            }

            if(gameObject.GetComponent<Rigidbody>()){
                gameObject.GetComponent<Rigidbody>().isKinematic = false;
            }
            if (gameObject.GetComponent<Collider>())
            {
                gameObject.GetComponent<Collider>().enabled = true;
            }
            if (gameObject.GetComponent<AudioSource>())
            {
                gameObject.GetComponent<AudioSource>().enabled = true;
            }

            if (GetComponent<BadObstacle>())
            {
                GetComponent<BadObstacle>().BecameVisible();
                // Reverses the sleep that Start applies to a BadObstacle: every child is
                // reactivated, and any child AudioSource is enabled and restarted.
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(true);
                    if (transform.GetChild(i).GetComponent<AudioSource>())
                    {
                        transform.GetChild(i).GetComponent<AudioSource>().enabled = true;
                        transform.GetChild(i).GetComponent<AudioSource>().Play();
                    }
                }
            }
        }
    }

    public void OnBecameInvisible()
    {
        if(visibleAndActive && mDisableWhenInvisible)
        {
            visibleAndActive = false;
            if (mIsElectric)
            {
                mElectricityGO.gameObject.SetActive(false);
            }

            if (gameObject.GetComponent<Rigidbody>())
            {
                gameObject.GetComponent<Rigidbody>().isKinematic = true;
            }
            if (gameObject.GetComponent<Collider>())
            {
                gameObject.GetComponent<Collider>().enabled = false;
            }
            if (gameObject.GetComponent<AudioSource>())
            {
                gameObject.GetComponent<AudioSource>().enabled = false;
            }
            DisableChildCollision();
        }
    }
}
