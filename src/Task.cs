/*
 * Task wraps a CoroutineManager.TaskState created from an enumerator. It forwards start, stop,
 * pause and unpause to that state and re-raises its Finished event with the manual flag. The
 * constructor starts the coroutine unless autoStart is false.
 */
using UnityEngine;
using System.Collections;

public class Task {
	private CoroutineManager.TaskState task;
	
	public bool Running {
		get { return task.Running ; }
	}
	
	public bool Paused {
		get { return task.Paused; }
	}



	public delegate void FinishedHandler(bool manual);
	public event FinishedHandler Finished;
	public Task(IEnumerator c, bool autoStart = true)
    {
		this.task = CoroutineManager.CreateTask(c);
		this.task.Finished	+= TaskFinished;
		if (autoStart)
		{
			Start();
		}
	}
	public void Start()
	{
		task.Start();
	}
	
	public void Stop()
	{
		task.Stop();
	}
	
	public void Pause()
	{
		task.Pause();
	}
	
	public void Unpause()
	{
		task.Unpause();
	}
	
	private void TaskFinished(bool manual) 
	{
        FinishedHandler handler = Finished;
        if (handler != null)
            handler(manual);
    }
}
