/*
 * Holds four music clip slots; its Start and Update are empty, so it plays nothing by itself.
 */
using UnityEngine;

public class BGMusic : MonoBehaviour
{
    public AudioClip Music_3min;
    public AudioClip Music_Game;
    public AudioClip Music_Validate;
    public AudioClip Music_CountDown;
    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
