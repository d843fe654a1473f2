// The start: builds the scene, then hands over to the engine stand-in's frame loop, which reads the
// player's commands from standard input (see README).
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        GameScene.Build();
        StandIn.Run(Console.In, Console.Out);
    }
}
