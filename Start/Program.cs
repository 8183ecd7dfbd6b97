// The start: does Unity's part for Virtual Town. It builds the town scene in code (TownScene), runs frames through
// the engine stand-in, and feeds the player's input read from standard input, one line a step:
//   frames N              run N frames (a frame is 1/60 s of game time)
//   seconds S             run S seconds of frames
//   tap X Y               press and release at screen point X Y (origin bottom left)
//   tapon NAME            tap on the screen point of the object named NAME
//   drag X1 Y1 X2 Y2 N    press at X1 Y1, move to X2 Y2 over N frames, release
//   pinch X Y D1 D2 N     two fingers about X Y, D1 apart, spread (or close) to D2 apart in N steps, each step a frame
//                         moving and a frame at rest, then lifted
//   screen                print the texts on screen (the GUI labels of the last frame)
//   pause | resume        the app goes to the background and comes back (OnApplicationPause)
//   offline | online      the device loses or regains its network (Application.internetReachability)
//   quit                  quit the game (OnApplicationQuit), as at the end of the input
// Lines starting with # are comments. The game's Debug.Log lines go to standard output.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        TownScene.Build();
        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Step(line.Trim());
            if (EngineLoop.LevelToLoad >= 0)
            {
                EngineLoop.Reset();
                TownScene.Build();
            }
        }
        if (!EngineLoop.QuitRequested)
            Application.Quit();
    }

    static float Arg(string[] words, int i)
    {
        return float.Parse(words[i], CultureInfo.InvariantCulture);
    }

    public static void Step(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        switch (words[0])
        {
            case "frames":
                Frames((int)Arg(words, 1));
                break;
            case "seconds":
                Frames((int)(Arg(words, 1) / Time.deltaTime));
                break;
            case "tap":
                Tap(new Vector3(Arg(words, 1), Arg(words, 2), 0));
                break;
            case "tapon":
                GameObject target = GameObject.Find(line.Substring(6).Trim());
                if (target == null)
                    Debug.Log("start: no object named " + line.Substring(6).Trim());
                else
                    Tap(Vector3.Scale(Camera.main.WorldToScreenPoint(target.transform.position), new Vector3(1, 1, 0)));	// a touch has no depth
                break;
            case "drag":
                Vector3 from = new Vector3(Arg(words, 1), Arg(words, 2), 0), to = new Vector3(Arg(words, 3), Arg(words, 4), 0);
                int steps = Math.Max(1, (int)Arg(words, 5));
                for (int i = 0; i <= steps; i++)
                {
                    Input.SetMouse(Vector3.Lerp(from, to, (float)i / steps), true);
                    EngineLoop.Step();
                }
                Input.SetMouse(to, false);
                EngineLoop.Step();
                break;
            case "pinch":
                Vector3 centre = new Vector3(Arg(words, 1), Arg(words, 2), 0), apart = Vector3.zero;
                int moves = Math.Max(1, (int)Arg(words, 5));
                for (int i = 0; i <= moves; i++)
                {
                    apart.x = Mathf.Lerp(Arg(words, 3), Arg(words, 4), (float)i / moves) / 2;
                    Input.SetMouse(centre - apart, true);
                    Input.SetSecondTouch(centre + apart, true);
                    EngineLoop.Step();
                    EngineLoop.Step();
                }
                Input.SetMouse(centre - apart, false);
                Input.SetSecondTouch(centre + apart, false);
                EngineLoop.Step();
                break;
            case "screen":
                Console.WriteLine("screen: " + string.Join(" | ", GUI.labelsThisFrame));
                break;
            case "pause":
            case "resume":
                EngineLoop.SendMessageToAll("OnApplicationPause", words[0] == "pause");
                EngineLoop.SendMessageToAll("OnApplicationFocus", words[0] == "resume");
                break;
            case "offline":
            case "online":
                Application.SetInternetReachability(words[0] == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Debug.Log("start: unknown input " + line);
                break;
        }
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n && !EngineLoop.QuitRequested && EngineLoop.LevelToLoad < 0; i++)
            EngineLoop.Step();
    }

    static void Tap(Vector3 screenPoint)
    {
        Input.SetMouse(screenPoint, true);
        EngineLoop.Step();
        Input.SetMouse(screenPoint, false);
        EngineLoop.Step();
    }
}
