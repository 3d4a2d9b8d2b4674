/*
 * Moves one customer along a spawner's waypoint path, one slot at a time, and then takes a fruit
 * from the matching producer. Awake picks the producer and spawner by tag, and Start claims slot
 * 0. Update advances the index after each arrival. It moves only while the next slot in the
 * spawner's shared isThisNodeFree array is 0, or, from index 13, while the producer has stock.
 */
using System.Collections;
using UnityEngine;

public class Customer : MonoBehaviour
{
    private Animator anim;
    public GameObject[] fruits;
    public Transform hand;

    private bool reach;
    public bool sleep;
    public bool food;
    public static Transform[] waypoints;
    public float speed;
    public Transform target;
    public int wavepointIndex;

    public WaveSpawner ws;
    private Producer prod;

    private void Awake()
    {
        // A tag other than these four leaves prod and ws null, so Start's use of ws throws.
        switch (gameObject.tag)
        {
            case "WSApple":
                prod = GameObject.Find("Prod_Apple").GetComponent<Producer>();
                ws = GameObject.Find("WaveSpawnerApple").GetComponent<WaveSpawner>();
                break;
            case "WSOrange":
                prod = GameObject.Find("Prod_Orange").GetComponent<Producer>();
                ws = GameObject.Find("WaveSpawnerOrange").GetComponent<WaveSpawner>();
                break;
            case "WSGrapes":
                prod = GameObject.Find("Prod_Grapes").GetComponent<Producer>();
                ws = GameObject.Find("WaveSpawnerGrapes").GetComponent<WaveSpawner>();
                break;
            case "WSWatermelon":
                prod = GameObject.Find("Prod_Watermelon").GetComponent<Producer>();
                ws = GameObject.Find("WaveSpawnerWatermelon").GetComponent<WaveSpawner>();
                break;
        }

        anim = GetComponent<Animator>();
    }
    // Start is called before the first frame update
    void Start()
    {
        target = ws.waypoints[0];
        wavepointIndex = 0;
        // Marking slot 0 taken stops WaveSpawner.Update from spawning another customer until this
        // one moves on.
        ws.isThisNodeFree[wavepointIndex] = 1;
        reach = false;

        anim.SetBool("go", false);
        anim.enabled = false;

        
    }

    // Update is called once per frame
    void Update()
    {
        // Set by the pause coroutine. The current slot is freed and the next one claimed before
        // the index moves on.
        if (reach == true)
        {
            reach = false;
            UnlockActualWaypoint();

            wavepointIndex += 1;
            Debug.Log("LLegue al punto: " + wavepointIndex);
        }

        // This is the same Length - 4 bound as in ChangeWaypoints, so wavepointIndex + 1 stays
        // inside the array.
        if (wavepointIndex <= ws.isThisNodeFree.Length - 4)
        {
            if (ws.isThisNodeFree[wavepointIndex + 1] == 0)
            {
                if (wavepointIndex <= 13)
                    MoveToTarget();
            }
            
        }
        // From index 13 on, the customer moves only while the producer has stock, so with 0 stock
        // it waits in place.
        if (prod.fruitsAvailable > 0)
        {
            if(wavepointIndex >= 13)
                MoveToTarget();
        }
    }

    private void MoveToTarget()
    {
        if (sleep == false)
        {
            Vector3 dir = target.position - transform.position;
            transform.Translate(dir.normalized * speed * Time.deltaTime, Space.World);

            Quaternion lookRotation = Quaternion.LookRotation(dir);

            // Starting the coroutine sets sleep, so later frames skip movement until the pause
            // ends.
            if (Vector3.Distance(transform.position, target.position) <= 0.2f)
            {
                StartCoroutine(WaitForNewWaypoint());
            }

            Debug.Log(wavepointIndex);

        }

    }

    IEnumerator WaitForNewWaypoint()
    {
        sleep = true;
        // The integer overload of Random.Range excludes the maximum, so the pause is 0 or 1
        // seconds.
        var random = Random.Range(0, 2);
        yield return new WaitForSeconds(random);
        // This runs before reach is set, so it reads the index that Update has not yet advanced.
        GetNextWaypoint();
        reach = true;
        sleep = false;
    }

    private void UnlockActualWaypoint()
    {
        ws.ChangeWaypoints(wavepointIndex);
    }

    private void LockEndWaypoint()
    {
        ws.isThisNodeFree[13] = 1;
        ws.isThisNodeFree[14] = 1;
        ws.isThisNodeFree[15] = 1;
    }

    private void UnlockEndWaypoint()
    {
        ws.isThisNodeFree[13] = 0;
        ws.isThisNodeFree[14] = 0;
        ws.isThisNodeFree[15] = 0;
    }

    private void GetNextWaypoint()
    {
        // An index of 16 or more removes the customer, and 14 or 15 is the purchase stop.
        if (wavepointIndex >= 16)
        {
            Destroy(gameObject);
        }
        else if (wavepointIndex >= 14 )
        {
            Debug.Log("Cliente llego a la tienda de manzanas.");
            food = true;
            LockEndWaypoint();
            TakeFruit();
            MoveToTarget();
        }
        else
        {
            target = ws.waypoints[wavepointIndex];
        }
    }

    private void ReleaseWaypoints()
    {
        for(int i= 12; i < 15 ; i++)
        {
            ws.isThisNodeFree[i] = 0;
        }
    }

    /// <summary>
    /// With no stock, nothing happens and slots 13–15 stay locked. With stock, one unit is removed,
    /// the fruit is parented to the customer, the slots are freed and the customer is destroyed 3
    /// seconds later.
    /// </summary>
    void TakeFruit()
    {
        if (prod.fruitsAvailable > 0)
        {
            prod.fruitsAvailable -= 1;

            GameObject tFruit = Instantiate(fruits[0], hand.transform.position, hand.transform.rotation);
            tFruit.transform.SetParent(transform);

            anim.enabled = true;
            anim.SetBool("go", true);

            UnlockEndWaypoint();
            Kill();
        }
    }

    private void Kill()
    {
        Destroy(gameObject, 3f);
    }
}
