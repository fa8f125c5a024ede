/*
 * An exit that counts lemmings down from lemmingsRequired and shows the remaining number in
 * world-space text. A lemming is counted when it enters the trigger, has not already reached a
 * goal and is not through the ground plane. It is reported through GoalReached with true only
 * while the counter is still positive. At zero the goal plays its close animation and, one second
 * later, stops accepting lemmings.
 */
using UnityEngine;
using TMPro;

public class Goal : MonoBehaviour
{
    public int lemmingsRequired;
    public int lemmingsLeft;
    public TextMeshPro textGoalCounter;
    public bool closed = false;
    public bool closing = false;

    void Awake()
    {
        lemmingsLeft = lemmingsRequired;

        UpdateCounter();
    }
	
	void Update ()
    {
        if(closed)
        {
        }
    }

    void UpdateCounter()
    {
        textGoalCounter.text = "" + lemmingsLeft;
    }

    public void GoalClosed()
    {
        closed = true;
    }

    void CloseGoal()
    {
        // This guard keeps repeated calls from restarting the animation and timer.
        if(closing)
            return;

        closing = true;

        Invoke("GoalClosed", 1f);
        GetComponent<Animator>().Play("GoalClose");
    }

    void OnTriggerEnter(Collider other)
    {
        if(closed)
            return;
        
        if(other.gameObject.tag == "Lemming")
        {
            Lemming lemming = other.gameObject.GetComponent<Lemming>();
            if(lemming != null && lemming.reachedGoal == false && lemming.isThroughGroundPlane == false)
            {
                // With 2 left, the first two arrivals pass true and any later ones, until the goal
                // is closed, pass false.
                lemming.GoalReached((lemmingsLeft > 0));

                lemmingsLeft--;

                if(lemmingsLeft < 0)
                {
                    lemmingsLeft = 0;
                }

                if(lemmingsLeft == 0)
                {
                    CloseGoal();
                }

                UpdateCounter();
            }
        }
    }
}
