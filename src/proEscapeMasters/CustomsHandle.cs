/*
 * Runs the level flow on top of one SingleLevelHandle. It picks and loads the current map, starts,
 * advances or restarts a run, and handles winning and losing through MainManager and UIManager,
 * while most gameplay checks pass straight through to the level handler. The level number lives in
 * m_intCurLevel and in PlayerPrefs under CurLevel, and maps above level 100 come from a random
 * MyMap value. SetCom must be called before Init, and Init before any pass-through call, since the
 * level handler is created there and only GroundBrush and AttackPlayer tolerate its absence.
 */
using System.Collections.Generic;
using UnityEngine;


namespace proEscapeMasters
{
    public class CustomsHandle
    {
        /// <summary>
        /// The single level handler is null until Init and is reused across every restart and level
        /// change.
        /// </summary>
        private SingleLevelHandle SLH;

        private MainMono Com;

        /// <summary>
        /// The level being played is reloaded from PlayerPrefs on each start, so the saved value
        /// wins over this field.
        /// </summary>
        private int m_intCurLevel;
        #region Init
        /// <summary>
        /// 设置脚本
        /// </summary>
        /// <param name="com"></param>
        public void SetCom(MainMono com)
        {
            // Only stores the reference. Init passes it on to the level handler, so calling this
            // after Init leaves that handler holding the earlier value.
            __SetCom(com);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            __Init();
        }

        public void ExitGame()
        {
            __ExitGame();
        }
        #endregion

        #region PlayerController
        /// <summary>
        /// 游戏开始
        /// </summary>
        public void EnterGame()
        {
            __EnterGame();
        }

        /// <summary>
        /// 进入下一关
        /// </summary>
        public void EnterNext()
        {
            __EnterNext();
        }

        /// <summary>
        /// 尝试进入商店界面
        /// </summary>
        public void TryEnterShop()
        {
            __TryEnterShop();
        }

        /// <summary>
        /// 重新开始游戏
        /// </summary>
        public void RestartGame()
        {
            __RestartGame();
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }


        /// <summary>
        /// 染色
        /// </summary>
        /// <param name="bo"></param>
        public void GroundBrush(Vector3 pos, bool bo)
        {
            __GroundBrush(pos, bo);
        }
        
        /// <summary>
        /// Like the other pass-through calls, this assumes Init has already created the level
        /// handler.
        /// </summary>
        public void CheckPickUp(List<SinglePlayerHandle> list)
        {
            SLH.CheckPickUp(list);
        }

        public void CheckPickUp(Vector3 play)
        {
            SLH.CheckPickUp(play);
        }

        public void BreakCheck(Vector3 pos, bool bo)
        {
            SLH.BreakCheck(pos, bo);
        }
        #region Hazard
        /// <summary>
        /// 水位检测
        /// </summary>
        /// <param name="?"></param>
        public void WaterPosCheck(Transform tran, bool enter)
        {
            SLH.WaterPosCheck(tran, enter);
        }

        public void WaterPosCheckUp(Transform tran, bool enter)
        {
            SLH.WaterPosCheckUp(tran, enter);
        }

        /// <summary>
        /// 风扇检测
        /// </summary>
        /// <param name="bo"></param>
        public void FanPosCheck(Transform tran, Transform play, bool bo,float Fouce)
        {
            SLH.FanPosCheck(tran, play, bo, Fouce);
        }

        /// <summary>
        /// 机关检测
        /// </summary>
        /// <param name="play"></param>
        public void CheckDoor(SinglePlayerHandle play)
        {
            SLH.CheckDoor(play);
        }

        /// <summary>
        /// 炸弹
        /// </summary>
        public void CheckBomb(SinglePlayerHandle play)
        {
            SLH.CheckBomb(play);
        }
        /// <summary>
        /// 钉子检测
        /// </summary>
        /// <param name="bo"></param>
        public void CheckNail(SinglePlayerHandle play)
        {
            SLH.CheckNail(play);
        }

        /// <summary>
        /// 警察检测
        /// </summary>
        /// <param name="bo"></param>
        public void CheckPolice(SinglePlayerHandle play)
        {
            SLH.CheckPolice(play);
        }

        /// <summary>
        /// 汽车检测
        /// </summary>
        /// <param name="bo"></param>
        public void CheckCars(SinglePlayerHandle play)
        {
            SLH.CheckCars(play);
        }

        /// <summary>
        /// 梯子
        /// </summary>
        /// <param name="play"></param>
        public void TakeLadder(SinglePlayerHandle play)
        {
            SLH.TakeLadder(play);
        }

        /// <summary>
        /// 攻击人物
        /// </summary>
        /// <param name="play"></param>
        /// <param name="ack"></param>
        public void AttackPlayer(Transform play, int ack)
        {
            __AttackPlayer(play, ack);
        }
        /// <summary>
        /// 玩家肤色
        /// </summary>
        /// <param name="tex"></param>
        public void SetSkin(Texture tex)
        {
            SLH.SetSkin(tex);
        }
        /// <summary>
        /// 衣服
        /// </summary>
        public void ReadClothes()
        {
            SLH.ReadClothes();
        }
        /// <summary>
        /// 帽子
        /// </summary>
        public void ReadHead()
        {
            SLH.ReadHead();
        }
        #endregion
        #endregion
        #region Result
        /// <summary>
        /// 胜利
        /// </summary>
        /// <param name="bo"></param>
        public void ToWin(bool bo)
        {
            __ToWin(bo);
        }

        /// <summary>
        /// 失败
        /// </summary>
        public void ToFailed()
        {
            __ToFailed();
        }

        /// <summary>
        /// 复活
        /// </summary>
        public void Resurgence()
        {
            __Resurgence();
        }

        /// <summary>
        /// 内部胜利判定
        /// </summary>
        public void CheckWin()
        {
            SLH.CheckWin();
        }

        public void SetAllPlayerState(PlayerStatic state)
        {
            SLH.SetAllPlayerState(state);
        }

        /// <summary>
        /// 开车离开
        /// </summary>
        /// <param name="bo"></param>
        public void DriveCar(bool bo)
        {
            SLH.DriveCar(bo);
        }

        public void ReadCar()
        {
            SLH.ReadCar();
        }

        public void EnterDoor(Vector3 pos,int id)
        {
            SLH.EnterDoor(pos,id);
        }

        public Vector3 GetCarPos()
        {
            return SLH.GetCarPos();
        }

        public void CheckFirst()
        {
            SLH.CheckFirst();
        }

        public void EnterBomb(SinglePlayerHandle play)
        {
            SLH.EnterBomb(play);
        }

        public void SetSecondPlayer(SinglePlayerHandle play)
        {
            SLH.SetSecondPlayer(play);
        }
        #endregion

        #region LogicAchieve

        /// <summary>
        /// 内部初始化
        /// </summary>
        private void __Init()
        {

            SLH = new SingleLevelHandle();
            SLH.Init();

            // The level handler receives whatever Com holds at this moment, which is why SetCom
            // has to come first.
            SLH.SetCom(Com);
        }

        /// <summary>
        /// 脚本设置
        /// </summary>
        /// <param name="com"></param>
        private void __SetCom(MainMono com)
        {
            Com = com;


        }

        /// <summary>
        /// 游戏开始
        /// </summary>
        private void __EnterGame()
        {
            // Marks the run as running, which also re-arms the one-time win handling that checks
            // for the stopped state.
            MainManager.Instance.SetCustomsState(CustomsState.Runing);

            //内部关卡逻辑
            m_intCurLevel = __GetCurLevel();
            //获取地图信息
            Transform tranMap = __CountMap();

            SLH.EnterGame(m_intCurLevel, tranMap);

            MainManager.Instance.SetFieldOfView(74, 0.01f);

            //初始显示局内钱币状态为0
            UIManager.Instance.MoneyExp = 0;
            //初始显示局内金钥匙状态为0
            UIManager.Instance.KeyExp = 0;
            //初始显示局内王冠状态为0
            UIManager.Instance.CrownExp = 0;

            // The three counters above are reset before the panel opens, and RestartGame relies on
            // them holding only what this run earned.
            UIManager.Instance.ShowPanel<PanelMain>(panelLevel.Normal);
        }

        private Transform __CountMap()
        {
            int intMap = m_intCurLevel;

            // Levels 1 to 100 load the map with the same number; past 100 the map comes from
            // MyMap, clamped to at least 1. Example: level 57 loads Map/Map57, level 130 with
            // MyMap 42 loads Map/Map42, and level 130 with no MyMap saved loads Map/Map1.
            if(intMap > 100)
            {
                intMap = Mathf.Max(1, PlayerPrefs.GetInt("MyMap"));
            }

            var obj = MainManager.Instance.ResourcesLoad("Map/Map" + intMap);

            return obj.transform;
        }
        /// <summary>
        /// 进入下一关
        /// </summary>
        private void __EnterNext()
        {
            m_intCurLevel++;

            // Random.Range with ints excludes the upper bound, so MyMap gets a value from 1 to
            // 100. It is rerolled on every advance but only used once the level passes 100.
            PlayerPrefs.SetInt("MyMap", Random.Range(1, 101));

            // The current run is torn down before the next one is built.
            SLH.ExitGame();
            // Saving must come before __EnterGame, which reads the level back from PlayerPrefs;
            // without it the old level would be replayed.
            __SaveCurLevel();
            __EnterGame();
        }

        ///<summary>
        ///进入商店界面 每15关进入一次
        ///</summary>
        private void __TryEnterShop()
        {
            // m_intCurLevel is still the level just finished. After levels 15, 30, 45 and so on
            // the shop opens and the level is not advanced here; after any other level the next
            // one starts at once.
            if(m_intCurLevel % 15 == 0)
            {
                UIManager.Instance.ShowPanel<PanelShop>(panelLevel.Normal);
            }
            else
            {
                __EnterNext();
            }
        }

        /// <summary>
        /// 重新开始
        /// </summary>
        private void __RestartGame()
        {
            //将胜利的钱币重置，防止刷钱
            UIManager.Instance.IncomeExpensesMoney(-UIManager.Instance.MoneyExp);
            //将胜利的钥匙重置，防止刷钥匙
            UIManager.Instance.IncomeExpensesKey(-UIManager.Instance.KeyExp);
            //将胜利的王冠层数重置，防止刷层数
            UIManager.Instance.IncomeExpensesCrown(-UIManager.Instance.CrownExp);

            // CurLevel in PlayerPrefs is unchanged here and MyMap is not rerolled, so re-entering
            // replays the same level.
            SLH.ExitGame();
            __EnterGame();
        }


        private void __ExitGame()
        {
            SLH.ExitGame();
        }

        /// <summary>
        /// 染色
        /// </summary>
        /// <param name="bo"></param>
        private void __GroundBrush(Vector3 pos, bool bo)
        {
            if(SLH != null)
            {
                SLH.GroundBrush(pos, bo);
            }
        }


        /// <summary>
        /// 攻击人物
        /// </summary>
        /// <param name="play"></param>
        /// <param name="ack"></param>
        private void __AttackPlayer(Transform play, int ack)
        {
            if(SLH != null)
            {
                SLH.AttackPlayer(play, ack);
            }
        }



        private int __GetCurLevel()
        {
            int count = PlayerPrefs.GetInt("CurLevel");
            // A missing key reads as 0, so a fresh install starts at level 1; negative values are
            // treated the same way.
            if (count <= 0)
            {
                count = 1;
            }

            return count;
        }

        private void __SaveCurLevel()
        {
            PlayerPrefs.SetInt("CurLevel", m_intCurLevel);
        }

        private void __ToWin(bool bo)
        {
            UIManager.Instance.SwitchWinBtn(false);
            UIManager.Instance.SwitchWinTitle(true);

            //车辆离开
            MainManager.Instance.DriveCar(bo);
            // bo is also passed to DriveCar. The win follow-up waits 2.5 seconds when bo is true
            // and 5.5 seconds otherwise.
            var time = 5.5f;
            if (bo)
            {
                time = 2.5f;
            }
            // The camera target sits 1.5 units right of the car at z -10, so a car at (4, 1, 0)
            // gives (5.5, 1, -10).
            var newLevel = MainManager.Instance.GetCarPos();
            newLevel.x += 1.5f;
            newLevel.z = -10;
            MainManager.Instance.SetAnimCamera2(newLevel);

            // When the delay ends, the win button is hidden again before the results are stored.
            MainManager.Instance.DelayCall(time, () =>
            {
                UIManager.Instance.SwitchWinBtn(false);
                __WinHandle();
            });
        }

        private void __WinHandle()
        {
            var state = MainManager.Instance.GetCustomsState();
            // The stopped-state guard makes saving run once per run, even if the win path is
            // triggered twice; __EnterGame resets the state to running.
            if (state == CustomsState.Stop) return;

            MainManager.Instance.SetCustomsState(CustomsState.Stop);

            //钱币逻辑
            UIManager.Instance.SaveMoneyData();
            //关卡数和地牢玩法存储
            UIManager.Instance.Minus();

            UIManager.Instance.HidePanel<PanelMain>();
        }


        private void __ToFailed()
        {
            // The main panel is swapped for the failure panel one second after the call, not
            // immediately.
            MainManager.Instance.DelayCall(1, () =>
            {
                //隐藏主界面界面
                UIManager.Instance.HidePanel<PanelMain>();
                //显示失败界面
                UIManager.Instance.ShowPanel<PanelFailure>(panelLevel.Normal);
            });
        }

        private void __Resurgence()
        {
            SLH.Resurgence();
        }

        private void __RemoveAtAll()
        {

        }


        #endregion
    }
}
