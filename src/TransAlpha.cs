/*
 * 图片透明度闪烁：StartByOne 从不透明开始在不透明与透明之间往返（已在闪烁时不重新开始），StopAndFull 停在不透明，StopAndEmpty 停在透明。
 */
using UnityEngine;
using UnityEngine.UI;

public class TransAlpha : MonoBehaviour
{
    public bool running;
    public float speed = 2f;
    public Image component;
    private float current = 1f;
    private bool addAlpha = false;

    void Awake()
    {
        // Falls back to an Image on the same GameObject when none was assigned; if both are
        // absent, SetAlpha does nothing.
        if (component == null)
        {
            component = GetComponent<Image>();
        }
    }

    void Update()
    {
        if (!running)
        {
            return;
        }
        // Alpha moves by speed per second, so at the default 2 a fade from 1 to 0 takes about 0.5
        // s and a full blink about 1 s.
        current += (addAlpha ? 1 : -1) * Time.deltaTime * speed;
        // Clamping at either end and flipping direction keeps current within 0–1 even when a long
        // frame overshoots.
        if (current >= 1)
        {
            current = 1;
            addAlpha = false;
        }
        else if (current <= 0)
        {
            current = 0;
            addAlpha = true;
        }
        SetAlpha(current);
    }

    public bool IsRunning()
    {
        return running;
    }

    public void StartByOne()
    {
        if (running)
        {
            return;
        }
        // Starting from 1 with addAlpha false makes the first motion a fade out.
        current = 1;
        addAlpha = false;
        running = true;
        SetAlpha(current);
    }

    public void StopAndFull()
    {
        running = false;
        SetAlpha(1);
    }

    public void StopAndEmpty()
    {
        running = false;
        SetAlpha(0);
    }

    private void SetAlpha(float alpha)
    {
        if (component != null)
        {
            Color color = component.color;
            color.a = alpha;
            component.color = color;
        }
    }
}
