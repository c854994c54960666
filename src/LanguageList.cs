/*
 * Plain container holding one string each for Chinese, English and Japanese.
 */
using UnityEngine;

public class LanguageList {
    public string chinese;
    public string english;
    public string japanese;
}
