// Starts MainMenu, then reads commands from standard input, one to a line, and prints what the screen shows.
using UnityEngine;

Host.Boot();
System.Console.WriteLine(Host.Screen());
string line;
while (!StandIn.Quit && (line = System.Console.ReadLine()) != null)
{
    if (line.Trim() != "") System.Console.WriteLine(Host.Do(line));
}
