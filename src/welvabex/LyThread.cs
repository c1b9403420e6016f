/*
 * Lets other threads, such as native callbacks, hand actions to Unity's main thread. init records
 * the calling thread as the main thread and creates a hidden, persistent GameObject whose
 * coroutine waits until the queue has work and then runs it. post runs an action at once when
 * called on the recorded main thread, and otherwise queues it under a mutex. init must run first;
 * without the helper object, nothing drains the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace welvabex
{
    public class LyThread
    {
        public static void init()
        {
            MainThreadDispatcher.init();
        }

        public static void post(Action action)
        {
            MainThreadDispatcher.sendMessage(action);
        }


        // 将Android平台的主线程任务同步到游戏主线程
        internal static class MainThreadDispatcher
        {
            /// <summary>
            /// 保存主线程需要执行的消息队列
            /// </summary>
            public static List<Action> msgQueue = new List<Action>();
            /// <summary>
            /// 用于访问msgQueue互斥锁
            /// </summary>
            private static Mutex queueMutex = new Mutex();
            /// <summary>
            /// 分配器挂接GameObject
            /// </summary>
            private static MainThreadDispatchHelper dispatchHelper = null;
            private static System.Threading.Thread mainThread = null;


            public static void init()
            {
                if (mainThread == null)
                {
                    var currentThread = Thread.CurrentThread;
                    // The current thread counts as main only if it is not MTA, has a managed id of
                    // 1 or lower, and is not a pool thread. Otherwise mainThread stays null and
                    // sendMessage queues every action, even those sent from the main thread.
                    if (currentThread.GetApartmentState() != ApartmentState.MTA &&
                        currentThread.ManagedThreadId <= 1 &&
                        !currentThread.IsThreadPoolThread)
                    {
                        mainThread = currentThread;
                    }
                    else
                    {
                        Debug.Log("Trying to Init a WorkerThread as the MainThread! ");
                    }
                }
                // The helper is created once and reused by repeated init calls; DontDestroyOnLoad
                // keeps it across scene loads.
                if (!dispatchHelper)
                {
                    createHelperGameObject();
                }
            }

            static void createHelperGameObject()
            {
                GameObject gameObject = new GameObject("MainThreadDispatchHelper");
                dispatchHelper = gameObject.AddComponent<MainThreadDispatchHelper>();
                dispatchHelper.hideFlags = gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
                GameObject.DontDestroyOnLoad(gameObject);
            }

            public static void dispatchMessage()
            {
                // The queue is swapped for a new list under the lock and run outside it, so
                // senders are not blocked while actions run, and anything queued meanwhile waits
                // for the next pass.
                if (msgQueue != null && msgQueue.Count > 0)
                {
                    queueMutex.WaitOne();
                    var tmpQueue = msgQueue;
                    msgQueue = new List<Action>();
                    queueMutex.ReleaseMutex();
                    foreach (var r in tmpQueue)
                    {
                        // 单个任务出错不影响其余任务和分发协程
                        try
                        {
                            r();
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e);
                        }
                    }
                }
            }

            public static bool allowDispatch()
            {
                var hasQue = false;
                queueMutex.WaitOne();
                if (msgQueue.Count > 0)
                {
                    hasQue = true;
                }
                queueMutex.ReleaseMutex();
                return hasQue;
            }

            public static void sendMessage(Action action)
            {
                // On the main thread the action runs right away, before post returns, rather than
                // on a later frame.
                if (Thread.CurrentThread == mainThread)
                {
                    action();
                    return;
                }
                queueMutex.WaitOne();
                msgQueue.Add(action);
                queueMutex.ReleaseMutex();
            }
        }

        internal class MainThreadDispatchHelper : MonoBehaviour
        {
            Coroutine coroutine;

            private void Awake()
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
                // The coroutine runs on the main thread; WaitUntil checks allowDispatch each
                // frame, and dispatch happens once it returns true.
                coroutine = StartCoroutine(ThreadDispatch());
            }

            IEnumerator ThreadDispatch()
            {
                while (true)
                {
                    yield return new WaitUntil(MainThreadDispatcher.allowDispatch);
                    MainThreadDispatcher.dispatchMessage();
                }
            }

            private void OnDestroy()
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }
        }
    }
}
