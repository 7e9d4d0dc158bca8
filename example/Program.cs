using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

//the engine's part: the scene, the typed input and the frames
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scene.Build();
PlayerInput input = Scene.local.GetComponent<PlayerInput>();
Console.WriteLine(Scene.State());
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    float[] numbers = Array.ConvertAll(words[1..], float.Parse);
    if (words[0] == "wait")
        Engine.Run(numbers[0]);
    else if (words[0] == "hit")
        Scene.local.TakeDamage(numbers[0], 1, true);
    else
        input.Send(words[0], numbers.Length == 2 ? new Vector2(numbers[0], numbers[1]) : numbers.Length == 1 ? numbers[0] : 1f);
    Console.WriteLine(Scene.State());
}
