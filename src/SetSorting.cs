/*
 * Copies the inspector sorting layer name and order onto this object's renderer once, in Awake.
 */
using UnityEngine;

public class SetSorting : MonoBehaviour
{
    public string mSortingLayer;
    public int mSortingOrder;

    void Awake()
    {
        renderer.sortingOrder = mSortingOrder;
        renderer.sortingLayerName = mSortingLayer;
    }
}
