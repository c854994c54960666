using UnityEngine;
using UnityEngine.UI;

public class Reborn : MonoBehaviour
{
    public Image forehpbar;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetScale(float x_scale)
    {
        this.forehpbar.transform.localScale = new Vector3(x_scale, 0.8f, 1);
    }
}
