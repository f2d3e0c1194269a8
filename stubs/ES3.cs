// Stand-in for Easy Save 3 (ES3): each save file is one JSON object under persistentDataPath,
// its keys mapped with LitJson.
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public static class ES3
{
    // LitJson won't read a bare value at the top level, so a key's value is read inside a box.
    class Box<T>
    {
        public T value;
    }

    static string path(string file)
    {
        return Path.Combine(Application.persistentDataPath, file + ".es3");
    }

    static JsonData read(string file)
    {
        JsonData data = FileExists(file) ? JsonMapper.ToObject(File.ReadAllText(path(file))) : new JsonData();
        data.SetJsonType(JsonType.Object);
        return data;
    }

    public static bool FileExists(string file)
    {
        return File.Exists(path(file));
    }

    public static bool KeyExists(string key, string file)
    {
        return read(file).ContainsKey(key);
    }

    public static void Save<T>(string key, T value, string file)
    {
        JsonData data = read(file);
        data[key] = JsonMapper.ToObject(JsonMapper.ToJson(new Box<T> { value = value }))["value"];
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(path(file), data.ToJson());
    }

    // Throws when the key is missing, as Easy Save does.
    public static T Load<T>(string key, string file)
    {
        JsonData data = read(file);
        if (!data.ContainsKey(key))
        {
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + file + "\"");
        }
        return JsonMapper.ToObject<Box<T>>("{\"value\":" + data[key].ToJson() + "}").value;
    }

    public static void DeleteFile(string file)
    {
        File.Delete(path(file));
    }

    public static void CopyFile(string oldFile, string newFile)
    {
        File.Copy(path(oldFile), path(newFile), true);
    }
}
