/*
 * Switches the camera between seven preset poses from camPos, starting at index 6. P_CameraPos and
 * N_CameraPos step the index down or up with wraparound, then copy that pose's position and
 * rotation. Quit ends the application.
 */
using UnityEngine;

public class MoveCamera : MonoBehaviour
{
    public Transform[] camPos;
    /// <summary>
    /// camPos needs at least seven entries, because every index from 0 to 6 can be reached.
    /// </summary>
    public int pos = 6;

    private void Start()
    {
        this.transform.position = camPos[pos].position;
        this.transform.rotation = camPos[pos].rotation;
    }

    public void P_CameraPos()
    {
        // Wraps below zero, so from 0 the index goes to 6.
        if (pos == 0)
        {
            pos = 6;
        }
        else
        {
            pos -= 1;
            
        }

        ChangeCamPosition();
    }

    public void N_CameraPos()
    {
        // Wraps past the end, so from 6 the index goes back to 0.
        if (pos == 6)
        {
            pos = 0;
        }
        else
        {
            pos += 1;
            
        }

        ChangeCamPosition();
    }

    public void Quit()
    {
        // Application.Quit has no effect in the Unity editor, so there only the log line shows.
        Application.Quit();
        Debug.Log("Salir");
    }

    void ChangeCamPosition()
    {
        // Only 0–6 have cases, so any other pos set from outside leaves the camera where it is.
        switch (pos)
        {
            case 0:
                this.transform.position = camPos[0].position;
                this.transform.rotation = camPos[0].rotation;
                break;
            case 1:
                this.transform.position = camPos[1].position;
                this.transform.rotation = camPos[1].rotation;
                break;
            case 2:
                this.transform.position = camPos[2].position;
                this.transform.rotation = camPos[2].rotation;
                break;
            case 3:
                this.transform.position = camPos[3].position;
                this.transform.rotation = camPos[3].rotation;
                break;
            case 4:
                this.transform.position = camPos[4].position;
                this.transform.rotation = camPos[4].rotation;
                break;
            case 5:
                this.transform.position = camPos[5].position;
                this.transform.rotation = camPos[5].rotation;
                break;
            case 6:
                this.transform.position = camPos[6].position;
                this.transform.rotation = camPos[6].rotation;
                break;
        }
    }
}
