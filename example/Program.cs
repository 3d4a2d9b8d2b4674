/*
 * Runs a console driver for the fruit-market scripts on the stub engine. Market.Build clears the
 * scene and builds four stalls 10 apart on x, each with a producer of five fruits, a tagged
 * customer prefab, 16 waypoints and a spawner, plus a seven-view camera. Each input line is either
 * a number of seconds to play in 0.125-second frames, after which each stall's stock and customer
 * count is printed, or prev, next or quit for the camera. The loop ends at end of input or when
 * Application.quitting fires.
 */
using System;
using System.Linq;
using UnityEngine;

var camera = Market.Build();
bool quit = false;
Application.quitting += () => quit = true;
for (string line; !quit && (line = Console.ReadLine()) != null;)
{
    Action click = line switch { "prev" => camera.P_CameraPos, "next" => camera.N_CameraPos, "quit" => camera.Quit, _ => null };
    if (float.TryParse(line, out var seconds))
    {
        Market.Play(seconds);
        Console.WriteLine(string.Join(" | ", Market.Stalls.Select(s => $"{s}: {Market.Producer(s).fruitsAvailable} fruit, {Market.Customers(s).Length} customers")));
    }
    else if (click != null)
    {
        click();
        Console.WriteLine($"Camera view {camera.pos} at {camera.transform.position}");
    }
    else
        Console.WriteLine("Commands: seconds to play, prev, next, quit");
}

// Plays Unity's part: the scene, its frames and the stacking clip's animation event.
public static class Market
{
    public static readonly string[] Stalls = { "Apple", "Orange", "Grapes", "Watermelon" };
    public const float Frame = 0.125f;

    public static MoveCamera Build()
    {
        foreach (var g in GameObject.FindObjectsOfType<GameObject>())
        {
            // Deactivating hides each old object from Find and FindObjectsOfType at once, because
            // Destroy only schedules removal; Frame(0) then removes them without moving time, so
            // Build can run again for each test.
            g.SetActive(false);
            GameObject.Destroy(g);
        }
        Engine.Frame(0);
        // Like Unity's prefab assets, the prefabs lie outside the live scene: under an inactive object.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        for (int s = 0; s < Stalls.Length; s++)
        {
            string stall = Stalls[s];
            float x = 10 * s;
            var prod = Make("Prod_" + stall, null, x, 16);
            prod.AddComponent<Animator>();
            // Make sets world coordinates and SetParent keeps them, so Orange's fruits sit at x 10
            // to 10.8, z 16.
            prod.AddComponent<Producer>().fruits = Enumerable.Range(0, 5).Select(i => Make(stall + " " + i, prod.transform, x + i * 0.2f, 16)).ToArray();

            var customer = Make("Customer" + stall, prefabs.transform, 0, 0);
            // Market.Customers picks out a stall's customers by this tag; the prefab carries it
            // too, but it is not live under its inactive parent, so it is never counted.
            customer.tag = "WS" + stall;
            customer.AddComponent<Animator>();
            var script = customer.AddComponent<Customer>();
            script.speed = 2;
            script.fruits = new[] { Make(stall, prefabs.transform, 0, 0) };
            script.hand = Make("Hand", customer.transform, 0.5f, 0).transform;

            var waypoints = Make("Waypoints" + stall, null, x, 0);
            for (int i = 0; i < 16; i++)
                Make("Waypoint " + i, waypoints.transform, x, i);
            var spawner = Make("WaveSpawner" + stall, null, x, -3).AddComponent<WaveSpawner>();
            spawner.isThisNodeFree = new int[16];
            spawner.spawner = spawner.transform;
            spawner.customer = customer.transform;
            // AddComponent runs Awake at once on a live object, so Waypoints is added only after
            // its 16 points, at z 0 to 15, exist.
            spawner.wp = waypoints.AddComponent<Waypoints>();
        }
        var camera = Make("Main Camera", null, 0, 0).AddComponent<MoveCamera>();
        camera.camPos = Enumerable.Range(0, 7).Select(i => Make("CamPos " + i, null, 5 * i, -10).transform).ToArray();
        return camera;
    }

    public static void Play(float seconds)
    {
        // Runs ceil(seconds / 0.125) frames: 1 second gives 8, 0.2 gives 2, and zero or less gives
        // none.
        for (int frame = 0; frame < seconds / Frame; frame++)
        {
            var producers = GameObject.FindObjectsOfType<Producer>();
            // Reading goStack before the frame means only a change from false to true adds a
            // fruit, once per rise.
            var stacking = producers.Select(p => p.GetComponent<Animator>().GetBool("goStack")).ToArray();
            Engine.Frame(Frame);
            for (int i = 0; i < producers.Length; i++)
                if (!stacking[i] && producers[i].GetComponent<Animator>().GetBool("goStack"))
                    producers[i].AddFruit();
        }
    }

    public static Producer Producer(string stall) => GameObject.Find("Prod_" + stall).GetComponent<Producer>();

    public static Customer[] Customers(string stall) => GameObject.FindObjectsOfType<Customer>().Where(c => c.gameObject.tag == "WS" + stall).ToArray();

    static GameObject Make(string name, Transform parent, float x, float z)
    {
        var g = new GameObject(name);
        g.transform.position = new Vector3(x, 0, z);
        g.transform.SetParent(parent);
        return g;
    }
}
