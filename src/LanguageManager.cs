/*
 * Loads translated text from a GB2312-encoded JSON language pack into a static key-to-text
 * dictionary, keeping one text per key chosen by the index stored in an XML choice file. Init must
 * read the choice before the pack, because each entry is stored only in the language selected at
 * load time. Loading runs once, started by either the private constructor or the first GetString
 * call, with bLoaded as the guard. SetLanguageChoice only rewrites the XML file; the loaded table
 * and LangChoiceIndex stay as they are until Init reads the choice again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 三个语言选项: 中文、English、日本語. 
/// </summary>
public class LanguageOptionText
{
    public const string SimplifyChinese = "简体中文";
    public const string English = "English";
    public const string Japanese = "日本語";
}

/// <summary>
/// 使用GB2312写编码的, C#可以很简练地读取使用GB2312编码的文件.
/// </summary>
public class LanguageManager
{
    /// <summary>
    /// Shared by the constructor and GetString, so loading starts only once unless Init is called
    /// directly.
    /// </summary>
    static bool bLoaded = false;

    private static LanguageManager m_instance;
    /// <summary>
    /// The singleton instance.
    /// </summary>
    /// <value>The instance.</value>
    public static LanguageManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new LanguageManager();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// 获取当前语言对应的字体.
    /// </summary>
    /// <value>The current font asset.</value>
    public Font CurFont
    {
        get
        {
            // FontList is indexed by LangChoiceIndex but never filled by this class, so a null
            // list or a short list throws here.
            return FontList[LangChoiceIndex];
        }
    }

    /// <summary>
    /// The private constructor.
    /// </summary>
    private LanguageManager()
    {
        m_instance = this;
        if (!bLoaded)
        {
            bLoaded = true;
            Init();
            Debuger.Log(DebugLogEnum.GAMESERVICE, UnityEngine.StackTraceUtility.ExtractStackTrace());
        }

    }

    // 当前语言对应的字体资源.
    public List<Font> FontList;

    /// <summary>
    /// 0-Key, 1-简体中文, 2-英语, 3-日语.
    /// </summary>
    public static int LangChoiceIndex = 1;

    /// <summary>
    /// ParseLanguage stores element LangChoiceIndex of the array {key, chinese, english, japanese}.
    /// So 0 stores the key itself, 1 the chinese field, 2 the english field and 3 the japanese
    /// field.
    /// </summary>
    private static Dictionary<string, string> m_lanDic = new Dictionary<string, string>();

    public static string LanguageXml = "Config/Language/language.xml";

    public static Encoding gb2312;

    public static string LanguagePackPath = "Config/Language/RMLanguagePack2020.json";

    /// <summary>
    /// 初始化语言包, 选择一开始的当前语言. 将语言包载入字典.
    /// </summary>
    public static void Init()
    {
        gb2312 = Encoding.GetEncoding("GB2312");

        string languageChoicePath = Path.Combine(Application.streamingAssetsPath, LanguageXml);

        string languagePackPath = Path.Combine(Application.streamingAssetsPath, LanguagePackPath);

        // LoadLanguage never clears the dictionary, so clearing here keeps a repeated Init from
        // mixing old and new entries.
        m_lanDic.Clear();

        LoadLanguageChoice(languageChoicePath);

        LoadLanguage(languagePackPath);
    }

    /// <summary>
    /// 加载上次选择的当前语言.
    /// </summary>
    /// <param name="path">Path.</param>
    private static void LoadLanguageChoice(string path)
    {
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("file not found : " + path);
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        xmlDoc.Load(path);

        XmlElement languageChoose =
            xmlDoc.DocumentElement.GetElementsByTagName("language_choose")[0] as XmlElement;

        // A missing language_choose element leaves languageChoose null, and a missing or non-numeric
        // choose attribute makes int.Parse fail. In either case the index resets to 1 before the
        // exception is rethrown.
        try
        {
            LangChoiceIndex = int.Parse(languageChoose.GetAttribute("choose"));
        }
        catch (Exception e)
        {
            LangChoiceIndex = 1;
            throw e;
        }
    }

    /// <summary>
    /// Loads the language.
    /// </summary>
    /// <param name="path">Path.</param>
    public static void LoadLanguage(string path)
    {
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("file not found : " + path);
        }

        var jsonData = File.ReadAllText(path, gb2312);
        Dictionary<string, LanguageList> dic = JsonConvert.DeserializeObject<Dictionary<string, LanguageList>>(jsonData);

        // Because the dictionary is not cleared, keys left from an earlier load keep their old
        // text and are logged as duplicates.
        foreach (var key in dic.Keys)
        {  
            ParseLanguage(new string[] { key, dic[key].chinese, dic[key].english, dic[key].japanese });
        }
    }

    public static void ReloadLanguage(string path)
    {
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("file not found : " + path);
        }
        
        // Clearing before parsing makes every key take its text from the current LangChoiceIndex;
        // the XML choice is not read again here.
        m_lanDic.Clear();

        var jsonData = File.ReadAllText(path, gb2312);
        Dictionary<string, LanguageList> dic = JsonConvert.DeserializeObject<Dictionary<string, LanguageList>>(jsonData);

        foreach (var key in dic.Keys)
        {
            ParseLanguage(new string[] { key, dic[key].chinese, dic[key].english, dic[key].japanese });
        }
    }

    private static void ParseLanguage(string[] strPropertys)
    {
        if (m_lanDic.ContainsKey(strPropertys[0]))
        {
            Debuger.LogWarning(DebugLogEnum.GAMESERVICE, "语言包字典关键字出现重复, 重复Key：{0}", strPropertys[0]);
            return;
        }

        m_lanDic.Add(strPropertys[0], strPropertys[LangChoiceIndex]);
    }

    /// <summary>
    /// Gets the string.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="key">Key.</param>
    public static string GetString(string key)
    {
        if (!bLoaded)
        {
            bLoaded = true;
            Init();
        }

        // The placeholder is always overwritten: a found key returns its text, and a missing key
        // logs a warning and returns the key unchanged.
        string targetStr = "***";
        if (m_lanDic.ContainsKey(key))
        {
            targetStr = m_lanDic[key];
        }
        else
        {
            Debuger.LogWarning(DebugLogEnum.GAMESERVICE, string.Format("Dictionary does not contain key: {0}", key));
            targetStr = key;
        }

        return targetStr;
    }

    /// <summary>
    /// Sets the language choice, 设置上次选择的语言. 0-Key, 1-简体中文, 2-英语, 3-日语.
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="choice">Choice.</param>
    public static void SetLanguageChoice(string path, int choice)
    {
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("file not found : " + path);
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        xmlDoc.Load(path);

        XmlElement languageChoose =
            xmlDoc.DocumentElement.GetElementsByTagName("language_choose")[0] as XmlElement;

        // Only the file changes; the choice is written as a decimal string, and a missing choose
        // attribute makes this assignment throw NullReferenceException.
        languageChoose.Attributes["choose"].Value = string.Format("{0}", choice);

        xmlDoc.Save(path);
    }

}
