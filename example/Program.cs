// The start: builds the scene, prints the screen, then runs one typed line after another (see README.md).
using System;
using UnityEngine;

bool quit = false;
// QuitGame only raises this event; the loop stops through this flag.
Application.quitting += () => quit = true;
Scene scene = new Scene();
Console.Write(scene.Screen());
string line;
while (!quit && (line = Console.ReadLine()) != null)
{
    // Handlers run through reflection, which wraps their exceptions, so the catch prints the inner
    // one.
    try
    {
        if (!scene.Run(line))
        {
            Console.WriteLine("unknown line: " + line);
            continue;
        }
    }
    catch (Exception error)
    {
        // Unity 记下处理函数抛出的异常，游戏继续
        Console.Error.WriteLine(error.InnerException ?? error);
    }
    Console.Write(quit ? "quit\n" : scene.Screen());
}
