/*
 * Checks the market scripts through the stub engine with xUnit. The camera field's Market.Build
 * call gives each test a freshly built scene, because xUnit makes a new class instance per test.
 * Parallel runs are off because the engine keeps its objects, time and quitting event in static
 * state. Tests advance time with Market.Play, which also calls AddFruit on a goStack rise, or with
 * Engine.Frame, which does not, so in those tests stock changes only by buying or by direct
 * setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MarketTests
{
    MoveCamera camera = Market.Build();

    /// <summary>
    /// Redirects Console.Out during the call so that log lines from the scripts can be searched,
    /// then puts the old writer back.
    /// </summary>
    static string Capture(Action play)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        play();
        Console.SetOut(console);
        return output.ToString();
    }

    static void PlayUntil(Func<bool> done, Action<float> frame)
    {
        for (int frames = 0; !done(); frames++)
        {
            // 800 frames of 0.125 s cap the wait at 100 seconds of play, so a condition that never
            // comes true fails instead of hanging.
            Assert.True(frames < 800);
            frame(Market.Frame);
        }
    }

    [Fact]
    public void Spawn()
    {
        // After the first frame, the log must mention slot 14 as empty, and each stall's single
        // customer must stand on its spawner's position.
        Assert.Contains("Slot: 14 empty.", Capture(() => Market.Play(Market.Frame)));
        foreach (var stall in Market.Stalls)
            Assert.Equal(GameObject.Find("WaveSpawner" + stall).transform.position, Assert.Single(Market.Customers(stall)).transform.position);
        Market.Play(1);
        Assert.All(Market.Stalls, stall => Assert.Single(Market.Customers(stall)));
        PlayUntil(() => Market.Stalls.All(stall => Market.Customers(stall).Length > 1), Market.Play);
    }

    [Fact]
    public void QueueNeverSharesASlotBelow13()
    {
        var log = Capture(() =>
        {
            // 400 frames make 50 seconds; below slot 13, no two customers of one stall may hold
            // the same waypoint index in the same frame.
            for (int frame = 0; frame < 400; frame++)
            {
                Market.Play(Market.Frame);
                foreach (var stall in Market.Stalls)
                {
                    var slots = Market.Customers(stall).Select(c => c.wavepointIndex).Where(i => i < 13);
                    Assert.Equal(slots.Count(), slots.Distinct().Count());
                }
            }
        });
        Assert.Contains("LLegue al punto: 13", log);
    }

    [Fact]
    public void BuyWaitsForFruitThenTakesOneAndIsGone3SecondsLater()
    {
        Engine.Frame(Market.Frame);
        var prod = Market.Producer("Apple");
        prod.fruitsAvailable = 0;
        // Engine.Frame skips Market.Play's goStack check, so no AddFruit runs; 320 frames give 40
        // seconds with nothing in stock.
        for (int frame = 0; frame < 320; frame++)
            Engine.Frame(Market.Frame);
        Assert.Contains(Market.Customers("Apple"), c => c.wavepointIndex >= 13);
        Assert.DoesNotContain(Market.Customers("Apple"), c => c.food);

        prod.fruitsAvailable = 1;
        PlayUntil(() => Market.Customers("Apple").Any(c => c.food), Engine.Frame);
        Assert.Equal(0, prod.fruitsAvailable);
        // A buyer's children are its Hand and the fruit clone, so two children mark the one
        // holding fruit.
        var buyer = Assert.Single(Market.Customers("Apple"), c => c.transform.childCount == 2);
        var fruit = buyer.transform.GetChild(1);
        Assert.Equal("Apple(Clone)", fruit.gameObject.name);
        Assert.Equal(buyer.hand.position, fruit.position);
        Assert.True(buyer.GetComponent<Animator>().enabled && buyer.GetComponent<Animator>().GetBool("go"));
        // 23 more frames reach 2.875 seconds after the buying frame and the buyer must still be
        // there; the 24th reaches 3 seconds and must remove it.
        for (int frame = 1; frame < 24; frame++)
            Engine.Frame(Market.Frame);
        Assert.Contains(buyer, Market.Customers("Apple"));
        Engine.Frame(Market.Frame);
        Assert.DoesNotContain(buyer, Market.Customers("Apple"));
    }

    [Fact]
    public void StallByTag()
    {
        PlayUntil(() => Market.Stalls.Any(stall => Market.Customers(stall).Any(c => c.food)), Engine.Frame);
        foreach (var stall in Market.Stalls)
            Assert.Equal(5 - Market.Customers(stall).Sum(c => c.transform.childCount - 1), Market.Producer(stall).fruitsAvailable);
    }

    [Fact]
    public void StockDisplay()
    {
        Engine.Frame(Market.Frame);
        var prod = Market.Producer("Grapes");
        for (int stock = 0; stock <= 5; stock++)
        {
            prod.fruitsAvailable = stock;
            Engine.Frame(Market.Frame);
            Assert.Equal(stock, prod.fruits.Count(f => f.activeSelf));
        }
    }

    [Fact]
    public void RestockAddsOneFruitEach4SecondRoundUpTo5()
    {
        // With Apple's spawner inactive no customer buys, so each Market.Play(4), 32 frames, adds
        // one fruit: 2 becomes 3, 4, 5, then stays at 5.
        GameObject.Find("WaveSpawnerApple").SetActive(false);
        Market.Play(Market.Frame);
        var prod = Market.Producer("Apple");
        prod.fruitsAvailable = 2;
        var stock = new List<int>();
        for (int round = 0; round < 4; round++)
        {
            Market.Play(4);
            stock.Add(prod.fruitsAvailable);
        }
        Assert.Equal(new[] { 3, 4, 5, 5 }, stock);
    }

    [Fact]
    public void CameraStartsAtView6AndWraps()
    {
        Market.Play(Market.Frame);
        Assert.Equal(camera.camPos[6].position, camera.transform.position);
        // From view 6, next wraps to 0, prev from 0 wraps back to 6, and prev again gives 5.
        foreach (var (click, view) in new (Action, int)[] { (camera.N_CameraPos, 0), (camera.P_CameraPos, 6), (camera.P_CameraPos, 5) })
        {
            click();
            Assert.Equal(view, camera.pos);
            Assert.Equal(camera.camPos[view].position, camera.transform.position);
        }
    }

    [Fact]
    public void Quit()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        Assert.Equal("Salir", Capture(camera.Quit).Trim());
        Assert.True(quit);
    }

    [Fact]
    public void CustomersWalkTheirWaypointsChildrenInOrder()
    {
        var waypoints = GameObject.Find("WaypointsOrange").transform;
        var walked = new List<Transform>();
        Customer first = null;
        PlayUntil(() =>
        {
            first ??= Market.Customers("Orange").FirstOrDefault();
            // A target is recorded only when it changes, so the list holds each waypoint once in
            // the order reached, and it must be children 0 to 13.
            if (first != null && walked.LastOrDefault() != first.target)
                walked.Add(first.target);
            return first != null && first.food;
        }, Market.Play);
        Assert.Equal(Enumerable.Range(0, 14).Select(waypoints.GetChild), walked);
        Assert.True(Vector3.Distance(waypoints.GetChild(13).position, first.transform.position) <= 0.2f);
    }
}
