/*
 * Builds one SinglePlayerHandle per child of a given transform and coordinates them as a group. It
 * passes level events (water, fans, attacks, doors, bombs, skins) on to each player. Once Init
 * registers __Update with MainManager, every frame lets each later player check each earlier one
 * through WaitHelp and then updates them. Every 0.1 seconds it reorders the shared list so that
 * the player nearest the furthest reached path point leads and each other player follows the one
 * before it. It also keeps the camera on the foremost player that is able to move. Index 0 of the
 * list is the leader in SetTarget, SetSecondPlayer and Resurgence, and RemoveAtAll nulls the list
 * and unregisters the update.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;


    /// <summary>
    /// 角色管理类
    /// </summary>
namespace proEscapeMasters
{
    public class PlayerHandle
    {
        private MainMono Com; //脚本本体，用来实现协程
        /// <summary>
        /// The order is meaningful and is rebuilt by __CheckFirst. Players able to move are sorted
        /// first and the others are appended after them.
        /// </summary>
        private List<SinglePlayerHandle> m_listPlayer;//多个角色的列表  每一个角色是一个类
        /// <summary>
        /// Set by __SetTarget and indexed with player path indices in __CheckFirst and
        /// __Resurgence. __CheckFirst reads it once any player reports a path index of 0 or more,
        /// so SetTarget is expected to run before then.
        /// </summary>
        private List<SavePath> listPath;//角色和共享的路径

        /// <summary>
        /// Accumulates Time.deltaTime. It is reset to 0 each time it passes 0.1 seconds.
        /// </summary>
        private float m_flCheckFirstTime;//检测领队时间
        private float m_flCheckCameraTime;//检测摄像机时间


        /// <summary>
        /// Stored one higher than the saved "ClothesCur" value and used as the number in the skin
        /// texture path.
        /// </summary>
        private int m_intCurClothesIndex;//当前衣服的索引
        private int m_intCurHeadIndex;//当前头部的索引
        private Vector3 m_v3LastCameraTargetPos;//给摄像机的值


        public void SetCom(MainMono com)
        {
            Com = com;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="tran"></param>
        public void Init(Transform tran)
        {
            __Init(tran);
        }
        /// <summary>
        /// 清除所有的角色
        /// </summary>
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        /// <summary>
        /// 角色前进的路径
        /// </summary>
        /// <param name="list"></param>
        public void SetTarget(List<SavePath> list)
        {
            __SetTarget(list);
        }
        /// <summary>
        /// 水池 射线检测水
        /// </summary>
        /// <param name="tran">水的位置</param>
        /// <param name="enter">进入还是出去</param>
        public void WaterPosCheck(Transform tran, bool enter)
        {
            __WaterPosCheck(tran, enter);
        }
        /// <summary>
        /// 水池口 射线检测水
        /// </summary>
        /// <param name="tran">水的位置</param>
        /// <param name="enter">进入还是出去</param>
        public void WaterPosCheckUp(Transform tran, bool enter)
        {
            __WaterPosCheckUp(tran, enter);
        }
        /// <summary>
        /// 风车力风叶力
        /// </summary>
        /// <param name="tran">风叶</param>
        /// <param name="play">发动的角色</param>
        /// <param name="bo">是否启动</param>
        public void FanPosCheck(Transform tran, Transform play, bool bo, float Fouce)
        {
            __FanPosCheck(tran, play, bo, Fouce);
        }
        /// <summary>
        /// 攻击角色 (需要给角色的pos来进行冒号的判断,防止伤害自己，所以传入player)
        /// </summary>
        /// <param name="play">需要寻找的攻击角色</param>
        public void AttackPlayer(Transform play, int ack)
        {
            __AttackPlayer(play, ack);
        }
        /// <summary>
        /// 设置角色的皮肤
        /// </summary>
        /// <param name="tex"></param>
        public void SetSkin(Texture tex)
        {
            __SetSkin(tex);
        }
        /// <summary>
        /// 读取皮肤的数据
        /// </summary>
        public void ReadClothes()
        {
            __ReadClothes();
        }
        /// <summary>
        /// 读取头饰的数据
        /// </summary>
        public void ReadHead()
        {
            __ReadHead();
        }
        /// <summary>
        /// 角色复活
        /// </summary>
        public void Resurgence()
        {
            __Resurgence();
        }
        public void CheckWin()
        {
            __CheckWin();
        }
        /// <summary>
        /// 给角色设置动作
        /// </summary>
        /// <param name="state"></param>
        public void SetAllPlayerState(PlayerStatic state)
        {
            __SetAllPlayerState(state);
        }
        /// <summary>
        /// 进人的方法
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="id"></param>
        public void EnterDoor(Vector3 pos, int id)
        {
            __EnterDoor(pos, id);
        }
        public void CheckFirst()
        {
            __CheckFirst();
        }
        public void EnterBomb(SinglePlayerHandle play)
        {
            __EnterBomb( play);
        }
        public void SetSecondPlayer(SinglePlayerHandle play)
        {
            __SetSecondPlayer(play);
        }


        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="trans"></param>
        private void __Init(Transform trans)
        {
            // A missing transform leaves m_listPlayer null. Every list-guarded method then does
            // nothing, and no update is registered.
            if (trans)
            {
                //如果這個角色存在,就初始化這個角色
                m_listPlayer = new List<SinglePlayerHandle>();
                // Each direct child becomes one player in hierarchy order, so the first child
                // leads until the first __CheckFirst reorders the list.
                foreach (Transform tran in trans)//foreach用来循环有多少个角色
                {
                    SinglePlayerHandle player = new SinglePlayerHandle();
                    player.Init(tran);
                    m_listPlayer.Add(player);
                }
                //注册刷新方法
                MainManager.Instance.RegisterUpdate(__Update);
                // Skins are read after the list is filled, because both readers loop over
                // m_listPlayer.
                __ReadClothes();
                __ReadHead();
            }
        }



        /// <summary>
        /// 读取皮肤的数据
        /// </summary>
        private void __ReadClothes()
        {
            //读取存储的clothesCur的值
            m_intCurClothesIndex = PlayerPrefs.GetInt("ClothesCur") + 1;
            //拼接路径,再设置皮肤
            Texture tex = MainManager.Instance.ResourcesLoadTexture("ClothesSkin/Role_0" + m_intCurClothesIndex + "_map");
            // PlayerPrefs.GetInt returns 0 for a missing key, which gives index 1 and the path
            // "ClothesSkin/Role_01_map". A saved 2 gives "Role_03_map". The "0" is literal text,
            // so index 10 would give "Role_010_map".
            __SetSkin(tex);
        }
        /// <summary>
        /// 读取头饰的数据
        /// </summary>
        private void __ReadHead()
        {
            // Same one-higher rule as clothes: a missing "HeadCur" key gives head index 1 for
            // every player.
            m_intCurHeadIndex = PlayerPrefs.GetInt("HeadCur") + 1;
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    m_listPlayer[i].SetHeadSkin(m_intCurHeadIndex);
                }
            }
        }
        /// <summary>
        /// 设置皮肤
        /// </summary>
        /// <param name="tex"></param>
        private void __SetSkin(Texture tex)
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    // The same texture is given to every player.
                    m_listPlayer[i].SetSkin(tex);
                }
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void __Update()
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                // For three players the calls run as WaitHelp(1 on 0), WaitHelp(2 on 0), Update 0,
                // WaitHelp(2 on 1), Update 1, Update 2. Each player therefore checks all players
                // before it before it updates itself.
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    if (i < m_listPlayer.Count - 1)//防止数组越界
                    {
                        for (int j = i + 1; j < m_listPlayer.Count; j++)//控制判断在第i个元素的后面
                        {
                            m_listPlayer[j].WaitHelp(m_listPlayer[i]);//等待的人会检测前面的角色的等待状态
                        }
                    }
                    m_listPlayer[i].Update();//循环每一个角色的刷新
                }
            }
            //每0.1秒检测一次
            m_flCheckFirstTime += Time.deltaTime;
            // The timer resets to 0 instead of subtracting 0.1. Uneven frame times therefore
            // stretch each interval slightly past 0.1 seconds.
            if (m_flCheckFirstTime > 0.1f)
            {
                //检查领队
                m_flCheckFirstTime = 0;
                __CheckFirst();
            }
            //摄像机一直跟随最前面的角色
            __GetFirstPosAndSetCamera();
        }
        /// <summary>
        /// 角色过门的移动物体
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="id"></param>
        void __EnterDoor(Vector3 pos, int id)
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    // Each player receives the same door position and id and decides its own
                    // response.
                    m_listPlayer[i].SetDoorPos(pos, id);
                }
            }
        }
        //检测领队
        void __CheckFirst()
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                List<SinglePlayerHandle> activePlayer = new List<SinglePlayerHandle>();
                List<SinglePlayerHandle> inactivePlayers = new List<SinglePlayerHandle>();

                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    // PlayerStatic values 0 to 2 count as unable to move. Those players are left
                    // out of the sort and appended after it.
                    if ((int)m_listPlayer[i].GetStatic() <= 2)
                    {
                        inactivePlayers.Add(m_listPlayer[i]);//加入到没有能力行进的行列
                    }
                    else
                    {
                        activePlayer.Add(m_listPlayer[i]);//加入活着的行列
                    }
                }

                List<SinglePlayerHandle> zuo = new List<SinglePlayerHandle>();
                List<SinglePlayerHandle> you = new List<SinglePlayerHandle>();
                for (int i = 0; i < activePlayer.Count; i++)
                {
                    // Players whose face index is 102 go after all others. Each group keeps its
                    // current relative order.
                    if (activePlayer[i].GetFaceIndex() != 102)
                    {
                        you.Add(activePlayer[i]);
                    }
                    else
                    {
                        zuo.Add(activePlayer[i]);
                    }
                }
                activePlayer = you;
                activePlayer.AddRange(zuo);
                // From here until the inactive players are appended again, m_listPlayer holds only
                // the active players.
                m_listPlayer = activePlayer;

                // Largest path index among active players. It stays -1 when there are no active
                // players or all indices are negative.
                int indexMax = -1;
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    int indexCopy = m_listPlayer[i].GetPathIndex();//获取地图绘点路径索引值，
                    if (m_listPlayer[i].GetPathIndex() > indexMax)
                    {
                        indexMax = indexCopy;
                    }
                }

                // The early return still restores the inactive players but skips SetListIndex and
                // SetTarget, so the previous indices and targets remain.
                if (indexMax < 0)
                {
                    m_listPlayer.AddRange(inactivePlayers);
                    return;
                }

                // Bubble sort by distance to the furthest reached path point. Vector2.Distance
                // drops z. Swaps happen only on strictly smaller distances, so ties keep the face
                // grouping. Example: distances 3, 1, 2 become 1, 3, 2 and then 1, 2, 3 in the
                // first pass.
                Vector3 targetPos = listPath[indexMax].v2pos;
                for (int q = 1; q < m_listPlayer.Count; q++)
                {
                    for (int j = 0; j < m_listPlayer.Count - q; j++)
                    {
                        if (Vector2.Distance(targetPos, m_listPlayer[j + 1].GetPlayerPos()) <
                            Vector2.Distance(targetPos, m_listPlayer[j].GetPlayerPos()))
                        {
                            SinglePlayerHandle player0to1 = m_listPlayer[j];
                            m_listPlayer[j] = m_listPlayer[j + 1];
                            m_listPlayer[j + 1] = player0to1;
                        }
                    }
                }
                m_listPlayer.AddRange(inactivePlayers);
                if (m_listPlayer != null && m_listPlayer.Count > 0)
                {
                    for (int i = 0; i < m_listPlayer.Count; i++)
                    {
                        // Each player learns its new position in the list. The leader gets no
                        // predecessor, and every other player follows the player directly ahead of
                        // it, forming a chain. This differs from __SetTarget, where all players
                        // follow player 0.
                        m_listPlayer[i].SetListIndex(i);
                        if (i == 0)
                        {
                            m_listPlayer[i].SetTarget(listPath, null);
                        }
                        else
                        {
                            m_listPlayer[i].SetTarget(listPath, m_listPlayer[i - 1]);
                        }
                    }
                }
                // The camera is moved right after the reorder rather than waiting for the next
                // frame.
                __GetFirstPosAndSetCamera();
            }
        }
        private void __SetSecondPlayer(SinglePlayerHandle play)
        {
            // Needs at least two players. If play is within 1.5 units of the second player and
            // that player's state is above 2, the second player takes play's path index.
            if (m_listPlayer != null && m_listPlayer.Count >= 2)
            {
                float flDis = Vector3.Distance(play.GetPlayerPos(), m_listPlayer[1].GetPlayerPos());
                if (flDis < 1.5f)
                {
                    if ((int)m_listPlayer[1].GetStatic() > 2)//可以行进
                    {
                        m_listPlayer[1].SetPathIndex(play.GetPathIndex());
                    }
                }
            }
        }
        /// <summary>
        /// 角色前进的路径
        /// </summary>
        /// <param name="list"></param>
        private void __SetTarget(List<SavePath> list)
        {
            // Stored for later reorders and revivals.
            listPath = list;
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    if (i == 0)
                    {
                        // The first player stands and the camera is forced to it with z set to
                        // -10. Every other player waits, follows player 0, and has GroundBrush
                        // called at its position with false.
                        m_listPlayer[i].SetStatic(PlayerStatic.stand);
                        m_listPlayer[i].SetTarget(list, null);
                        Vector3 pos = m_listPlayer[i].GetPlayerPos();
                        pos.z = -10;
                        MainManager.Instance.SetMandatoryCamera(pos);
                    }
                    else
                    {
                        m_listPlayer[i].SetStateWait();
                        m_listPlayer[i].SetTarget(list, m_listPlayer[0]);
                        MainManager.Instance.GroundBrush(m_listPlayer[i].GetPlayerPos(), false);
                    }
                }
            }
        }
        /// <summary>
        /// 清除所有的角色
        /// </summary>
        private void __RemoveAtAll()
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    // Each player clears itself before the list is dropped.
                    m_listPlayer[i].RemoveAtAll();
                }
            }
            listPath = null;
            m_listPlayer = null;
            // After this, all guarded methods do nothing until Init runs again.
            MainManager.Instance.UnregisterUpdate(__Update);
        }
        private void __GetFirstPosAndSetCamera()
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                // Scans from the end so that ties go to the lowest index, because later-scanned
                // lower indices replace the pick on equal values. A candidate must have a state
                // above 2 and must not be lower than the current pick in state, path index or face
                // index. So a player with a higher path index but a lower face index is skipped.
                PlayerStatic curState = PlayerStatic.die;
                int curIndex = -1;
                int curIndexPath = -1;
                int curIndexFace = -1;
                for (int i = m_listPlayer.Count - 1; i >= 0; i--)
                {
                    PlayerStatic st = m_listPlayer[i].GetStatic();
                    int indexPath = m_listPlayer[i].GetPathIndex();
                    int indexface = m_listPlayer[i].GetFaceIndex();
                    if ((int)st >= (int)curState && (int)st > 2 && indexPath >= curIndexPath && indexface >= curIndexFace)
                    {
                        curIndexPath = indexPath;
                        curState = st;
                        curIndexFace = indexface;
                        curIndex = i;
                    }
                }
                if (curIndex > -1)
                {
                    Vector3 pos = m_listPlayer[curIndex].GetPlayerPos();
                    // The camera's z is offset by -10 from the player's z, not set to -10 as in
                    // __SetTarget. A player at z 2 gives camera z -8 here.
                    pos.z -= 10;
                    MainManager.Instance.SetAnimCamera2(pos);
                }
            }
        }

        //水池 射线检测水
        void __WaterPosCheck(Transform tran, bool enter)
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    // Every player receives the water transform and the enter flag and runs its
                    // own check.
                    m_listPlayer[i].WaterPosCheck(tran, enter);
                }
            }
        }
        //水池口 射线检测水
        void __WaterPosCheckUp(Transform tran, bool enter)
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    // Same broadcast as __WaterPosCheck, but for the pool edge check.
                    m_listPlayer[i].WaterPosCheckUp(tran, enter);
                }
            }
        }
        /// <summary>
        /// 风车力风叶力
        /// </summary>
        /// <param name="tran">风叶</param>
        /// <param name="play">发动的角色</param>
        /// <param name="bo">是否启动</param>
        void __FanPosCheck(Transform tran, Transform play, bool bo, float Fouce)
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    // Every player receives the blade transform, the triggering player, the on
                    // flag and the force.
                    m_listPlayer[i].FanPosCheck(tran, play, bo, Fouce);
                }
            }
        }
        /// <summary>
        /// 攻击角色 (需要给角色的pos来进行冒号的判断,防止伤害自己，所以传入player)
        /// </summary>
        /// <param name="play">需要寻找的攻击角色</param>
        void __AttackPlayer(Transform play, int ack)
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    // The attacker's transform and the attack value go to every player, and each
                    // decides whether it is hit.
                    m_listPlayer[i].AttackPlayer(play, ack);
                }
            }
        }
        void __CheckWin()
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                // win counts players in the win state. only counts players not in win, wait or
                // die, meaning those still in play.
                int win = 0;
                int only = 0;
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    PlayerStatic static0 = m_listPlayer[i].GetStatic();
                    if (static0 == PlayerStatic.win)
                    {
                        win++;
                    }
                    else if (static0 != PlayerStatic.wait && static0 != PlayerStatic.die)
                    {
                        only++;
                    }
                }
                // Example: states win, die, wait give win 1 and only 0, so the level is won.
                // States normal and win give only 1, so nothing happens yet.
                if (win > 0 && only == 0)
                {
                    MainManager.Instance.ToWin(false);
                }
                else if (win == 0 && only == 0)
                {
                    MainManager.Instance.ToFailed();
                }
            }
        }
        int __GetMaxPathIndex()
        {
            // Starts at 0, so a null or empty list, or all negative path indices, returns 0.
            int index = 0;
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    if (m_listPlayer[i].GetPathIndex() > index)
                    {
                        index = m_listPlayer[i].GetPathIndex();
                    }
                }
            }
            return index;
        }
        //角色复活
        void __Resurgence()
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                int index = __GetMaxPathIndex();
                // Revival needs the path to contain the furthest reached index. Otherwise nothing
                // happens.
                if (listPath != null && listPath.Count > index)
                {
                    // The player at index 0 after the last reorder is placed at the furthest
                    // reached path point and revived.
                    m_listPlayer[0].SetPos(listPath[index].v2pos);
                    m_listPlayer[0].Resurgence();
                }
            }
        }
        //给角色设置动作
        void __SetAllPlayerState(PlayerStatic state)
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    // Requesting normal ends the fight wait for waitfigh players and returns ask
                    // players to normal, clearing their stand.
                    if (state == PlayerStatic.normal)
                    {
                        if (m_listPlayer[i].GetStatic() == PlayerStatic.waitfigh)
                        {

                            m_listPlayer[i].FighwaitSwitch(false, i);

                        }
                        else if (m_listPlayer[i].GetStatic() == PlayerStatic.ask)
                        {
                            m_listPlayer[i].SetStatic(PlayerStatic.normal);//正常
                            m_listPlayer[i].ClearStand();
                        }
                    }
                    else if (state == PlayerStatic.waitfigh)
                    {
                        if (m_listPlayer[i].GetStatic() == PlayerStatic.normal)
                        {

                            m_listPlayer[i].FighwaitSwitch(true, i);

                        }
                    }
                    else if (state == PlayerStatic.die)//这个方法在过关触发的
                    {
                        if ((int)m_listPlayer[i].GetStatic() > 2)
                        {
                            m_listPlayer[i].SetStatic(PlayerStatic.die);
                        }
                    }

                }
            }
        }
        void __EnterBomb(SinglePlayerHandle play)
        {
            if (m_listPlayer != null && m_listPlayer.Count > 0)
            {
                for (int i = 0; i < m_listPlayer.Count; i++)
                {
                    // The triggering player is skipped. Others within 1.5 units in 3D distance
                    // have their bomb switch turned on.
                    if (m_listPlayer[i] != play)
                    {
                        float dis = Vector3.Distance(play.GetPlayerPos(), m_listPlayer[i].GetPlayerPos());
                        if (dis < 1.5f)
                        {
                            m_listPlayer[i].EnterSwitchBomb(true);
                        }
                    }
                }
            }
        }
    }
}
