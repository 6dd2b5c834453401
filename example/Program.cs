using System;

// Reads one command a line and prints the screen after each command that runs frames.
var host = new MapSceneHost();
Console.WriteLine("Intramuros map scene. Commands: flag NAME true|false, gps LON LAT, heading DEG, tap X Y, drag X0 Y0 X1 Y1, " +
                  "drag2 AX AY BX BY DAX DAY DBX DBY, press LABEL, wait SECONDS");
string line;
while ((line = Console.ReadLine()) != null)
{
    string screen = host.Run(line);
    if (screen != null) Console.WriteLine("> " + line.Trim() + "\n" + screen);
}
