/*
 * Recycles instances of one prefab. The constructor finds or creates a shared "VoxelTemplate"
 * object and puts a holder named after the prefab under it. Instantiate pops a released object, or
 * copies the prefab under that holder when the stack is empty. Destroy only deactivates the object
 * and stacks it for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class PooledPrefab
{
    private Stack<GameObject> cleared;
    private GameObject prefab;
    private GameObject root;

    public PooledPrefab(GameObject prefab)
    {

        this.prefab = prefab;
        this.cleared = new Stack<GameObject>();

        var mapRoot = GameObject.Find("VoxelTemplate");
        if (mapRoot == null)
        {
            mapRoot = new GameObject("VoxelTemplate");
        }

        this.root = new GameObject(prefab.name);
        this.root.transform.parent = mapRoot.transform;
        // Copies of an inactive prefab start inactive, so Instantiate switches each new copy on.
        prefab.SetActive(false);
    }

    public GameObject Instantiate()
    {
        GameObject inst;

        if (this.cleared.Count == 0)
        {
            inst = (GameObject)UnityEngine.Object.Instantiate(this.prefab);
            inst.transform.parent = this.root.transform;
            inst.SetActive(true);
            return inst;
        }
        else
        {
            inst = this.cleared.Pop();
            // Turning off and then on runs the object's disable and enable callbacks again, even
            // if it was left active.
            inst.SetActive(false);
            inst.SetActive(true);
            return inst;
        }
    }

    public void Destroy(GameObject obj)
    {
        this.cleared.Push(obj);
        obj.SetActive(false);
    }
}
