/*
 * Spawns effect prefabs from the Resources Effect folder and keeps each spawned object in a list,
 * so effects can be destroyed one at a time or all together. Init must run before ShowEffect,
 * because it creates that list. SetCom supplies the MainMono whose effect group is the default
 * parent. A positive lifeSeconds schedules removal through MainManager.DelayCall.
 */
using System.Collections.Generic;
using UnityEngine;

namespace proEscapeMasters
{
public class EffectHandle
{
    #region 变量

    private MainMono Com;
    private List<GameObject> m_listObj;

    #endregion

    #region 对外函数
    public GameObject ShowEffect(string name,Vector3 pos,Vector3 rota,float lifeSeconds,Transform parent)
    {
       return __ShowEffect(name, pos, rota, lifeSeconds,parent);
    }
    public void HideEffect(GameObject obj)
    {
        RemoveMySelf(obj);
    }
    public void SetCom(MainMono com)
    {
        Com = com;
    }
    public void Init()
    {
        __Init();
    }
    public void RemoveAtAll()
    {
        __RemoveAtAll();
    }

    #endregion

    #region 私有函数

    private GameObject __ShowEffect(string name,Vector3 pos,Vector3 rota,float lifeSeconds,Transform parent)
    {
        if (parent == null)
        {
            parent = Com.m_tranEffectGroup;
        }
        Object temp=Resources.Load("Effect/"+name);
        GameObject gaObj = Object.Instantiate(temp, pos,Quaternion.Euler(rota), parent) as GameObject;
        // The world placement from Instantiate is overridden here, so pos and rota end up local to
        // parent. For example, pos (0,1,0) under an unrotated, unscaled parent at (5,0,0) lands at
        // (5,1,0) in the world.
        gaObj.transform.SetParent(parent);
        gaObj.transform.localPosition = pos;
        gaObj.transform.localRotation = Quaternion.Euler(rota);
        m_listObj.Add(gaObj);
        if (lifeSeconds > 0)
        {
            MainManager.Instance.DelayCall(lifeSeconds, () =>
            {
                RemoveMySelf(gaObj);
            });
        }     
        return gaObj;
    }
    /// <summary>
    /// 删除自己
    /// </summary>
    private void RemoveMySelf(GameObject obj)
    {
        m_listObj.Remove(obj);
        GameObject.Destroy(obj);
        obj = null;
    }
    /// <summary>
    /// 初始化
    /// </summary>
    private void __Init()
    {
        m_listObj = new List<GameObject>();
    }
    /// <summary>
    /// 移除所有的特效
    /// </summary>
    private void __RemoveAtAll()
    {
        if (m_listObj != null && m_listObj.Count>0)
        {
            // Walks backwards because RemoveMySelf removes from this same list. Destroyed objects
            // compare equal to null in Unity and are skipped.
            for (int i = m_listObj.Count - 1; i >= 0; i--)
            {
                if(m_listObj[i] != null)
                {
                    RemoveMySelf(m_listObj[i]);
                }
            }
        }
        m_listObj = new List<GameObject>();
    }
    #endregion
}
}
