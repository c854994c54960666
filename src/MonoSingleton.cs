/*
 * Gives each MonoBehaviour subclass one shared instance. Awake registers the object and calls
 * Initlize when it is the sole T in the scene or no other T has registered yet, and OnDestroy pairs
 * that with UnInitlize.
 * Instance finds an object lazily if none has registered.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    private bool isSingle;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // 找到第一个实列
                var instances = FindObjectsOfType<T>();

                // 没有找到
                if (instances.Length == 0)
                {
                    // Instance stays null here, so callers get null.
                    Debuger.Warning("Foundations", "An instance of " + typeof(T) +
                        " is needed in the scene, but there is none.");
                }
                // 场景中 Singleton 实例不止一个
                else if (instances.Length > 1)
                {
                    for (int i = instances.Length - 1; i > 0; i--)
                    {
                        // Destroys only the extra components, leaving their GameObjects in place.
                        Destroy(instances[i]);
                    }
                    instance = instances[0];

                    Debuger.Error("Foundations", "MonoSingleton " + typeof(T) + " should never be more than 1 in scene!");
                }
                else
                {
                    instance = instances[0];
                }
            }

            return instance;
        }
    }

    protected virtual void Awake()
    {
        var instances = FindObjectsOfType<T>();
        // 场景载入时同时有多个实例：先醒来（或已登记）的保留并初始化，其余销毁自身
        isSingle = instances.Length == 1 || instance == null || instance == this;

        if (isSingle)
        {
            instance = this as T;
            Initlize();
        }
        else
        {
            //出现多个实例，抛出警告
            Debuger.Error("Foundations", "MonoSingleton " + typeof(T) + " should never be more than 1 in scene!");
            Destroy(gameObject);
        }
    }

    //this instance was DonDestory will call it
    protected virtual void OnDestroy()
    {
        // Only an object that ran Initlize undoes it, so destroyed duplicates leave shared state
        // alone.
        if (isSingle) {
            UnInitlize();
        }
    }

    protected virtual void Initlize()
    {

    }

    protected virtual void UnInitlize()
    {

    }
}
