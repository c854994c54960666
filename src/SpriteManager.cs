/*
 * Scene-persistent sprite lookup by name. Awake sets the static Instance and copies every sprite
 * of the atlases in atlaseArray into a dictionary. The static Get methods read that dictionary, so
 * they need Awake to have run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

public class SpriteManager : MonoBehaviour
{
    Dictionary<string, Sprite> m_spritesDic = new Dictionary<string, Sprite>();
    public static SpriteManager Instance { get; private set; }
    public SpriteAtlas[] atlaseArray;


    void Awake()
    {
        Instance = this;
        Init();
        GameObject.DontDestroyOnLoad(this);
    }

    void Start()
    {
        Debug.Log("精灵管理器初始化完毕");
    }

    /// <summary>
    /// 加载所有的精灵
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < atlaseArray.Length; i++)
        {
            if (atlaseArray[i] == null)
            {
                continue;
            }
            AddSprite(atlaseArray[i]);
        }
    }

    void AddSprite(SpriteAtlas atlas)
    {
        Sprite[] spriteArray = new Sprite[atlas.spriteCount];
        atlas.GetSprites(spriteArray);
        for (int i = 0; i < spriteArray.Length; i++)
        {
            if (spriteArray[i] == null)
            {
                continue;
            }
            AddSpriteInDic(spriteArray[i].name, spriteArray[i]);
        }
    }

    void AddSpriteInDic(string spritName, Sprite sp)
    {
        // Atlas GetSprites returns copies whose names end in "(Clone)", so the suffix is cut and
        // "icon(Clone)" becomes "icon". A name that starts with it (index 0) is kept whole.
        int index = spritName.IndexOf("(Clone)");
        if (index > 0)
        {
            spritName = spritName.Substring(0, index);
        }
        // On a duplicate name the first sprite added wins, and the later one is only logged.
        if (m_spritesDic.ContainsKey(spritName))
        {
            Debug.LogError("精灵名有重复");
            return;
        }
        m_spritesDic.Add(spritName, sp);
    }

    Sprite GetSprite(string spriteName)
    {
        if (spriteName == null)
        {
            return null;
        }
        if (spriteName == string.Empty)
        {
            return null;
        }
        if (!m_spritesDic.ContainsKey(spriteName))
        {
            return null;
        }
        return m_spritesDic[spriteName];
    }

    public static Sprite Get(string spriteName)
    {
        return Instance.GetSprite(spriteName);
    }

    /// <summary>
    /// The name is a format string: Get("icon_{0}", 3) looks up "icon_3", and a missing name
    /// returns null.
    /// </summary>
    public static Sprite Get(string spriteName, params object[] args)
    {
        return Instance.GetSprite(string.Format(spriteName, args));
    }
}
