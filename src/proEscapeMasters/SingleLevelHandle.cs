/*
 * Owns one handler for each kind of level feature and routes game calls to them. Init must create
 * the handlers before SetCom gives each of them the MainMono. EnterGame then finds the level map's
 * named children, sets the ground's SelectColorGroup to a colour from the level number, and
 * initialises every handler with its child. The public methods mostly forward to a single handler.
 * ExitGame tears every handler down before destroying the map and unloading unused assets.
 */
using System.Collections.Generic;
using UnityEngine;
namespace proEscapeMasters
{
    public class SingleLevelHandle
    {
        /// <summary>
        /// Read from the Ground child in EnterGame and shared with the ground, break, ladder and
        /// colour handlers, so they all use the level's colour.
        /// </summary>
        SelectColorGroup m_ColorGroup;
        private MainMono Com;
        private GroundHandle GH;
        private PathHandle PH;
        private PlayerHandle PlH;
        private PickupObjectHandle POH;
        private BreakHandle BH;
        private FlapperHandle FH;
        private WaterHandle WH;
        private DoorHandle DH;
        private FanHandle FaH;
        private BombHandle BoH;
        private NailHandle NH;
        private LaserHandle LH;
        private LadderHandle LaH;
        private PoliceHandle PoH;
        private SingleCarHandle CrH;
        private SelectColorHandle SH;
        private Transform m_tranMap;
        private Transform m_tranGH;
        private Transform m_tranPH;
        private Transform m_tranPlH;
        private Transform m_tranPOH;
        private Transform m_tranBH;
        private Transform m_tranFH;
        private Transform m_tranWH;
        private Transform m_tranDH;
        private Transform m_tranFaH;
        private Transform m_tranBoH;
        private Transform m_tranNH;
        private Transform m_tranLH;
        private Transform m_tranLaH;
        private Transform m_tranPoH;
        private Transform m_tranCrH;
        public void SetCom(MainMono com)
        {
            __SetCom(com);
        }
        public void Init()
        {
            __Init();
        }
        public void EnterGame(int level, Transform map)
        {
            __EnterGame(level, map);
        }
        public void ExitGame()
        {
            __ExitGame();
        }
        public void GroundBrush(Vector3 pos, bool bo)
        {
            __GroundBrush(pos, bo);
        }
        /// <summary>
        /// From here down each call dereferences its handler directly, so calling before Init
        /// throws; only GroundBrush above checks for null.
        /// </summary>
        public void CheckPickUp(List<SinglePlayerHandle> list)
        {
            POH.CheckPickUp(list);
        }
        public void CheckPickUp(Vector3 play)
        {
            POH.CheckPickUp(play);
        }
        public void CheckDoor(SinglePlayerHandle play)
        {
            DH.CheckDoor(play);
        }
        public void BreakCheck(Vector3 pos, bool bo)
        {
            BH.BreakCheck(pos, bo);
        }
        /// <summary>
        /// Water entry goes to both the players and the flappers.
        /// </summary>
        public void WaterPosCheck(Transform tran, bool enter)
        {
            PlH.WaterPosCheck(tran, enter);
            FH.WaterPosCheck(tran, enter);
        }
        /// <summary>
        /// Players get the upper-surface check, while the flappers receive the same WaterPosCheck
        /// as for the lower trigger.
        /// </summary>
        public void WaterPosCheckUp(Transform tran, bool enter)
        {
            PlH.WaterPosCheckUp(tran, enter);
            FH.WaterPosCheck(tran, enter);
        }
        public void FanPosCheck(Transform tran, Transform play, bool bo, float Fouce)
        {
            PlH.FanPosCheck(tran, play, bo, Fouce);
        }
        public void CheckBomb(SinglePlayerHandle play)
        {
            BoH.CheckBomb(play);
        }
        public void CheckNail(SinglePlayerHandle play)
        {
            NH.CheckNail(play);
        }
        public void CheckPolice(SinglePlayerHandle play)
        {
            PoH.CheckPolice(play);
        }
        public void CheckCars(SinglePlayerHandle play)
        {
            CrH.CheckCars(play);
        }
        public void TakeLadder(SinglePlayerHandle play)
        {
            LaH.TakeLadder(play);
        }
        public void AttackPlayer(Transform play, int ack)
        {
            PlH.AttackPlayer(play, ack);
        }
        public void SetSkin(Texture tex)
        {
            PlH.SetSkin(tex);
        }
        public void ReadClothes()
        {
            PlH.ReadClothes();
        }
        public void ReadHead()
        {
            PlH.ReadHead();
        }
        public void Resurgence()
        {
            PlH.Resurgence();
        }
        public void CheckWin()
        {
            PlH.CheckWin();
        }
        public void SetAllPlayerState(PlayerStatic state)
        {
            PlH.SetAllPlayerState(state);
        }
        public void DriveCar(bool bo)
        {
            CrH.DriveCar(bo);
        }
        public void ReadCar()
        {
            CrH.ReadCars();
        }
        public void EnterDoor(Vector3 pos, int id)
        {
            PlH.EnterDoor(pos, id);
        }
        public Vector3 GetCarPos()
        {
            return CrH.GetPos();
        }
        public void CheckFirst()
        {
            PlH.CheckFirst();
        }
        public void EnterBomb(SinglePlayerHandle play)
        {
            PlH.EnterBomb(play);
        }
        public void SetSecondPlayer(SinglePlayerHandle play)
        {
            PlH.SetSecondPlayer(play);
        }
        #region Private Function.
        private void __Init()
        {
            GH = new GroundHandle();
            PH = new PathHandle();
            PlH = new PlayerHandle();
            POH = new PickupObjectHandle();
            BH = new BreakHandle();
            FH = new FlapperHandle();
            WH = new WaterHandle();
            DH = new DoorHandle();
            FaH = new FanHandle();
            BoH = new BombHandle();
            NH = new NailHandle();
            LH = new LaserHandle();
            LaH = new LadderHandle();
            PoH = new PoliceHandle();
            CrH = new SingleCarHandle();
            SH=new SelectColorHandle();
        }
        private void __SetCom(MainMono com)
        {
            // Relies on __Init having created every handler; calling SetCom first throws.
            Com = com;
            GH.SetCom(com);
            PH.SetCom(com);
            PlH.SetCom(com);
            POH.SetCom(com);
            BH.SetCom(com);
            FH.SetCom(com);
            WH.SetCom(com);
            DH.SetCom(com);
            FaH.SetCom(com);
            BoH.SetCom(com);
            NH.SetCom(com);
            LH.SetCom(com);
            LaH.SetCom(com);
            PoH.SetCom(com);
            CrH.SetCom(com);
            SH.SetCom(com);
        }
        private void __EnterGame(int level,Transform map)
        {
            m_tranMap = map;
            // The map must contain every one of these children; if one is missing, Find returns
            // null and the .transform access throws.
            m_tranGH = map.Find("Ground").transform;
            m_tranPH = map.Find("Path").transform;
            m_tranPlH = map.Find("Player").transform;
            m_tranPOH = map.Find("PickUp").transform;
            m_tranBH = map.Find("Break").transform;
            m_tranFH = map.Find("Flapper").transform;
            m_tranWH = map.Find("Water").transform;
            m_tranDH = map.Find("Door").transform;
            m_tranFaH = map.Find("Fan").transform;
            m_tranBoH = map.Find("Bomb").transform;
            m_tranNH = map.Find("Nail").transform;
            m_tranLH = map.Find("Laser").transform;
            m_tranLaH = map.Find("Ladder").transform;
            m_tranPoH= map.Find("Police").transform;
            m_tranCrH = map.Find("Cars").transform;

            // The colour is set before the ground, break and ladder handlers receive the group.
            m_ColorGroup = m_tranGH.GetComponent<SelectColorGroup>();
            m_ColorGroup.Color = __CountLevelColor(level);
            GH.Init(m_tranGH, m_ColorGroup);
            PH.Init(m_tranPH);
            PlH.Init(m_tranPlH);
            POH.Init(m_tranPOH);
            BH.Init(m_tranBH, m_ColorGroup);
            FH.Init(m_tranFH);
            WH.Init(m_tranWH);
            DH.Init(m_tranDH);
            FaH.Init(m_tranFaH);
            BoH.Init(m_tranBoH);
            NH.Init(m_tranNH);
            LH.Init(m_tranLH);
            LaH.Init(m_tranLaH,m_ColorGroup);
            PoH.Init(m_tranPoH);
            CrH.Init(m_tranCrH);
            SH.SetMap(map, m_ColorGroup);
            // Runs last because it needs both the path and the player handler initialised.
            PlH.SetTarget(PH.GetPoint());
        }
        private ColorGroup __CountLevelColor(int level)
        {
            // Each run of five levels shares a colour, cycling after 25. Level 0 gives ceil(1/5) =
            // 1, minus 1, so 0; level 4 gives ceil(1) = 1, so 0; level 5 gives ceil(1.2) = 2, so
            // 1; level 25 gives ceil(5.2) = 6, minus 1 is 5, and 5 % 5 brings it back to 0.
            return (ColorGroup)((Mathf.Ceil((level + 1) / 5f) - 1) % 5);
        }
        private void __ExitGame()
        {
            GH.RemoveAtAll();
            PH.RemoveAtAll();
            PlH.RemoveAtAll();
            POH.RemoveAtAll();
            BH.RemoveAtAll();
            FH.RemoveAtAll();
            WH.RemoveAtAll();
            DH.RemoveAtAll();
            FaH.RemoveAtAll();
            BoH.RemoveAtAll();
            NH.RemoveAtAll();
            LH.RemoveAtAll();
            LaH.RemoveAtAll();
            PoH.RemoveAtAll();
            CrH.RemoveAtAll();
            MainManager.Instance.RemoveAllDelay();
            MainManager.Instance.DestroyObj(m_tranMap.gameObject);
            // After the map is destroyed, a garbage collection runs and then Unity is asked to
            // unload assets nothing references any more.
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            MainManager.Instance.SwitchAudio(false);
            MainManager.Instance.RemoveAtAllEffect();
        }
        private void __GroundBrush(Vector3 pos, bool bo)
        {
            // GH is null only before Init, so brushing then does nothing instead of throwing.
            if (GH != null)
            {
                GH.GroundBrush(pos, bo);
            }
        }
        #endregion
    }
}
