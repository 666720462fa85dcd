// Stand-in for EZ GUI's EZAnimator: the one object that times animations and panel transitions, on the engine's frame clock.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EZAnimator : MonoBehaviour
{
	class Job
	{
		public UIPanelBase owner;
		public float left;
		public System.Action done;
	}

	static EZAnimator instance;
	List<Job> jobs = new List<Job>();

	// Calls done after duration seconds (unscaled), in a later Update; a new job of the same owner replaces its pending one.
	// The runner is made on first use and again after Engine.Reset.
	public static void Run(UIPanelBase owner, float duration, System.Action done)
	{
		if (instance == null || !Engine.AllObjects().Contains(instance.gameObject))
		{
			instance = new GameObject("EZAnimator").AddComponent<EZAnimator>();
			DontDestroyOnLoad(instance.gameObject);
		}
		Stop(owner);
		instance.jobs.Add(new Job { owner = owner, left = duration, done = done });
	}

	public static void Stop(UIPanelBase owner)
	{
		if (instance != null)
			instance.jobs.RemoveAll(j => j.owner == owner);
	}

	void Update()
	{
		foreach (Job j in jobs.ToArray())
		{
			if (!jobs.Contains(j))
				continue;
			bool gone = j.owner == null; // a destroyed panel drops its job
			if (!gone && (j.left -= Engine.frameTime) > 0f)
				continue;
			jobs.Remove(j);
			if (!gone)
				j.done();
		}
	}
}
