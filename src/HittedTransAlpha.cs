/*
 * Pulses an Image's alpha between 0 and 100 percent at speed percent per second, starting from 0
 * and rising. Once remainTime has run out, it destroys its own GameObject at the next moment alpha
 * reaches zero. The Start/Stop helpers set the pulse phase and the alpha. SetReason gathers bit
 * flags with OR for GetReason to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class HittedTransAlpha: MonoBehaviour
{
    public bool running;
    public float speed;
    public Image component;
    private bool isalwaysrun = false;
    private int reason_flag = 0;
    private bool addAlpha = true;
    private float current = 0.0001f;
    private float remainTime = 2f;

    // Use this for initialization
    void Start()
    {
        current = 0;
        addAlpha = true;
        Debuger.Log(DebugLogEnum.GAMESERVICE, "扣血maker生成");
    }

    // Update is called once per frame
    void Update()
    {
        remainTime -= Time.deltaTime;

        if (addAlpha)
        {
            current += Time.deltaTime * speed;
        }
        else
        {
            current -= Time.deltaTime * speed;
        }
        if (current > 100)
        {
            current = 100;
            addAlpha = false;
        }

        // Destruction happens only at a trough, so the marker never disappears mid-pulse. With
        // speed 100 one up-and-down pulse takes 2 seconds, and removal comes at the first trough
        // at or after remainTime.
        if (current < 0)
        {
            current = 0;
            addAlpha = true;
            if (remainTime < 0)
            {
                Destroy(gameObject);
            }
          
        }

        Color c = component.color;
        c.a = current / 100;
        component.color = c;
    }

    /// <summary>
    /// 开始 1->0
    /// </summary>
    public void Begin()
    {
        StartByOne();
    }

    public void Continue()
    {
        running = true;
    }

    public void StartByOne()
    {
        if (component == null)
        {
            return;
        }
        current = 100;
        running = true;
        addAlpha = false;
    }

    public void StartByZero()
    {
        if (component == null)
        {
            return;
        }
        current = 0;
        running = true;
        addAlpha = true;
    }

    public void Stop()
    {
        running = false;
    }

    public void StopAndFull()
    {
        Stop();
        SetFullAlpha();
    }

    public void StopAndEmpty()
    {
        Stop();
        SetEmptyAlpha();
    }

    public void SetFullAlpha()
    {
        Color c = component.color;
        c.a = 1.0f;
        component.color = c;
    }

    public void SetEmptyAlpha()
    {
        if (component != null)
        {
            Color c = component.color;
            c.a = 0.0f;
            component.color = c;
        }
    }

    public bool IsRunning()
    {
        return running;
    }

    public void SetSpeed(float _speed)
    {
        speed = _speed;
    }

    public void OnDestroy()
    {
        Debuger.Log(DebugLogEnum.GAMESERVICE, "扣血maker销毁");
    }

    /// <summary>
    /// 设置剩余时间
    /// </summary>
    /// <param name="time"></param>
    public void SetRemainTime(float time)
    {
        remainTime = time;
    }

    /// <summary>
    /// 是否显示时间长
    /// </summary>
    /// <param name="a"></param>
    public void SetAlwaysRun(bool a)
    {
        isalwaysrun = a;
    }

    /// <summary>
    /// 设置凸显原因
    /// </summary>
    /// <param name="flag"></param>
    public void SetReason(int flag)
    {
        // Flags build up and are never cleared. Setting 1 and then 4 makes GetReason return 5.
        reason_flag = reason_flag | flag;
    }

    public int GetReason()
    {
        return reason_flag;
    }
}
