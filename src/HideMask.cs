/*
 * Fades the alpha of the attached Graphic from 1 to 0 at speed percent per second, count times
 * over, then stops it fully transparent. Show starts this again at opaque white. For example,
 * speed 50 makes each fade take 2 seconds, so count 3 runs for about 6 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideMask : MonoBehaviour
{

    public bool running;
    public float speed;
    public int count;
    private int m_count;
    private float current;
    private Graphic component;
    // Use this for initialization
    void Start()
    {
        current = 100f;
        m_count = count;
        component = transform.GetComponent<Graphic>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!running || component == null)
        {
            return;
        }

        current -= Time.deltaTime * speed;
        if (current < 0)
        {
            m_count--;
            current = 100;
        }

        Color c = component.color;
        c.a = current / 100;
        component.color = c;
        // Once the last cycle ends, the colour is forced to transparent white whatever its earlier
        // tint was.
        if (m_count <= 0)
        {
            m_count = 0;
            running = false;
            component.color = new Color(1f, 1f, 1f, 0);
        }
    }

    public void Show()
    {
        current = 100;
        running = true;
        m_count = count;
        component.color = Color.white;
    }
}
