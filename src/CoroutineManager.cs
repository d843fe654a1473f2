/*
 * Runs enumerators as coroutines of one hidden MonoBehaviour, made on first use. Each TaskState
 * wraps one enumerator: Start runs it, Pause and Unpause hold it between steps, Stop ends it, and
 * Finished reports the end, with manual true when Stop ended it.
 */
using System.Collections;
using UnityEngine;

public class CoroutineManager : MonoBehaviour
{
    static CoroutineManager runner;

    public static TaskState CreateTask(IEnumerator _coroutine)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("CoroutineManager");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<CoroutineManager>();
        }
        return new TaskState(_coroutine);
    }

    public class TaskState
    {
        public delegate void FinishedHandler(bool manual);
        public event FinishedHandler Finished;

        IEnumerator coroutine;
        bool running;
        bool paused;
        bool stopped;

        public bool Running
        {
            get { return running; }
        }

        public bool Paused
        {
            get { return paused; }
        }

        public TaskState(IEnumerator _coroutine)
        {
            coroutine = _coroutine;
        }

        public void Start()
        {
            running = true;
            runner.StartCoroutine(Wrapper());
        }

        /// <summary>
        /// The enumerator is not stepped again; Finished runs when the wrapper next resumes.
        /// </summary>
        public void Stop()
        {
            stopped = true;
            running = false;
        }

        public void Pause()
        {
            paused = true;
        }

        public void Unpause()
        {
            paused = false;
        }

        IEnumerator Wrapper()
        {
            while (running)
            {
                if (paused)
                {
                    yield return null;
                }
                else if (coroutine.MoveNext())
                {
                    yield return coroutine.Current;
                }
                else
                {
                    running = false;
                }
            }
            FinishedHandler handler = Finished;
            if (handler != null)
                handler(stopped);
        }
    }
}
