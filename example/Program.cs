/*
 * Builds the scene, then runs console lines as commands until input ends or a line reads quit.
 */
using System;

Scene.Build();
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (Console.IsInputRedirected)
        Console.WriteLine("> " + line);
    Commands.Run(line, Console.Out);
}
