/*
 * Lazily creates one T for each closed generic type on the first Instance access, under a lock, so
 * concurrent first calls build and Init it only once. Dispose runs UnInit but leaves _instance
 * set, so later Instance calls return that same object without running Init again.
 */
using UnityEngine;

public abstract class Singleton<T> where T:Singleton<T>, new()
{
    private static T _instance = default(T);

    private static object _sysLock = new object();
    public static T Instance
    {
        get
        {
            lock (_sysLock) //保证线程同步《调用时加锁》
            {
                if (_instance == null)
                {
                    _instance = new T();
                    // Init runs inside the lock, so another thread cannot get the instance before
                    // Init finishes.
                    _instance.Init();
                }

                return _instance;
            }
        }
    }
    
    protected abstract void Init();
    protected abstract void UnInit();

    public virtual void Dispose()
    {
        this.UnInit();
    }
}
