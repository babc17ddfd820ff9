/*
 * Collectible that spins while mShouldSpin is set. An upgrade pickup hides itself once its upgrade
 * is recorded in PlayerPrefs and gathers its mesh renderers for ChangeMaterial.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickUp : MonoBehaviour {
    public PickUpType mType;

    public int studAmount = 0;
    public UpgradeType mUpgradeType;
    public double mOffset = 0;

    public float mRotateSpeed = 100;

    public bool mHasBeenHit = false;
    public bool mShouldSpin = false;

    public Material mUIMaterial;

    public List<MeshRenderer> renderers = new List<MeshRenderer>();

    public enum PickUpType
    {
        stud, upgrade
    }

    void Start()
    {
        if (mType == PickUpType.upgrade)
        {
            if (PlayerPrefs.GetInt(mUpgradeType.type.ToString()) == 1)
            {
                // Deactivating does not end this Start, so the offset and renderer list below are
                // still computed.
                gameObject.SetActive(false);
            }
        }

        if (mType == PickUpType.upgrade)
        {
            // Scales distance from (0, 10, 2): 3046 units gives 0.495, and 1523 gives 0.2475.
            mOffset = Vector3.Distance(transform.position, new Vector3(0, 10, 2)) / 3046 * 0.495;
            foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
            {
                renderers.Add(mr);
            }
        }
    }

    void Update()
    {
        if(mShouldSpin){
            transform.Rotate(new Vector3( 0f , 0f , mRotateSpeed * Time.deltaTime ) );
        } 
    }

    public void ChangeMaterial()
    {
        // Only upgrades fill renderers in Start; for studs the list holds only what the inspector
        // set.
        foreach (MeshRenderer mr in renderers)
        {
            mr.material = mUIMaterial;
        }
    }
}
