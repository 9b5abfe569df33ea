// The start. Does Unity's part and no more: builds the objects of the game's first scene, then runs
// the frame loop until Application.Quit() or the frame limit given as the first argument. Without
// a limit the frames run at the game's frame rate.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] a_args)
	{
		int frameLimit = a_args.Length > 0 ? int.Parse(a_args[0]) : -1;

		FirstScene.Build();

		Stopwatch clock = Stopwatch.StartNew();
		int frames = 0;
		while ((frameLimit < 0 || frames < frameLimit) && !Application.isQuitRequested)
		{
			Engine.Frame();
			++frames;
			if (frameLimit < 0)
			{
				int ahead = (int)(frames * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds);
				if (ahead > 0)
				{
					Thread.Sleep(ahead);
				}
			}
		}
		Console.WriteLine("Ran " + frames + " frames" + (Application.isQuitRequested ? ", quit by the game" : ""));
		return Engine.Exceptions.Count == 0 ? 0 : 1;
	}
}
