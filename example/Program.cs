// The start: does Unity's part for this scene. It builds the scene, starts the game server
// stand-in, lets the engine call Start, then reads typed commands from standard input.
using System;
using System.Text;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Console.InputEncoding = Encoding.UTF8;
        string codes = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--codes")
            {
                codes = args[i + 1];
            }
            if (args[i] == "--data")
            {
                Application.persistentDataPath = args[i + 1];
            }
        }
        using (GameServer server = new GameServer(GameServer.readcodes(codes)))
        {
            Shell shell = new Shell(Scene.build(server.url));
            Console.Write(shell.run("show"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.Write(shell.run(line));
            }
        }
    }
}
