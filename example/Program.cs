// The start: the scene, then one command a line from standard input (see README.md).
using System;

var scene = new Scene();
Console.Write(scene.Print());
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.Write(scene.Command(line));
}
