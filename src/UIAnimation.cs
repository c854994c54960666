using UnityEngine;

public abstract class BaseAnimation
{
    public float speed; // 单位 秒 速度
    public float delayTime; // 动画延迟
    public float aliveTime; // 动画结束时间
    public virtual void Update()
    {
    }
}


/// <summary>
/// 位置移动动画
/// </summary>
[System.Serializable]
public class MovePositionAnimation:BaseAnimation
{
    public Vector2 start;
    public Vector2 end;
}

public class UIAnimation : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }
}
