/*
 * Adds each frame's delta time to Time while Running, which starts true; Time can be set to reset
 * or preload it.
 */
using UnityEngine;

public class TimerByUpdate : MonoBehaviour {

	float m_time;
    public float Time{ get { return m_time;} set{m_time=value;} }

	bool m_running = true;
    public bool Running { get { return m_running; } set { m_running = value; } }
	
	// Update is called once per frame
	void Update () {

        if (m_running)
		    m_time += UnityEngine.Time.deltaTime;

	}

}
