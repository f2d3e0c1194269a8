// A game started as the start starts it: the scene, the server stand-in, typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Game : IDisposable
{
    public readonly string data;
    public readonly GameServer server;
    public readonly Shell shell;

    public Game(string data = null, Dictionary<string, string> codes = null)
    {
        this.data = data ?? Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = this.data;
        this.server = new GameServer(codes ?? new Dictionary<string, string>());
        this.shell = new Shell(Scene.build(this.server.url));
    }

    public main main { get { return this.shell.scene.main; } }

    // Runs the lines one after another and returns all they printed.
    public string run(params string[] lines)
    {
        string output = "";
        foreach (string line in lines)
        {
            output += this.shell.run(line);
        }
        return output;
    }

    public string label(string path)
    {
        return this.shell.scene.find(path).GetComponent<UILabel>().text;
    }

    public float bar(string path)
    {
        return this.shell.scene.find(path).GetComponent<UIProgressBar>().value;
    }

    // How many of an id a stock list holds.
    public static int count(List<JsonData> list, int id)
    {
        return list.Where(j => j["id"].ToString() == id.ToString()).Sum(j => int.Parse(j["num"].ToString()));
    }

    // A stock list as the autosave holds it.
    public static List<JsonData> saved(string key)
    {
        return ES3.Load<List<string>>(key, "auto").Select(JsonMapper.ToObject).ToList();
    }

    public int items(int id)
    {
        return Game.count(this.main.itemlist, id);
    }

    public bool shown(string path)
    {
        return this.shell.scene.find(path).activeInHierarchy;
    }

    // A new game on 简单, story 1 read and closed.
    public Game newgame()
    {
        this.run("clicknewgame", "chosenandu 简单", "wait 20", "nextjuben", "wait 5", "closejuben");
        return this;
    }

    public void Dispose()
    {
        this.server.Dispose();
    }
}
