/*
 * Lets plain classes run coroutines. MakeCoroutine creates the shared hidden object on first use
 * and queues an action that starts the coroutine. That object's Update drains the whole queue each
 * frame, and the object survives scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace AdMediator
{
	public class CoroutineCreator : MonoBehaviour
	{
	    private static CoroutineCreator instance = null;
	    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

	    public static CoroutineCreator Instance
	    {
	        get
	        {
	            if (instance == null)
	            {
	                GameObject obj = new GameObject();
	                obj.name = "CoroutineCreator";
	                instance = obj.AddComponent<CoroutineCreator>();
	            }

	            return instance;
	        }
	    }
	    
	    void Awake()
	    {
	        DontDestroyOnLoad(gameObject);
	    }
	    
	    public void Update()
	    {
			// Actions queued while the queue is draining still run in this same frame.
			while (ExecuteOnMainThread.Count > 0)
			{
				ExecuteOnMainThread.Dequeue().Invoke();
			}        
	    }
	    
	    public static void MakeCoroutine(IEnumerator coroutine)
	    {
	        if (Instance)
	        {
	            ExecuteOnMainThread.Enqueue(() => Instance.StartCoroutine(coroutine));
	        }
	    }
	}
}
