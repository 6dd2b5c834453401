using System;

// Reads one command a line and prints the screen after each command that runs frames.
var host = new MapSceneHost();
Console.WriteLine("Intramuros map scene. " + MapSceneHost.Usage);
string line;
while ((line = Console.ReadLine()) != null)
{
    string screen = host.Run(line);
    if (screen != null) Console.WriteLine("> " + line.Trim() + "\n" + screen);
}
