/*
 * Runs callbacks after a delay in seconds, counted down every frame. The constructor hooks
 * __Update into MainManager's update event, so it only ticks if MainManager.Init has already
 * created its update dictionary. DelayCall returns the stored strDelay as a handle that
 * RemoveAllDelay can cancel. __Update runs expired callbacks and then drops them, and RemoveAtAll
 * discards everything pending.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
//延迟调用

namespace proEscapeMasters
{
public class DelayHandle
{
    /// <summary>
    /// Pending delays. When several expire in the same frame, their callbacks run in the order they
    /// were added.
    /// </summary>
    private List<strDelay> m_list;
    private List<strDelay> m_listDelete;//需要移除的
    #region 对外函数
    public DelayHandle()
    {
        __Init();
    }
    public void RemoveAtAll()
    {
        __RemoveAtAll();
    }
    #endregion
    public strDelay DelayCall(float time,System.Action callback)
    {
        return __DelayCall(time, callback);
    }
    public void RemoveAllDelay(strDelay data)
    {
        __RemoveAllDelay(data);
    }
    #region 私有函数段
    //初始化函数
    private void __Init()
    {
        m_list = new List<strDelay>();
        MainManager.Instance.RegisterUpdate(__Update);//每帧更新
    }
    private void __Update()
    {
        // Fired entries are collected and removed by reference after the loop, so a callback
        // that cancels other delays or clears the list cannot make them remove the wrong entry.
        for (int i = 0; i < m_list.Count; i++)
        {
            // A delay added by a callback goes to the end of m_list and is reached later in this
            // same pass, so DelayCall(0, ...) made inside a callback fires in the same frame.
            if (m_list[i] != null)
            {
                // Time.deltaTime is scaled time. A 1 second delay at 24 frames per second reaches
                // zero after about 24 frames, and while Time.timeScale is 0 nothing counts down.
                m_list[i].delayTime -= Time.deltaTime;
                if (m_list[i].delayTime <= 0)
                {
                    if (m_list[i].callback != null)
                    {
                        strDelay fired = m_list[i];
                        if (m_listDelete == null)
                        {
                            m_listDelete = new List<strDelay>();
                        }
                        m_listDelete.Add(fired);
                        fired.callback();//执行
                    }
                }
            }
        }
        if (m_listDelete != null)
        {
            for (int i = m_listDelete.Count - 1; i >= 0; i--)
            {
                m_list.Remove(m_listDelete[i]);
                if (i == 0)
                {
                    m_listDelete = null;
                }
            }
        }
    }
    private void __RemoveAtAll()
    {
        m_list = new List<strDelay>();
        m_listDelete = new List<strDelay>();
    }
    private strDelay __DelayCall(float time, System.Action callback)
    {
        if (m_list == null)
        {
            m_list = new List<strDelay>();
        }

        strDelay temp = new strDelay();
        temp.delayTime = time;
        temp.callback = callback;
        m_list.Add(temp);

        return temp;
    }
    private void __RemoveAllDelay(strDelay data)
    {
        if (m_list.Contains(data))
        {
            m_list.Remove(data);
        }
    }
    #endregion
}

#region 内部类
public class strDelay
{
    public float delayTime;
    public System.Action callback;
}
#endregion
}
