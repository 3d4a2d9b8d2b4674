/*
 * Tracks which waypoint slots are taken, with 0 for free and 1 for taken, and spawns a customer
 * whenever slot 0 is free.
 */
using UnityEngine;

public class WaveSpawner : MonoBehaviour
{
    public Transform customer;
    public Transform spawner;

    public Waypoints wp;

    public int[] isThisNodeFree;
    public Transform[] waypoints;

    private void Start()
    {
        waypoints = wp.waypoints;
        // The last slot is not reset.
        for(int i= 0; i < isThisNodeFree.Length - 1; i++)
        {
            isThisNodeFree[i] = 0;
            Debug.Log("Slot: " + i + " empty.");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(isThisNodeFree[0] == 0)
        {
            SpawnCustomer();
        }
    }

    public void ChangeWaypoints(int i)
    {
        Debug.Log("Hola");
        isThisNodeFree[i] = 0;

        // This is the same bound as in Customer.Update, which keeps i + 1 in range.
        if (i <= isThisNodeFree.Length - 4)
        {
            isThisNodeFree[i + 1] = 1;
        }

    }

    void SpawnCustomer()
    {
        Transform tCustomer = Instantiate(customer, spawner.position, spawner.rotation);
    }
}
