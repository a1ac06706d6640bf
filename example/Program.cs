// Starts the game and plays it from the commands typed on standard input.
using System;
using UnityEngine;

Game game = new Game();
string line;
// Stops at the end of input or once the game has called Application.Quit.
while (!Application.quitCalled && (line = Console.ReadLine()) != null)
    Console.WriteLine(game.Run(line) + "\n");
