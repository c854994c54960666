/*
 * Spins the object about its local z axis at speed degrees per second, reversed when direction is
 * true.
 */
using UnityEngine;

public class RotateItem : MonoBehaviour {
    public float speed;
    public bool direction;

    // Update is called once per frame
    void Update()
    {
        if(direction){
            transform.Rotate(new Vector3(0, 0, Time.deltaTime * (- speed)));    
        }
        else{
            transform.Rotate(new Vector3(0, 0, Time.deltaTime * speed));
        }
    }
}
