/*
 * Reuses copies of one prefab. Init makes the holder object the copies live under; Get hands out
 * a returned copy, or instantiates the prefab under the holder when none is left, at the given
 * local position; Retrun deactivates a copy and keeps it for reuse; Destroy removes the holder and
 * every copy with it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseGameObjectPool
{
    public GameObject prefab;

    private GameObject mRoot;
    private Stack<GameObject> mCacheStack = new Stack<GameObject>();

    public void Init(string name, Transform parent)
    {
        mRoot = new GameObject(name);
        mRoot.transform.SetParent(parent, false);
    }

    public GameObject Get(Vector3 localPosition)
    {
        GameObject retObj;
        if (mCacheStack.Count > 0)
        {
            retObj = mCacheStack.Pop();
        }
        else
        {
            retObj = Object.Instantiate(prefab, mRoot.transform);
        }
        retObj.transform.localPosition = localPosition;
        retObj.SetActive(true);
        return retObj;
    }

    public void Retrun(GameObject obj)
    {
        obj.SetActive(false);
        mCacheStack.Push(obj);
    }

    public void Destroy()
    {
        if (mRoot != null)
        {
            Object.Destroy(mRoot);
        }
        mRoot = null;
        mCacheStack.Clear();
    }
}
