/*
 * Holds game-wide tuning values as instance fields of a lazily created singleton, so code reads
 * and changes them through Const.Instance and every caller sees the same values.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 全局静态常量参数
/// </summary>
public class Const : Singleton<Const>
{
    /// <summary>
    /// 游戏模式ID
    /// </summary>
    public string modeId = "jdts";

    /// <summary>
    /// 赛车极限速度 /
    /// </summary>
    public int CarMaxSpeed = 80;

    /// <summary>
    /// 最大获得利润1个月
    /// </summary>
    public float maxMoney =19.2f;
    
    /// <summary>
    /// A List keeps order and duplicates, so each repeated name stays a separate entry.
    /// </summary>
    public List<string> AdList = new List<string>(){
        "banner",
        "settlement","settlement","settlement",
        "plus","revive",
        "skin_shop","skin_key","skin_key","skin_key",
        "hongbao"
    };
    
    /// <summary>
    /// Singleton.Instance calls this once, right after construction, so anything added here runs
    /// before the first caller gets the object.
    /// </summary>
    protected override void Init()
    {
    }

    protected override void UnInit()
    {
    }
}
