using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dropdown wrapper that keeps a key for each shown label, matched by position.
/// </summary>
public class DropDownEx : MonoBehaviour
{
    private Dictionary<string, string> _options = new Dictionary<string, string>();

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    ///  選択肢削除
    /// </summary>
    public void ClearOptions()
    {
        _options.Clear();
        GetComponent<Dropdown>().ClearOptions();
    }

    /// <summary>
    /// 選択肢を追加
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void AddOption(string key, string value)
    {
        // Only stored; the dropdown shows it after ResetOptions.
        _options.Add(key, value);
    }

    /// <summary>
    /// 選択肢の再設定
    /// </summary>
    public void ResetOptions()
    {
        GetComponent<Dropdown>().ClearOptions();
        List<Dropdown.OptionData> optionDataList = new List<Dropdown.OptionData>();

        // Relies on Dictionary enumeration following insertion order, which holds only while no
        // entry has been removed; Clear resets it.
        foreach (KeyValuePair<string, string> item in _options)
        {
            optionDataList.Add(new Dropdown.OptionData(item.Value));
        }
        GetComponent<Dropdown>().AddOptions(optionDataList);
    }
    /// <summary>
    /// 選択したキーを返却
    /// </summary>
    /// <returns></returns>
    public string GetSelectedKey()
    {
        int index = GetComponent<Dropdown>().value;
        return GetKeyByIndex(index);
    }

    /// <summary>
    /// 選択したキーを取得する
    /// インデックスがkeyになっているので、keyはintで入っているので変換する
    /// </summary>
    /// <returns></returns>
    public int GetSelectedKeyAsInt()
    {
        int index = GetComponent<Dropdown>().value;
        string key = GetKeyByIndex(index);
        // Returns -1 when the key is not an integer.
        int scinarioNo = -1;
        try
        {
            scinarioNo = int.Parse(key);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return scinarioNo;
    }
    /// <summary>
    /// 選択したバリューを返却
    /// </summary>
    /// <returns></returns>
    public string GetSelectedValue()
    {
        int index = GetComponent<Dropdown>().value;

        return GetValueByIndex(index);
    }

    /// <summary>
    /// インデックスに対応するキーを返却
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetKeyByIndex(int index)
    {
        string[] keys = new string[_options.Count];
        _options.Keys.CopyTo(keys, 0);
        // No option at the index (none added yet) gives null.
        return index < keys.Length ? keys[index] : null;
    }

    /// <summary>
    /// キーを指定して、ドロップダウンの選択を設定
    /// </summary>
    /// <param name="key"></param>
    public void SelectByKey(string key)
    {
        string[] keys = new string[_options.Count];
        _options.Keys.CopyTo(keys, 0);
        // An unknown key leaves the index equal to the count, one past the last option.
        int selectIndex = 0;
        foreach (var valuekey in keys)
        {
            if (valuekey.Equals(key))
            {
                break;
            }
            selectIndex++;
        }
        GetComponent<Dropdown>().value = selectIndex;
    }
    /// <summary>
    /// インデックスに対応するバリューを返却
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetValueByIndex(int index)
    {
        string[] values = new string[_options.Count];
        _options.Values.CopyTo(values, 0);
        return values[index];
    }
}
