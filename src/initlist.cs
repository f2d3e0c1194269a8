/*
 * Parses a Resources text asset, found by name, as a JSON array and appends its elements, in
 * order, to the caller's list.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

// 读表
public class initlist
{
    public void loaditem(string name, List<JsonData> list)
    {
        JsonData data = JsonMapper.ToObject(Resources.Load<TextAsset>(name).text);
        for (int i = 0; i < data.Count; i++)
        {
            list.Add(data[i]);
        }
    }
}
