/*
 * Destroys its own GameObject tick seconds after Start runs.
 */
using UnityEngine;

public class CountDownDestory : MonoBehaviour {
    public float tick;

    void Start()
    {
        Destroy(gameObject, tick);
    }
}
