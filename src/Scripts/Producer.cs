/*
 * Keeps a fruit stock from 0 to 5 and shows it each frame by activating that many of the five
 * fruits objects, first to last. Customers take stock by lowering fruitsAvailable, and AddFruit
 * raises it. While stock is below 5, Move pulses the animator's goStack flag on a 4-second timer.
 */
using UnityEngine;

public class Producer : MonoBehaviour
{
    public GameObject[] fruits;
    public Animator anim;

    public int fruitsAvailable;
    public int speed;
    public Transform hand;

    public float timer = 4f;
    public bool playOnce = true;

    // Start is called before the first frame update
    void Start()
    {
        // Stock starts full, overriding any value set in the inspector.
        fruitsAvailable = 5;

        anim = GetComponent<Animator>();
        anim.SetBool("goStack", false);
    }

    // Update is called once per frame
    void Update()
    {
        // At 5 or more the timer stops where it is.
        if (fruitsAvailable < 5)
        {
            Move();
        }

        // For example, 3 activates fruits 0–2 and hides 3 and 4. Values outside 0–5 leave the
        // display unchanged.
        switch (fruitsAvailable)
        {
            case 0:
                fruits[0].SetActive(false);
                fruits[1].SetActive(false);
                fruits[2].SetActive(false);
                fruits[3].SetActive(false);
                fruits[4].SetActive(false);
                break;
            case 1:
                fruits[0].SetActive(true);
                fruits[1].SetActive(false);
                fruits[2].SetActive(false);
                fruits[3].SetActive(false);
                fruits[4].SetActive(false);
                break;
            case 2:
                fruits[0].SetActive(true);
                fruits[1].SetActive(true);
                fruits[2].SetActive(false);
                fruits[3].SetActive(false);
                fruits[4].SetActive(false);
                break;
            case 3:
                fruits[0].SetActive(true);
                fruits[1].SetActive(true);
                fruits[2].SetActive(true);
                fruits[3].SetActive(false);
                fruits[4].SetActive(false);
                break;
            case 4:
                fruits[0].SetActive(true);
                fruits[1].SetActive(true);
                fruits[2].SetActive(true);
                fruits[3].SetActive(true);
                fruits[4].SetActive(false);
                break;
            case 5:
                fruits[0].SetActive(true);
                fruits[1].SetActive(true);
                fruits[2].SetActive(true);
                fruits[3].SetActive(true);
                fruits[4].SetActive(true);
                break;
        }
    }

    void Move()
    {
        if (playOnce == true)
        {
            playOnce = false;
            anim.SetBool("goStack", true);
        }

        // When the 4 seconds run out, goStack is cleared and playOnce is reset, so the next frame
        // sets it again. The flag therefore drops for one frame in each cycle.
        timer -= Time.deltaTime;
        if(timer <= 0)
        {
            timer = 4f;
            playOnce = true;
            anim.SetBool("goStack", false);
        }
    }

    public void AddFruit()
    {
        // There is no upper cap, and above 5 neither the display nor Move reacts.
        fruitsAvailable += 1;
    }
}
