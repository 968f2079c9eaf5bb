/*
 * Drives the game from text: Main builds the world through World.Start, then passes each non-blank
 * line from standard input to Run and echoes it after "> ". Run splits a line into a command word
 * and numbers, and checks how many numbers there are. It then checks that the vehicle or the named
 * object exists before acting on the live objects. It can advance the engine by 1/60-second
 * frames, send taps, holds, drags and keys through UICamera and Input, set wheel and body values
 * on the player's vehicle, or send trigger and collision messages. Look prints a text picture of
 * the screen, using Windows, Visible and the object-search helpers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. It builds the world, starts the GameManager, then reads
/// commands from standard input, one a line, until the input ends or the game quits.
/// </summary>
public static class Program
{
    /// <summary>
    /// One simulated frame at 60 frames per second; wait turns seconds into this many steps, and
    /// each input command is followed by one.
    /// </summary>
    const float FrameTime = 1f / 60f;

    public static void Main()
    {
        World.Start();
        string line;
        // The quit flag is tested before reading, so no further line is read once the game asks to
        // quit.
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Blank or space-only lines are skipped, because Run reads words[0] and would fail on
            // an empty word array.
            if (line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line.Trim());
                // Run gets the untrimmed line, since Split with RemoveEmptyEntries drops extra
                // spaces itself.
                Run(line);
            }
        }
    }

    /// <summary>Carries out one command line.</summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Numbers start after the command word, or after the object name for drag. A word that
        // does not parse becomes NaN, so "drag Knob 5 x" yields [5, NaN] and fails the check
        // below. The invariant culture makes "0.5" read the same on every machine.
        float[] numbers = words.Skip(words[0] == "drag" ? 2 : 1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        // The player is looked up afresh for each command, because scenes change between commands;
        // outside a level both the player and the wheel array stay null.
        PlayerVehicle player = GameObject.FindGameObjectWithTag("VEHICLE")?.GetComponent<PlayerVehicle>();
        // The wheel order is front left, front right, back left, back right, which matches the
        // four numbers of the wheels command.
        WheelCollider[] wheels = player == null ? null : new[] { player.FrontLeftWheel, player.FrontRightWheel, player.BackLeftWheel, player.BackRightWheel };
        // Commands not listed in the switch below need no numbers.
        int needed = 0;
        switch (words[0])
        {
            case "wait": case "rpm": needed = 1; break;
            case "drag": needed = 2; break;
            case "velocity": case "spin": needed = 3; break;
            case "wheels": needed = 4; break;
        }
        // Only the first needed numbers must be valid, and any extra words are ignored. Example:
        // "velocity 1 2" gives two numbers where three are needed, so it prints the message and
        // does nothing.
        if (numbers.Length < needed || numbers.Take(needed).Any(float.IsNaN))
        {
            Console.WriteLine(words[0] + " needs " + needed + " numbers");
            return;
        }
        // Vehicle commands stop here, so the player and the wheel array below are never used while
        // null.
        if (new[] { "wheels", "rpm", "velocity", "spin", "enter", "hit" }.Contains(words[0]) && player == null)
        {
            Console.WriteLine("no vehicle here");
            return;
        }
        GameObject target = null;
        if (new[] { "click", "press", "release", "drag", "enter", "hit" }.Contains(words[0]))
        {
            // The object name is the second word. Find matches only active objects, so a hidden
            // button is reported as missing.
            target = words.Length > 1 ? Find(words[1]) : null;
            if (target == null)
            {
                Console.WriteLine("no active object named " + (words.Length > 1 ? words[1] : "(none)"));
                return;
            }
        }
        switch (words[0])
        {
            case "wait":
                // Seconds are rounded to whole frames: "wait 0.5" runs 30 frames and "wait 0.001"
                // runs none. A quit request during the wait ends it early.
                for (int i = 0; i < Mathf.RoundToInt(numbers[0] * 60f) && !Engine.quitRequested; i++)
                {
                    Engine.Frame(FrameTime);
                }
                break;
            case "look": Look(); break;
            case "click": UICamera.Tap(target); break;
            case "press": UICamera.Press(target, true); break;
            case "release": UICamera.Press(target, false); break;
            case "drag": UICamera.Drag(target, new Vector2(numbers[0], numbers[1])); break;
            // A missing key name is passed on as an empty string rather than refused.
            case "key": Input.Hold(words.Length > 1 ? words[1] : string.Empty); break;
            case "keyup": Input.Release(words.Length > 1 ? words[1] : string.Empty); break;
            case "wheels":
                for (int i = 0; i < 4; i++)
                {
                    // Any nonzero number marks a wheel grounded and 0 lifts it, so "wheels 1 1 0
                    // 0" leaves the back wheels in the air.
                    wheels[i].isGrounded = numbers[i] != 0f;
                }
                break;
            case "rpm":
                foreach (WheelCollider wheel in wheels)
                {
                    // One rpm value is written to all four wheels.
                    wheel.rpm = numbers[0];
                }
                break;
            case "velocity": player.rigidbody.velocity = new Vector3(numbers[0], numbers[1], numbers[2]); break;
            case "spin": player.rigidbody.angularVelocity = new Vector3(numbers[0], numbers[1], numbers[2]); break;
            // The object receives the vehicle's collider as if the vehicle had driven into its
            // trigger, which is what GoalArea's OnTriggerEnter reacts to.
            case "enter": target.SendMessage("OnTriggerEnter", player.collider); break;
            case "hit":
                // Both get the collision, a frame runs, and they part.
                player.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = target });
                target.SendMessage("OnCollisionEnter", new Collision { gameObject = player.gameObject });
                // Enter reaches both sides before this frame and exit only after it, so
                // Vehicle.chassisCollision is true during the frame and false afterwards.
                Engine.Frame(FrameTime);
                player.gameObject.SendMessage("OnCollisionExit", new Collision { gameObject = target });
                target.SendMessage("OnCollisionExit", new Collision { gameObject = player.gameObject });
                break;
            // An unknown word returns before the trailing frame, so it advances no time.
            default: Console.WriteLine("unknown command: " + words[0]); return;
        }
        // A tap, a hold or a key reaches the game in a frame of its own, as no player acts faster.
        if (new[] { "click", "press", "release", "drag", "key", "keyup" }.Contains(words[0]))
        {
            // Commands outside this list, such as look, wheels or velocity, run no frame; their
            // effect shows at the next wait.
            Engine.Frame(FrameTime);
        }
    }

    /// <summary>The live, active object of that name.</summary>
    public static GameObject Find(string name)
    {
        // Engine.Live lists every live object, and when several active objects share a name the
        // first one in that order wins.
        return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    /// <summary>
    /// An object counts as a button when it is active and any of its components declares OnClick,
    /// OnPress or OnDrag, public or not, since UICamera delivers those by message.
    /// </summary>
    static bool TakesTaps(GameObject go)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        return go.activeInHierarchy && go.GetComponents<Component>().Any(c => new[] { "OnClick", "OnPress", "OnDrag" }.Any(m => c.GetType().GetMethod(m, flags) != null));
    }

    /// <summary>The windows open under the UI root.</summary>
    public static string[] Windows()
    {
        GameObject root = GameObject.FindGameObjectWithTag("UIROOT");
        // Only direct children of the UI root that carry a Window component are counted; with no
        // root the result is an empty array, not null.
        return root == null ? new string[0] : root.transform.Cast<Transform>().Where(t => t.GetComponent<Window>() != null).Select(t => t.name).ToArray();
    }

    /// <summary>The visible widgets of type T.</summary>
    public static T[] Visible<T>() where T : UIWidget
    {
        // A widget counts as visible when it is enabled, its alpha is above zero and it is active
        // in the hierarchy, so a fully transparent label is left out.
        return Engine.Live().Select(g => g.GetComponent<T>()).Where(w => w != null && w.enabled && w.alpha > 0f && w.gameObject.activeInHierarchy).ToArray();
    }

    /// <summary>Prints the screen: state, windows, what takes taps, labels, sprites, images, the
    /// show vehicle, and in a level the vehicle, the effects and the run.</summary>
    static void Look()
    {
        GameManager game = GameManager.Instance;
        // GetCurrentState peeks the state stack, so look expects GameManager to have set a state
        // already.
        Console.WriteLine("state: " + game.stateManager.GetCurrentState().GetType().Name);
        Console.WriteLine("windows: " + string.Join(", ", Windows()));
        Console.WriteLine("buttons: " + string.Join(", ", Engine.Live().Where(TakesTaps).Select(g => g.name)));
        // Empty labels are dropped, so placeholders do not print as blank entries.
        Console.WriteLine("labels: " + string.Join(" | ", Visible<UILabel>().Where(l => l.text.Length > 0).Select(l => l.text)));
        // Each sprite is printed with its parent's name, because many share a name, such as the
        // Lock sprite under every level button.
        Console.WriteLine("sprites: " + string.Join(", ", Visible<UISprite>().Select(s => s.transform.parent.name + "/" + s.name)));
        Console.WriteLine("images: " + string.Join(", ", Visible<UITexture>().Select(t => t.name + "/" + (t.mainTexture == null ? "none" : t.mainTexture.name))));
        GameObject show = GameObject.FindGameObjectWithTag("ROTATING");
        if (show != null)
        {
            // The show vehicle's yaw is printed rounded to whole degrees.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "show vehicle: colour {0}, turned {1:0}", show.GetComponent<RotatingTractor>().chassis.material.color, show.transform.eulerAngles.y));
        }
        GameObject vehicle = GameObject.FindGameObjectWithTag("VEHICLE");
        if (vehicle != null)
        {
            // Motor, brake and steer values are read from the front left wheel only.
            WheelCollider wheel = vehicle.GetComponent<PlayerVehicle>().FrontLeftWheel;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "vehicle: gear {0}, motor {1:0.0}, brake {2:0.0}, steer {3:0.0}, steering wheel {4:0}, wheel turned {5:0}",
                game.currentGear == 1 ? "reverse" : "forward", wheel.motorTorque, wheel.brakeTorque, wheel.steerAngle, game.acumWheelRotation,
                vehicle.GetComponentInChildren<WheelAlignScript>().RotationValue));
            // Particle objects are grouped by name with a count, so two crash effects print as one
            // entry ending in x2.
            Console.WriteLine("effects: " + string.Join(", ", Engine.Live().Where(g => g.GetComponent<ParticleSystem>() != null).GroupBy(g => g.name).Select(g => g.Key + " x" + g.Count())));
            // currentGoals + 1 counts the goals passed during play. GoalArea does not advance
            // currentGoals on the last goal, so in victory one more is added to count that goal.
            Console.WriteLine("score " + game.score + ", cars crashed " + game.carsCrashed + ", goals passed " + (game.currentGoals + (game.stateManager.GetCurrentState() == game.gameStates.victory ? 2 : 1)) + ", camera view " + game.GetCurrentCameraIndex());
        }
    }
}
