/*
 * Caches the localized string list and returns entries by TextList value. If no list was read yet,
 * it loads the one for MainManager's language on first use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class TextManager : MonoSingleton<TextManager>
{
    private List<string> _textList;

    public TextManager()
    {
        
    }

    public void ReadTextData(string language)
    {
        _textList = FileManager.Instance.ReadText(language);
    }

    public void ReadTextData(Consts.LANGUAGE languageCode)
    {
        _textList = FileManager.Instance.ReadText(languageCode);
    }

    public string GetText(TextList textList)
    {
        if(_textList == null)
        {
            this.ReadTextData(MainManager.Instance.language);
        }
        
        return _textList[(int)textList];
    }
}
