/*
 * Passes this child renderer's visibility changes to the Obstacle on its parent, so any one child
 * entering or leaving view wakes or sleeps the whole obstacle.
 */
using UnityEngine;

public class ObstacleChild : MonoBehaviour {

    Obstacle parentObstacle;
    Renderer localRenderer;

    // Use this for initialization
    void Start () {
        if (GetComponent<Renderer>())
        {
            localRenderer = GetComponent<Renderer>();
        }
        // The link is made only when this object has a renderer and its parent has an Obstacle; a
        // child that is already hidden puts the parent to sleep at start.
        if (localRenderer && transform.parent.GetComponent<Obstacle>())
        {
            parentObstacle = transform.parent.GetComponent<Obstacle>();
            if (parentObstacle.visibleAndActive && !localRenderer.isVisible)
            {
                parentObstacle.OnBecameInvisible();
            }
        }
    }

    void OnBecameVisible()
    {
        if (parentObstacle)
        {
            parentObstacle.OnBecameVisible();
        }
    }

    void OnBecameInvisible()
    {
        if (parentObstacle && parentObstacle.mDisableWhenInvisible)
        {
            parentObstacle.OnBecameInvisible();
        }
    }
}
