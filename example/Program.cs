/*
 * Builds the scene and prints its state, then plays each non-blank input line and prints the
 * result until input ends.
 */
using System;

Scene.Build();
Console.WriteLine(Scene.State());
string line;
while ((line = Console.ReadLine()) != null)
    if (line.Trim() != "")
        Console.WriteLine(Scene.Play(line));
