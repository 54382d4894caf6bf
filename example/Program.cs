/*
 * Main registers the scene builders, loads the first scene and prints it, then handles standard
 * input one line at a time until it ends. Do turns each line into a change to the mouse or the
 * scene. For every accepted command except wait, Do then runs one frame so the scripts see the
 * change, and Print reports what the scripts hold. Scenes.Register has to come before Engine.Load,
 * because Load looks the scene up by name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start. It does the host's part that Unity would do: loads a scene (TitleScreen unless one is
// named), feeds the mouse commands read from standard input, runs frames and prints the scene's state.
public static class Program
{
    const string Usage = "usage: move X Y | down | up | wait S | load NAME | restart";

    public static void Main(string[] args)
    {
        Scenes.Register();
        Engine.Load(args.Length > 0 ? args[0] : "TitleScreen");
        Print();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            if (Do(line))
            {
                Print();
            }
            else
            {
                Console.WriteLine(Usage);
            }
        }
    }

    // Carries out one command; false when it is not one.
    public static bool Do(string line)
    {
        // RemoveEmptyEntries lets repeated spaces through. An empty or blank line gives no words,
        // so command is empty and Do returns false.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = w.Length > 0 ? w[0] : "";
        if (command == "move" && w.Length == 3 && float.TryParse(w[1], out float x) && float.TryParse(w[2], out float y))
        {
            Input.mousePosition = new Vector3(x, y);
        }
        else if (command == "down" || command == "up")
        {
            // The button stays held until an up command. GetMouseButtonDown is true only in the
            // frame run at the end of Do, because Input.EndFrame then records the button as held.
            Input.SetMouseButton(command == "down");
        }
        else if (command == "wait" && w.Length == 2 && float.TryParse(w[1], out float seconds))
        {
            // Returns before the single Frame below. For example, wait 1 runs Math.Round(1 / 0.02)
            // = 50 frames, and wait 0 runs none.
            Engine.Run(seconds);
            return true;
        }
        else if (command == "load" && w.Length == 2 && Scenes.Names.Contains(w[1]))
        {
            // This only records the scene to load. The Frame below swaps scenes at its very end,
            // so Print already shows the new scene.
            SceneManager.LoadScene(w[1]);
        }
        else if (command == "restart")
        {
            // Only Level has a RestartButton. Elsewhere FirstOrDefault gives null and nothing is
            // called, but the command still runs a frame and counts as valid.
            Engine.All<RestartButton>().FirstOrDefault()?.restartCurrentScene();
        }
        else
        {
            return false;
        }
        Engine.Frame();
        return true;
    }

    static string Shown(GameObject g) => g.activeSelf ? "shown" : "hidden";

    static void Print()
    {
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, time {Time.time:0.00}");
        foreach (TitleScreenManager title in Engine.All<TitleScreenManager>())
        {
            Console.WriteLine($"  penguins spawned: {Engine.All<PingouinLoL>().Count}, TitleScreen2 {Shown(title.TitleScreen2)}");
        }
        foreach (EntityBehaviour e in Engine.All<EntityBehaviour>())
        {
            ConnexionBehaviour c = e.ConnexionBehaviour;
            Console.WriteLine($"  {e.gameObject.name} at {(Vector2)e.transform.position} tint {e.spriteRenderer.color} order {e.spriteRenderer.sortingOrder}"
                + (c.mAnimator.GetBool("Walking") ? " walking" : "") + (c.IsElectrocuted ? " electrocuted" : "") + (e.Dead ? " dead" : ""));
        }
        // Only Level has a GameManagerBehaviour, so this part runs there alone. It can take
        // Level's single slab, barrel, goal and counter with [0].
        foreach (GameManagerBehaviour manager in Engine.All<GameManagerBehaviour>())
        {
            ConnexionBehaviour holder = ObjectBehaviour.GetInstance().HolderEntity;
            SlabBehaviour slab = Engine.All<SlabBehaviour>()[0];
            // Engine.Get reads each activable's private Active field by reflection. The slab is
            // left out because its counters are printed instead.
            Console.WriteLine($"  ice: {(holder ? "held by " + holder.Entity.gameObject.name : "lost")}; slab {slab.infoCounterPinguin.text}/{slab.totalCounterPinguin.text}; "
                + string.Join(", ", Engine.All<ActivableBehaviour>().Where(a => !(a is SlabBehaviour)).Select(a => a.gameObject.name + (Engine.Get<bool>(a, "Active") ? " on" : " off"))));
            Console.WriteLine($"  barrel at {(Vector2)Engine.All<BarrelBehavior>()[0].transform.position}; goal turned {Engine.All<CFX2_AutoRotate>()[0].transform.rotation.eulerAngles.y:0}°; "
                + $"counter {Engine.All<UpdateCounterPinguins>()[0].counter.text}; game over {Shown(manager.CanvasGameOver)}; win {Shown(manager.CanvasWin)}");
        }
    }
}
