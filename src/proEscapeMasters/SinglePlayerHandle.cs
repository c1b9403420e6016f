/*
 * Drives one escape character in a 2D Unity scene as a state machine keyed on PlayerStatic. The
 * owner calls Init once, then SetTarget to hand over the path and the player to follow, then
 * Update every frame. In the normal state, Update picks a target: the next path point for the
 * leader, or a door or a spot beside lastPlayer for a follower. It then pushes the Rigidbody2D
 * toward that target, applies water or fan lift, and passes this handle to the MainManager checks
 * for pickups, doors, bombs, nails, ladders, police and cars. Every state change goes through
 * __SetStatic, which re-picks the animation clip, may queue a voice line and toggles the ground
 * effect. Timed steps use MainManager.DelayCall and DOTween, and most of their callbacks recheck
 * the state before acting.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace proEscapeMasters
{
    public class SinglePlayerHandle
    {
        private MainMono
            Com; // give Com at initialization             

        /// <summary>
        /// The player this one follows; null marks the leader, which walks m_listPath itself, faces
        /// the current path point and alone plays the looping swim and ladder sounds.
        /// </summary>
        private SinglePlayerHandle lastPlayer;

        /// <summary>
        /// Animator on the root, used only for the short "step" pulses on landing and head bumps;
        /// m_anim on the model child plays the named clips from m_strAnimName.
        /// </summary>
        private Animator m_animPublic;
        private Animator m_anim;
        private Material m_matPlayer;
        /// <summary>
        /// Index into m_strAnimName of the clip last started by __SetAnimState; __RunRandom and
        /// __FlyAnimHandle read it so repeated __CountAnim calls do not restart a clip of the same
        /// kind.
        /// </summary>
        private int m_curAnimState;
        private Transform m_tran;
        private CapsuleCollider2D m_col2d;
        private Transform m_tranWaterPos;
        private SphereCollider m_colWaterPos;
        private Transform m_tranPlayModel;
        private Transform m_tranPlayHand;
        private Transform m_tranPlayHead;
        private Transform m_tranPlayHair;
        private Text txtLog;
        private Slider m_sliLife;

        private List<SavePath> m_listPath;
        private Vector2 m_v2TargetOffset;
        private bool m_IsSwimming;
        /// <summary>
        /// Set by __WaterPosCheckUp; while true, swimming gives no upward push in __Buoyancy.
        /// </summary>
        private bool m_upSide;
        private int m_intLifeMax;
        /// <summary>
        /// Cleared only by __Init and set only by __Resurgence, so a revived player ignores every
        /// later __AttackPlayer call.
        /// </summary>
        private bool m_isInvincible;

        private int m_intLife;
        private bool m_IsFly;
        private bool m_IsInGround;

        /// <summary>
        /// Index into m_listPath; 0 after __Init, and __PlayerMove does nothing while it is 0 or
        /// below.
        /// </summary>
        private int m_intPath;
        /// <summary>
        /// Upward acceleration per second from the last fan that started flight, applied each frame
        /// in __Buoyancy.
        /// </summary>
        private float m_flFlyFouce;

        private Rigidbody2D m_riPlayer;
        private Vector2 m_v2TargetPos;
        private Vector2 m_v2PlayerSpeed;
        private float flTargetDic;
        private PlayerStatic m_Static;
        private SinglePoliceHandle m_police;

        /// <summary>
        /// Every layer except Player, so the ground and head rays skip colliders on the Player
        /// layer.
        /// </summary>
        private LayerMask ignoreMask;
        private Vector3 v3RayGround;
        private Vector3 v3RayHeadUp;

        private string[] m_strAnimName;
        /// <summary>
        /// Spawned once by __SetStateWait and hidden again when the player is helped up in
        /// __WaitHelp or dies.
        /// </summary>
        private GameObject m_goZZEffect;
        /// <summary>
        /// Child "yan_002", shown only while the state is normal and the player neither flies nor
        /// swims.
        /// </summary>
        private GameObject m_goYunEffect;

        private bool m_isFaceRight;
        /// <summary>
        /// Seconds gathered toward the 0.3-second sampling in __CheckFaceint; m_v3LastPos is the
        /// position at the previous sample.
        /// </summary>
        private float m_flFaceTime;
        private Vector3 m_v3LastPos;
        /// <summary>
        /// Door the player should walk to; Vector3.zero means none, and that is the value
        /// __GetTarget and __CheckFaceint test for.
        /// </summary>
        private Vector3 m_v3DoorPos;
        /// <summary>
        /// Ids of doors already entered; __SetDoorPos ignores them so a used door is never targeted
        /// again.
        /// </summary>
        private List<int> m_listDoor;

        private int listIndex;

        private bool m_isShowFace;
        private GameObject m_goFlyEffect;

        /// <summary>
        /// Records which branch of __GetTarget chose the target, 201 to 205; nothing in this class
        /// reads it back.
        /// </summary>
        private int m_intTargetIndex;

        private int _m_intStandNum;

        /// <summary>
        /// Records which facing branch of __CheckFaceint ran last, 101 to 104, and is returned by
        /// GetFaceIndex.
        /// </summary>
        private int FaceIndex;

        /// <summary>
        /// Count of consecutive 0.3-second samples with almost no horizontal movement; __StandCheck
        /// turns five in a row into the ask state.
        /// </summary>
        private int m_intStandNum
        {
            get { return _m_intStandNum; }
            set
            {
                _m_intStandNum = value;
                OnShow();
            }
        }

        public void SetCom(MainMono com)
        {
            Com = com;
        }

        public void Init(Transform tran)
        {
            __Init(tran);
        }

        /// <summary>
        /// Update reads m_listPath in every state that calls __CheckNextTarget, so this must run
        /// before the first Update; passing null for play makes this player the leader.
        /// </summary>
        public void SetTarget(List<SavePath> list, SinglePlayerHandle play)
        {
            __SetTarget(list, play);
        }

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }


        public Vector3 GetPlayerPos()
        {
            return __GetPlayerPos();
        }

        public PlayerStatic GetStatic()
        {
            return m_Static;
        }

        public void SetStatic(PlayerStatic st)
        {
            __SetStatic(st);
        }

        public void GetBomb(SingleBombHandle bomb)
        {
            __GetBomb(bomb);
        }


        public void GetCars(SingleCarHandle car)
        {
            __GetCars(car);
        }


        public void Update()
        {
            __Update();
        }

        public int GetPathIndex()
        {
            return __GetPathIndex();
        }

        public void WaterPosCheck(Transform tran, bool enter)
        {
            __WaterPosCheck(tran, enter);
        }

        public void WaterPosCheckUp(Transform tran, bool enter)
        {
            __WaterPosCheckUp(tran, enter);
        }

        public void FanPosCheck(Transform tran, Transform play, bool bo, float Fouce)
        {
            __FanPosCheck(tran, play, bo, Fouce);
        }


        /// <summary>
        /// The null check covers a handle whose object was already destroyed by RemoveAtAll.
        /// </summary>
        public void SetPos(Vector3 pos)
        {
            if (m_tran != null) m_tran.position = pos;
        }

        public void AttackPlayer(Transform play, int ack)
        {
            __AttackPlayer(play, ack);
        }


        /// <summary>
        /// Passes this player's own transform, so the identity test in __AttackPlayer always
        /// matches.
        /// </summary>
        public void AttackPlayer(int ack)
        {
            __AttackPlayer(m_tran, ack);
        }

        public void SetPathIndex(int index)
        {
            __SetPathIndex(index);
        }

        public void SetListIndex(int index)
        {
            listIndex = index;
            OnShow();
        }

        public void WaitHelp(SinglePlayerHandle play)
        {
            __WaitHelp(play);
        }

        public void LadderState(Vector3 targetPos, float time)
        {
            __LadderState(targetPos, time);
        }

        public void FighingSwitch(bool bo, SinglePoliceHandle police)
        {
            __FighingSwitch(bo, police);
        }

        public void FighwaitSwitch(bool bo, int index)
        {
            __FighwaitSwitch(bo, index);
        }

        public void SetSkin(Texture tex)
        {
            __SetSkin(tex);
        }

        public void SetHeadSkin(int index)
        {
            __SetHeadSkin(index);
        }


        public void Resurgence()
        {
            __Resurgence();
        }

        public void SetStateWait()
        {
            __SetStateWait();
        }

        public void CheckFace()
        {
            __CheckFace();
        }

        public void ClearStand()
        {
            __ClearStand();
        }

        public SinglePlayerHandle GetLastPlayer()
        {
            return lastPlayer;
        }

        public void SetDoorPos(Vector3 pos, int id)
        {
            __SetDoorPos(pos, id);
        }

        public void EnterDoor(Vector3 door, Vector3 pos, int index)
        {
            __EnterDoor(door, pos, index);
        }

        public void EnterSwitchBomb(bool bo)
        {
            __EnterSwitchBomb(bo);
        }

        public int GetFaceIndex()
        {
            return FaceIndex;
        }

        private void __SetTarget(List<SavePath> list, SinglePlayerHandle play)
        {
            m_listPath = list;
            lastPlayer = play;
        }

        /// <summary>
        /// The order matters here: m_sliLife and m_tranPlayModel must be assigned before __SetLife
        /// and __CheckFace run at the end.
        /// </summary>
        private void __Init(Transform tran)
        {
            this.m_tran = tran;
            m_intLifeMax = 100;
            // Each Find below expects that exact child path under the root; a missing child yields
            // null and the chained call throws.
            m_riPlayer = tran.GetComponent<Rigidbody2D>();
            m_isFaceRight = true;
            m_isInvincible = false;
            m_IsInGround = true;
            m_isShowFace = true;
            m_clothesData = tran.gameObject.GetComponent<SaveClothes>();
            txtLog = tran.Find("Canvas/Text").GetComponent<Text>();
            m_sliLife = tran.Find("Canvas/Slider").GetComponent<Slider>();
            this.m_tranWaterPos = tran.Find("WaterPoint").transform;
            this.m_tranPlayModel = tran.Find("Juese").transform;
            m_goYunEffect = tran.Find("yan_002").gameObject;
            m_tranPlayHand = tran.Find(
                    "Juese/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand")
                .transform;
            m_tranPlayHead = tran.Find("Juese/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head")
                .transform;
            this.m_col2d = m_tran.GetComponent<CapsuleCollider2D>();
            this.m_colWaterPos = m_tranWaterPos.GetComponent<SphereCollider>();
            this.m_anim = m_tranPlayModel.GetComponent<Animator>();
            this.m_animPublic = m_tran.GetComponent<Animator>();
            // Renderer.material returns an instance owned by this renderer, so the black tint and
            // texture changes later affect only this player.
            this.m_matPlayer = tran.Find("Juese/front2").GetComponent<SkinnedMeshRenderer>().material;
            ignoreMask = ~LayerMask.GetMask("Player");
            // Vectors of length 0.6; the casts use a distance of 1, and the vectors also set the
            // length of the drawn debug rays.
            v3RayGround = Vector3.down * 0.6f;
            v3RayHeadUp = Vector3.up * 0.6f;

            // The health bar starts hidden; __GoDie and __GetCars hide it again.
            m_sliLife.gameObject.SetActive(false);
            m_listDoor = new List<int>();
            // Clip names for m_anim.Play; the trailing numbers are the indices every caller passes
            // to __SetAnimState, so inserting a name shifts them all.
            m_strAnimName = new[]
            {
                "Sit", //0
                "Stand", //1
                "Run2", //2
                "Swimming", //3
                "Fly1Star", //4
                "Fly2Star", //5
                "fei_003", //6
                "Fly1end", //7
                "Fly2end", //8
                "Fly3end", //9
                "juzhadan", //10
                "attack1", //11
                "cheer", //12
                "kaishi", //13
                "loop", //14
                "jiesu", //15
                "siwang", //16
                "weng", //17
                "sc", //18
                "Run3", //19
                "Fly3Star", //20
                "Fly4Star", //21
                "Run4",//22
                "Run5",//23
                "Run6",//24
                "attack2", //25
                "attack3", //26
                "cheer2"//27
            };
            // Index 0 keeps the player still until __CheckNextTarget sees it inside point 0's
            // range and moves on to 1.
            __SetPathIndex(0);
            __SetLife(m_intLifeMax);
            __CheckFace();
            txtLog.text = "";
        }

        /// <summary>
        /// Falls back to Vector3.zero with a log line once RemoveAtAll has cleared m_tran.
        /// </summary>
        private Vector3 __GetPlayerPos()
        {
            if (m_tran != null)
            {
                return m_tran.position;
            }

            Debug.Log("SinglePlayerHandle tran is null");
            return Vector3.zero;
        }

        /// <summary>
        /// Applies the same two-second black tint as the end of __BombOver without the explosion;
        /// passing false does nothing.
        /// </summary>
        private void __EnterSwitchBomb(bool bo)
        {
            if (bo)
            {
                m_matPlayer.SetColor("_Color", Color.black);
                MainManager.Instance.DelayCall(2, __BombAfter);
            }
        }

        /// <summary>
        /// States with no branch here, such as ladder, TakeBomb, throwAPunch, waitfigh, die and
        /// win, are driven only by tweens and delayed callbacks.
        /// </summary>
        private void __Update()
        {
            if (m_Static == PlayerStatic.normal)
            {
                // The target is chosen before __PlayerMove steers toward it, and forces and facing
                // run before the MainManager checks, which come last and receive this handle.
                __GetTarget();
                __PlayerMove();
                __CheckFaceint();
                __Buoyancy();
                __CheckNextTarget();
                __PickUpObj();
                __CheckDoor();
                __BombTake();
                __CheckNail();
                __TakeLadder();
                __CheckPolice();
                __CheckHeadUp();
                __CheckGround();
                __CheckCars();
            }
            else if (m_Static == PlayerStatic.fighing)
            {
                __FighingHandle();
            }
            else if (m_Static == PlayerStatic.wait || m_Static == PlayerStatic.ask)
            {
                // Waiting or asking players still take part in door and nail checks, but they do
                // not move.
                __CheckDoor();
                __CheckNail();
            }
            else if (m_Static == PlayerStatic.stand)
            {
                __CheckNextTarget();

                // Stand state: once __CheckNextTarget moves the index to 1, the player resumes
                // walking.
                if (GetPathIndex() == 1)
                {
                    __SetStatic(PlayerStatic.normal);
                }
            }
            else if (m_Static == PlayerStatic.Door)
            {
                // Door state only advances the path; the tween in __EnterDoor does the movement.
                __CheckNextTarget();
            }
        }


        /// <summary>
        /// While flying with something within 1 unit above, "step" is set to 2 on the root animator
        /// and reset to 0 about 0.01 seconds later, so it acts as a one-shot pulse.
        /// </summary>
        private void __CheckHeadUp()
        {
            if (Physics2D.Raycast(__GetPlayerPos(), v3RayHeadUp, 1f, ignoreMask) && m_IsFly)
            {
                m_animPublic.SetInteger("step", 2);
                MainManager.Instance.DelayCall(0.01f, () => { m_animPublic.SetInteger("step", 0); });
            }

            Debug.DrawRay(__GetPlayerPos(), v3RayHeadUp, Color.red);
        }

        /// <summary>
        /// Edge-triggered: the body of each branch runs only on the frame m_IsInGround flips.
        /// </summary>
        private void __CheckGround()
        {
            if (Physics2D.Raycast(__GetPlayerPos(), v3RayGround, 1f, ignoreMask))
            {
                if (m_IsInGround == false)
                {
                    // The landing pulse and sound 28 play only for a plain fall; landing while
                    // flying or swimming is silent.
                    if (m_IsFly == false && m_IsSwimming == false)
                    {
                        m_animPublic.SetInteger("step", 1);
                        MainManager.Instance.PlayAudio(28, false);
                        MainManager.Instance.DelayCall(0.01f, () => { m_animPublic.SetInteger("step", 0); });
                    }

                    m_IsInGround = true;
                    __CountAnim();
                    // The flight trail is destroyed on any landing.
                    if (m_goFlyEffect != null)
                    {
                        MainManager.Instance.DestroyObj(m_goFlyEffect);
                    }

                    OnShow();
                }

                Debug.DrawRay(__GetPlayerPos(), v3RayGround, Color.yellow);
            }
            else
            {
                if (m_IsInGround == true)
                {
                    m_IsInGround = false;
                    // Leaving the ground while normal and neither flying nor swimming makes
                    // __CountAnim play one of the three fall-end clips through __GroundAnimHandle.
                    __CountAnim();
                    OnShow();
                }
            }
        }


        /// <summary>
        /// One punch round. Switching to throwAPunch at once keeps later frames from starting
        /// another round. After 0.5 s the police takes 50, with a hit effect at the midpoint raised
        /// 0.3 and moved 0.3 toward negative z. After 2 s __ThrowAPunchOver returns the state to
        /// fighing, so the next Update starts a new round.
        /// </summary>
        private void __FighingHandle()
        {
            if (m_Static == PlayerStatic.fighing && m_police != null)
            {
                __FighAudio();
                __RandomAttack();
                __SetStatic(PlayerStatic.throwAPunch);
                MainManager.Instance.DelayCall(0.5f, () =>
                {
                    if (m_police != null)
                    {
                        m_police.AttackPlayer(50);
                        MainManager.Instance.ShowEffect("Hit",
                            (__GetPlayerPos() + m_police.GetPos()) / 2f + Vector3.up * 0.3f + new Vector3(0, 0, -0.3f),
                            Vector3.zero, 1f, null);
                    }
                });
                MainManager.Instance.DelayCall(2f, __ThrowAPunchOver);
                MainManager.Instance.SetAllPlayerState(PlayerStatic.waitfigh);
            }
        }

        /// <summary>
        /// Each attack clip plays about a third of the time: a roll above 66 gives 11, above 33
        /// gives 25, and the rest gives 26.
        /// </summary>
        private void __RandomAttack()
        {
            float ran = UnityEngine.Random.Range(0f, 100f);
            if (ran > 66f)
            {
                __SetAnimState(11);
            }
            else if (ran > 33f)
            {
                __SetAnimState(25);
            }
            else
            {
                __SetAnimState(26);
            }
        }

        /// <summary>
        /// Same thresholds as __RandomAttack, but rolled separately, so the sound does not follow
        /// the clip.
        /// </summary>
        private void __FighAudio()
        {
            float ran = UnityEngine.Random.Range(0f, 100f);
            if (ran > 66f)
            {
                MainManager.Instance.PlayAudio(11, false);
            }
            else if (ran > 33f)
            {
                MainManager.Instance.PlayAudio(12, false);
            }
            else
            {
                MainManager.Instance.PlayAudio(13, false);
            }
        }

        /// <summary>
        /// When the state has already gone back to normal, only the clip is refreshed and no new
        /// round starts.
        /// </summary>
        private void __ThrowAPunchOver()
        {
            if (m_Static == PlayerStatic.throwAPunch)
            {
                __SetStatic(PlayerStatic.fighing);
            }
            else if (m_Static == PlayerStatic.normal)
            {
                __CountAnim();
            }
        }

        /// <summary>
        /// Helps up a waiting player. The helper's state must rank after fighing in PlayerStatic
        /// order and it must stand within 1 unit. The helped player copies the helper's path index
        /// so both head for the same point.
        /// </summary>
        private void __WaitHelp(SinglePlayerHandle play)
        {
            if (play != null && m_Static == PlayerStatic.wait && play.GetStatic() > PlayerStatic.fighing &&
                Vector3.Distance(play.GetPlayerPos(), __GetPlayerPos()) < 1f)
            {
                MainManager.Instance.PlayAudio(20, false);
                __SetPathIndex(play.GetPathIndex());
                __SetStatic(PlayerStatic.normal);
                if (m_goZZEffect)
                {
                    MainManager.Instance.HideEffect(m_goZZEffect);
                }

                MainManager.Instance.ShowEffect("pengzhuang", (__GetPlayerPos() + play.GetPlayerPos()) / 2f,
                    Vector3.zero, 1f, null);
                OnShow();
                MainManager.Instance.CheckFirst();
                __ShowFace(Face.encouraging);
            }
        }


        /// <summary>
        /// Leader: the target is the current path point, or the last point once the index runs past
        /// the list; a negative index leaves the previous target. Follower: a pending door wins;
        /// otherwise the target is the point 0.7 units from lastPlayer toward this player, or 1
        /// unit while swimming. Example: leader at (0,0) and self at (2,0) on land give (0.7,0).
        /// With both at the same spot, normalized is zero and the target is the leader's position.
        /// </summary>
        private void __GetTarget()
        {
            if (lastPlayer == null)
            {
                if (__GetPathIndex() >= 0)
                {
                    if (m_listPath != null && m_listPath.Count > __GetPathIndex())
                    {
                        m_intTargetIndex = 201;
                        m_v2TargetPos = m_listPath[__GetPathIndex()].v2pos;
                    }
                    else
                    {
                        m_intTargetIndex = 202;
                        m_v2TargetPos = m_listPath[m_listPath.Count - 1].v2pos;
                    }
                }
                else
                {
                    m_intTargetIndex = 203;
                }
            }
            else
            {
                if (m_v3DoorPos != Vector3.zero)
                {
                    m_intTargetIndex = 204;
                    m_v2TargetPos = m_v3DoorPos;
                }
                else
                {
                    m_intTargetIndex = 205;
                    m_v2TargetPos = lastPlayer.GetPlayerPos() + (__GetPlayerPos()- lastPlayer.GetPlayerPos()).normalized *(m_IsSwimming ? 1f : 0.7f);
                }
            }
        }

        /// <summary>
        /// Returns when the index is at or past the end. Otherwise it advances once the player is
        /// within the point's intRange. The Min caps the index at the last point: with 4 points,
        /// index 3 stays 3, so the last point stays the target.
        /// </summary>
        private void __CheckNextTarget()
        {
            int index = __GetPathIndex();
            if (__GetPathIndex() >= m_listPath.Count)
            {
                return;
            }


            if (Vector2.Distance(m_tran.position, m_listPath[index].v2pos) <
                m_listPath[index].intRange)
            {
                __SetPathIndex(Mathf.Min(index + 1, m_listPath.Count - 1));
            }
        }

        /// <summary>
        /// Steering is horizontal only; a negative offset x means the target lies to the right.
        /// Vertical motion is left to gravity, water and fans.
        /// </summary>
        private void __PlayerMove()
        {
            if (__GetPathIndex() <= 0)
            {
                return;
            }


            m_v2TargetOffset = new Vector2(m_riPlayer.transform.position.x, m_riPlayer.transform.position.y) -
                               m_v2TargetPos;

            if (m_v2TargetOffset.x < 0)
            {
                __GoRight();
                m_isFaceRight = true;
            }
            else
            {
                __GoLeft();
                m_isFaceRight = false;
            }
        }

        /// <summary>
        /// Every 0.3 seconds this compares horizontal travel since the last sample. More than 0.4
        /// resets the idle count. Under 0.1, while normal on land and with the leader (if any)
        /// normal or asking, adds one; five such samples, about 1.5 seconds, switch to ask. Facing
        /// is updated every frame after the sampling.
        /// </summary>
        private void __CheckFaceint()
        {
            m_flFaceTime += Time.deltaTime;
            if (m_flFaceTime > 0.3f)
            {
                // Resetting to 0 drops the leftover time, so samples come slightly more than 0.3
                // seconds apart.
                m_flFaceTime = 0;
                float dis = Mathf.Abs((__GetPlayerPos() - m_v3LastPos).x);

                if (dis > 0.4f)
                {
                    FaceIndex = 101;
                    __CheckFace();
                    m_intStandNum = 0;
                }
                else if (dis < 0.1f && m_Static == PlayerStatic.normal && !m_IsSwimming && !m_IsFly)
                {
                    if (lastPlayer != null)
                    {
                        if (lastPlayer.GetStatic() == PlayerStatic.normal ||
                            lastPlayer.GetStatic() == PlayerStatic.ask)
                        {
                            m_intStandNum++;
                            __StandCheck();
                        }
                    }
                    else
                    {
                        m_intStandNum++;
                        __StandCheck();
                    }
                }
                else
                {
                    m_intStandNum = 0;
                }


                m_v3LastPos = __GetPlayerPos();
                __CountAnim();
            }


            // Facing priority: a pending door first, then the leader, then the current path point.
            if (m_v3DoorPos != Vector3.zero)
            {
                FaceIndex = 102;
                __FacingTarget(m_v3DoorPos);
            }
            else if (lastPlayer != null)
            {
                FaceIndex = 103;
                __FacingTarget(lastPlayer.GetPlayerPos());
            }
            else
            {
                FaceIndex = 104;
                __FacingTarget(m_listPath[GetPathIndex()].v2pos);
            }
        }

        private void __StandCheck()
        {
            if (m_intStandNum >= 5)
            {
                m_intStandNum = 0;
                __SetStatic(PlayerStatic.ask);
            }
        }

        /// <summary>
        /// A rotation of +90 around Y faces the model right, and -90 faces it left.
        /// </summary>
        private void __CheckFace()
        {
            m_tranPlayModel.rotation = m_isFaceRight
                ? Quaternion.Euler(new Vector3(0, 90, 0))
                : Quaternion.Euler(new Vector3(0, -90, 0));
        }


        /// <summary>
        /// Adds 20 units per second squared for this frame and clamps x to ±3. At 60 fps that is
        /// about 0.33 per frame, so full speed from rest takes about 9 frames. Vertical velocity is
        /// kept.
        /// </summary>
        private void __GoRight()
        {
            this.m_v2PlayerSpeed = m_riPlayer.velocity + new Vector2(20, 0) * Time.deltaTime;
            m_v2PlayerSpeed = new Vector2(Mathf.Clamp(m_v2PlayerSpeed.x, -3, 3), m_v2PlayerSpeed.y);
            this.m_riPlayer.velocity = m_v2PlayerSpeed;
        }


        /// <summary>
        /// Mirror of __GoRight with the same ±3 clamp.
        /// </summary>
        private void __GoLeft()
        {
            this.m_v2PlayerSpeed = m_riPlayer.velocity + new Vector2(-20, 0) * Time.deltaTime;
            m_v2PlayerSpeed = new Vector2(Mathf.Clamp(m_v2PlayerSpeed.x, -3f, 3f), m_v2PlayerSpeed.y);
            m_riPlayer.velocity = m_v2PlayerSpeed;
        }

        private void __ClearStand()
        {
            m_intStandNum = 0;
        }

        /// <summary>
        /// The only place m_Static is written. The state is stored first because __CountAnim,
        /// __CountAudio and the effect toggle all read it.
        /// </summary>
        private void __SetStatic(PlayerStatic st)
        {
            m_Static = st;
            OnShow();
            __CountAnim();
            __CountAudio();
            __SwitchActivity(m_goYunEffect, st == PlayerStatic.normal && m_IsFly == false && m_IsSwimming == false);
        }

        /// <summary>
        /// Only the normal and stand states queue a voice line.
        /// </summary>
        private void __CountAudio()
        {
            if (m_Static == PlayerStatic.normal)
            {
                __RandomToAudio(21, 22);
            }
            else if (m_Static == PlayerStatic.stand)
            {
                __RandomToAudio(23, 24);
            }
        }

        /// <summary>
        /// Gives 10% audio1, 10% audio2 and 80% silence; the chosen sound plays 1 second later
        /// whatever the state is by then.
        /// </summary>
        void __RandomToAudio(int audio1, int audio2)
        {
            float ran = UnityEngine.Random.Range(0f, 100f);
            if (ran < 10f)
            {
                MainManager.Instance.DelayCall(1f, () => { MainManager.Instance.PlayAudio(audio1, false); });
            }
            else if (ran < 20f)
            {
                MainManager.Instance.DelayCall(1f, () => { MainManager.Instance.PlayAudio(audio2, false); });
            }
        }


        /// <summary>
        /// Calls SetActive only when the active flag actually changes.
        /// </summary>
        private void __SwitchActivity(GameObject go, bool bo)
        {
            if (go.activeSelf != bo)
            {
                go.SetActive(bo);
            }
        }

        /// <summary>
        /// index must lie within 0..27, the bounds of m_strAnimName.
        /// </summary>
        private void __SetAnimState(int index)
        {
            m_anim.Play(m_strAnimName[index]);

            m_curAnimState = index;
            OnShow();
        }

        /// <summary>
        /// In the normal state the priority is swimming, then flying, then airborne, then running.
        /// States not listed keep their current clip.
        /// </summary>
        private void __CountAnim()
        {
            if (m_Static == PlayerStatic.normal)
            {
                if (m_IsSwimming)
                {
                    __SetAnimState(3);
                }
                else if (m_IsFly)
                {
                    __FlyAnimHandle();
                }
                else if (m_IsInGround == false)
                {
                    __GroundAnimHandle();
                    __ShowFace(Face.excited);
                }
                else
                {
                    __RunRandom();
                }
            }
            else if (m_Static == PlayerStatic.waitfigh)
            {
                __RandomCheer();
            }
            else if (m_Static == PlayerStatic.wait)
            {
                __SetAnimState(0);
            }
            else if (m_Static == PlayerStatic.die)
            {
                __SetAnimState(16);
            }
            else if (m_Static == PlayerStatic.stand)
            {
                __StandRandom();
                __ShowFace(Face.thinking);
                //开始要求
            }
            else if (m_Static == PlayerStatic.ask)
            {
                __SetAnimState(17);
                //求助动作
            }
            else if (m_Static == PlayerStatic.win)
            {
                __SetAnimState(18);
                //跳舞
            }
        }

        private void __StandRandom()
        {
            int index = __RandomAndOne(new[] { 1, 12, 27 });
            __SetAnimState(index);
        }

        /// <summary>
        /// Gives about 70% cheer (12) and 30% cheer2 (27), with the angry face.
        /// </summary>
        private void __RandomCheer()
        {
            __ShowFace(Face.angry);
            float ran = UnityEngine.Random.Range(0f, 100f);
            if (ran > 30f)
            {
                __SetAnimState(12);
            }
            else
            {
                __SetAnimState(27);
            }
        }

        /// <summary>
        /// Returns while a run clip is already playing, so the periodic __CountAnim calls from
        /// __CheckFaceint do not restart it. Otherwise each of the five run clips gets 20%.
        /// </summary>
        private void __RunRandom()
        {
            if (m_curAnimState == 2 || m_curAnimState == 19 || m_curAnimState == 22 || m_curAnimState == 23 ||
                m_curAnimState == 24) return;
            float ran = UnityEngine.Random.Range(0f, 100f);
            __ShowFace(Face.nervous);
            if (ran > 80f)
            {
                __SetAnimState(2);
            }
            else if (ran > 60f)
            {
                __SetAnimState(19);
            }
            else if(ran > 40f)
            {
                __SetAnimState(22);
            }
            else if (ran > 20f)
            {
                __SetAnimState(23);
            }
            else
            {
                __SetAnimState(24);
            }
        }

        /// <summary>
        /// Splits 0..100 into equal slices, but 100 / arr.Length is integer division. For 3 entries
        /// onePart is 33, the bounds are 33, 66 and 99, and a roll of 99 or more falls through to
        /// arr[0], which gives it about 34%. Null or empty input returns 0, the Sit clip.
        /// </summary>
        private int __RandomAndOne(int[] arr)
        {
            if (arr == null || arr.Length == 0)
            {
                return 0;
            }

            float ran = UnityEngine.Random.Range(0f, 100f);
            float onePart = 100 / arr.Length;

            for (int i = 0; i < arr.Length; i++)
            {
                if (ran < (i + 1) * onePart)
                {
                    return arr[i];
                }
            }

            return arr[0];
        }

        /// <summary>
        /// Returns while a fly-start clip is playing; otherwise each of the four fly-start clips
        /// gets 25%.
        /// </summary>
        private void __FlyAnimHandle()
        {
            if (m_curAnimState == 4 || m_curAnimState == 5 || m_curAnimState == 20 || m_curAnimState == 21) return;
            {
                __ShowFace(Face.excited);
                float ran = UnityEngine.Random.Range(0f, 100f);
                if (ran > 75f)
                {
                    __SetAnimState(4);
                }
                else if (ran > 50f)
                {
                    __SetAnimState(5);
                }
                else if (ran > 25f)
                {
                    __SetAnimState(20);
                }
                else
                {
                    __SetAnimState(21);
                }
            }
        }

        /// <summary>
        /// Each fall-end clip (7, 8, 9) gets about a third.
        /// </summary>
        private void __GroundAnimHandle()
        {
            float ran = UnityEngine.Random.Range(0f, 100f);
            if (ran > 66.66f)
            {
                __SetAnimState(7);
            }
            else if (ran > 33.33f)
            {
                __SetAnimState(8);
            }
            else
            {
                __SetAnimState(9);
            }
        }

        private void __PickUpObj()
        {
            MainManager.Instance.CheckPickUp(__GetPlayerPos());
        }

        private void __CheckDoor()
        {
            MainManager.Instance.CheckDoor(this);
        }

        private void __BombTake()
        {
            MainManager.Instance.CheckBomb(this);
        }

        private void __CheckNail()
        {
            MainManager.Instance.CheckNail(this);
        }

        private void __TakeLadder()
        {
            MainManager.Instance.TakeLadder(this);
        }


        private void __CheckPolice()
        {
            MainManager.Instance.CheckPolice(this);
        }

        private void __CheckCars()
        {
            MainManager.Instance.CheckCars(this);
        }

        void OnShow()
        {
        }

        /// <summary>
        /// Trigger callbacks arrive for any water point; only this player's own point changes its
        /// state.
        /// </summary>
        private void __WaterPosCheck(Transform tran, bool enter)
        {
            if (this.m_tranWaterPos == tran)
            {
                __SetSwimming(enter);
            }
        }

        private void __WaterPosCheckUp(Transform tran, bool enter)
        {
            if (this.m_tranWaterPos == tran)
            {
                m_upSide = enter;
            }
        }

        /// <summary>
        /// Acts only in the normal state and only for this player's water point. An enter with play
        /// equal to this transform starts flight with that force. A call with play null ends
        /// flight. Calls naming another player's transform are ignored.
        /// </summary>
        private void __FanPosCheck(Transform tran, Transform play, bool bo, float Fouce)
        {
            if (m_Static == PlayerStatic.normal)
            {
                if (this.m_tranWaterPos == tran)
                {
                    if (bo && m_tran == play)
                    {
                        m_flFlyFouce = Fouce;
                        __SetFly(bo);
                    }
                    else if (__GetFly() && play == null)
                    {
                        __SetFly(false);
                    }
                }
            }
        }

        private void __Buoyancy()
        {
            // Swimming adds 15 units per second squared upward, with vertical speed clamped to
            // ±1.5. When the water point is flagged by __WaterPosCheckUp, the fly branch can run
            // instead.
            if (__GetSwimming() == true && m_upSide == false)
            {
                m_v2PlayerSpeed = m_riPlayer.velocity + new Vector2(0, 15) * Time.deltaTime;
                m_v2PlayerSpeed = new Vector2(m_v2PlayerSpeed.x, Mathf.Clamp(m_v2PlayerSpeed.y, -1.5f, 1.5f));
                m_riPlayer.velocity = m_v2PlayerSpeed;
            }
            else if (__GetFly() == true)
            {
                // Flight adds m_flFlyFouce per second with vertical speed clamped to ±50.
                m_v2PlayerSpeed = m_riPlayer.velocity + new Vector2(0, m_flFlyFouce) * Time.deltaTime;
                m_v2PlayerSpeed = new Vector2(m_v2PlayerSpeed.x, Mathf.Clamp(m_v2PlayerSpeed.y, -50f, 50f));
                m_riPlayer.velocity = m_v2PlayerSpeed;
            }
        }

        /// <summary>
        /// Ignores hits aimed at another transform and all hits once invincible. Life is not
        /// clamped: 100 minus 60 twice gives -20, which reaches __GoDie. A hit of exactly 100 also
        /// hides the model at once and shows DieYun at the hand.
        /// </summary>
        private void __AttackPlayer(Transform play, int ack)
        {
            if (m_tran == play && m_isInvincible == false)
            {
                __SetLife(__GetLife() - ack);
                if (ack == 100)
                {
                    m_tranPlayModel.gameObject.SetActive(false);
                    MainManager.Instance.ShowEffect("DieYun", m_tranPlayHand.transform.position, Vector3.zero, 1f,
                        null);
                }

                if (__GetLife() <= 0)
                {
                    __GoDie();
                }
            }
        }


        /// <summary>
        /// Both colliders and the physics body are turned off first, so the body no longer moves or
        /// collides while the death sequence plays.
        /// </summary>
        private void __GoDie()
        {
            m_sliLife.gameObject.SetActive(false);

            m_col2d.enabled = false;
            m_riPlayer.simulated = false;
            m_colWaterPos.enabled = false;
            if (m_goZZEffect)
            {
                MainManager.Instance.HideEffect(m_goZZEffect);
            }

            __ShowFace(Face.lost);
            MainManager.Instance.DelayCall(0.3f, () => { MainManager.Instance.PlayAudio(5, false); });
            // __SetStatic(die) already plays clip 16; the __SetAnimState(0) that follows is
            // overwritten by __CountAnim, which ends on 16 again.
            __SetStatic(PlayerStatic.die);
            MainManager.Instance.SetSecondPlayer(this);
            MainManager.Instance.CheckWin();
            __SetAnimState(0);
            // Ends the fight on the police side and drops the reference so no pending punch
            // callback hits it.
            if (m_police != null)
            {
                m_police.FighOver();
                m_police = null;
            }

            OnShow();
            __CountAnim();

            // A still-visible model means the death did not come from a 100 hit; it is hidden 1.5
            // seconds later with the same effect.
            if (m_tranPlayModel.gameObject.activeSelf)
            {
                MainManager.Instance.DelayCall(1.5f, () =>
                {
                    m_tranPlayModel.gameObject.SetActive(false);
                    MainManager.Instance.ShowEffect("DieYun", m_tranPlayHand.transform.position, Vector3.zero, 1f,
                        null);
                });
            }
            //角色死亡
        }

        /// <summary>
        /// The value goes to the slider as given; m_intLifeMax is 100.
        /// </summary>
        private void __SetLife(int life)
        {
            m_intLife = life;
            m_sliLife.value = life;
            OnShow();
        }

        private int __GetLife()
        {
            return m_intLife;
        }

        /// <summary>
        /// On the rising edge, plays sound 14 and spawns the trail parented to the root, 0.6 up and
        /// turned -90 on Z. A trail is created only while m_goFlyEffect is null.
        /// </summary>
        private void __SetFly(bool bo)
        {
            if (!m_IsFly && bo)
            {
                MainManager.Instance.PlayAudio(14, false);

                if (m_goFlyEffect==null)
                {
                    m_goFlyEffect = MainManager.Instance.ShowEffect("feixiangtuowei", Vector3.up * 0.6f,
                        new Vector3(0, 0, -90), 0f, m_tran);
                }
                
            }

            m_IsFly = bo;

            OnShow();

            __CountAnim();
            __SwitchActivity(m_goYunEffect, m_Static == PlayerStatic.normal && !m_IsFly && !m_IsSwimming);
        }

        private bool __GetFly()
        {
            return m_IsFly;
        }

        private void __SetPathIndex(int index)
        {
            m_intPath = index;

            OnShow();
        }

        private int __GetPathIndex()
        {
            return m_intPath;
        }

        /// <summary>
        /// Two-second cooldown: a face requested while m_isShowFace is false is dropped, not
        /// queued.
        /// </summary>
        private void __ShowFace(Face type)
        {
            if (m_isShowFace == true)
            {
                m_isShowFace = false;
                UIManager.Instance.ShowFace(this, type);
                MainManager.Instance.DelayCall(2, () => { m_isShowFace = true; });
            }
        }

        private void __SetSwimming(bool bo)
        {
            // Plays the splash sound and swimming face only when entering water.
            if (!m_IsSwimming && bo)
            {
                MainManager.Instance.PlayAudio(8, false);
                __ShowFace(Face.swimming);
            }

            m_IsSwimming = bo;
            OnShow();
            __CountAnim();
            __SwitchActivity(m_goYunEffect, m_Static == PlayerStatic.normal && m_IsFly == false && m_IsSwimming == false);
            // Only the leader loops sound 17 while swimming; it is stopped on every exit.
            if (lastPlayer == null)
            {
                if (bo) MainManager.Instance.PlayAudio(17, true);
                else MainManager.Instance.StopAudio(17);
            }
        }

        private bool __GetSwimming()
        {
            return this.m_IsSwimming;
        }

        /// <summary>
        /// Colliders are turned off for the climb, and Update ignores the ladder state, so the
        /// DOTween move alone drives the player. Climbing always faces right.
        /// </summary>
        private void __LadderState(Vector3 targetPos, float time)
        {
            m_col2d.enabled = false;
            m_colWaterPos.enabled = false;
            __SetStatic(PlayerStatic.ladder);
            __SetAnimState(13);
            m_tranPlayModel.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
            if (lastPlayer == null)
            {
                __LadderAudio();
            }

            __ShowFace(Face.nervous);
            m_tran.DOMove(targetPos, time).OnComplete(() =>
            {
                // The completion acts only if the state is still ladder when the tween ends.
                if (m_Static == PlayerStatic.ladder)
                {
                    // Both loop sounds are stopped because __LadderAudio picked one of them at
                    // random.
                    MainManager.Instance.StopAudio(3);
                    MainManager.Instance.StopAudio(4);

                    m_col2d.enabled = true;
                    m_colWaterPos.enabled = true;
                    m_riPlayer.velocity = Vector2.zero;
                    __SetAnimState(15);
                    __SetStatic(PlayerStatic.normal);
                    // Snaps to the exact target and clears swimming and flight, since triggers
                    // were off during the climb.
                    SetPos(targetPos);
                    MainManager.Instance.CheckFirst();
                    __CheckFaceint();
                    __SetSwimming(false);
                    __SetFly(false);
                }
            }).SetEase(Ease.Linear);
        }

        private void __LadderAudio()
        {
            if (UnityEngine.Random.Range(0f, 100f) > 50f)
            {
                MainManager.Instance.PlayAudio(3, true);
            }
            else
            {
                MainManager.Instance.PlayAudio(4, true);
            }
        }

        private void __LadderOver()
        {
        }

        /// <summary>
        /// bo true takes effect only for a follower within 1 unit of its leader and freezes it
        /// fully. bo false always restores normal and frees position while keeping rotation frozen.
        /// </summary>
        private void __FighwaitSwitch(bool bo, int index)
        {
            if (bo && lastPlayer != null)
            {
                if (Vector3.Distance(__GetPlayerPos(), lastPlayer.GetPlayerPos()) < 1f)
                {
                    __SetStatic(PlayerStatic.waitfigh);
                    m_riPlayer.velocity = Vector2.zero;
                    m_riPlayer.constraints = RigidbodyConstraints2D.FreezeAll;
                }
            }
            else if (bo == false)
            {
                __SetStatic(PlayerStatic.normal);
                m_riPlayer.constraints = RigidbodyConstraints2D.FreezeRotation;
            }
        }

        /// <summary>
        /// Entering a fight stores the police, freezes the body, zooms the view to 60 over 0.5
        /// seconds and turns toward the police. Leaving restores 74, normal movement and run clip
        /// 2.
        /// </summary>
        private void __FighingSwitch(bool bo, SinglePoliceHandle police)
        {
            if (bo)
            {
                m_police = police;
                __SetStatic(PlayerStatic.fighing);
                m_riPlayer.velocity = Vector2.zero;
                m_riPlayer.constraints = RigidbodyConstraints2D.FreezeAll;
                MainManager.Instance.SetFieldOfView(60f, 0.5f);
                __FacingTarget(m_police.GetPos());
            }
            else
            {
                m_riPlayer.constraints = RigidbodyConstraints2D.FreezeRotation;
                __SetStatic(PlayerStatic.normal);
                __SetAnimState(2);
                MainManager.Instance.SetFieldOfView(74f, 0.5f);
            }
        }

        /// <summary>
        /// A negative v means the target lies to the right.
        /// </summary>
        private void __FacingTarget(Vector3 target)
        {
            float v = (__GetPlayerPos() - target).x;

            m_isFaceRight = v < 0;
            __CheckFace();
            OnShow();
        }


        /// <summary>
        /// Accepted only from the normal state. The bomb is parented to the hand bone at local
        /// zero, and __BombOver runs 1 second later.
        /// </summary>
        private void __GetBomb(SingleBombHandle bomb)
        {
            if (m_Static == PlayerStatic.normal)
            {
                __SetStatic(PlayerStatic.TakeBomb);
                m_riPlayer.velocity = Vector2.zero;
                __SetAnimState(10);
                bomb.GetBomb().SetParent(m_tranPlayHand);
                bomb.SetLocalPos(Vector3.zero);
                bomb.SetLocalRota(Vector3.zero);
                MainManager.Instance.DelayCall(1f, __BombOver);
                // X and rotation are frozen but Y is free, so the player can still fall while
                // holding the bomb.
                m_riPlayer.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;
                __ShowFace(Face.complacent);
            }
        }


        /// <summary>
        /// Ends this player's run. It faces a point 10 units right of the car, so it turns right
        /// unless it is already more than 10 units past the car. Physics and colliders are switched
        /// off.
        /// </summary>
        private void __GetCars(SingleCarHandle car)
        {
            car.SetParent(m_tran);

            UIManager.Instance.SwitchWinBtn(true);
            __SetStatic(PlayerStatic.win);
            MainManager.Instance.CheckWin();
            __FacingTarget(car.GetPos() + new Vector3(10f, 0, 0));
            m_riPlayer.velocity = Vector2.zero;

            m_sliLife.gameObject.SetActive(false);

            m_col2d.enabled = false;
            m_riPlayer.simulated = false;
            m_colWaterPos.enabled = false;
            __ShowFace(Face.happy);
        }

        /// <summary>
        /// Runs only if the state is still TakeBomb: it explodes at the hand, checks breakables at
        /// the player, returns to running, and tints black for 2 seconds.
        /// </summary>
        private void __BombOver()
        {
            if (m_Static == PlayerStatic.TakeBomb)
            {
                MainManager.Instance.ShowEffect("BombBZ", m_tranPlayHand.transform.position, Vector3.zero, 3f, null);
                MainManager.Instance.BreakCheck(__GetPlayerPos(),false);

                __SetAnimState(2);
                __SetStatic(PlayerStatic.normal);
                m_riPlayer.constraints = RigidbodyConstraints2D.FreezeRotation;
                m_matPlayer.SetColor("_Color", Color.black);
                MainManager.Instance.DelayCall(2f, __BombAfter);
                MainManager.Instance.EnterBomb(this);
            }
        }

        void __BombAfter()
        {
            m_matPlayer.SetColor("_Color", new Color(1, 1, 1, 1));
        }

        private SaveClothes m_clothesData;

        /// <summary>
        /// Saved clothes on the root override the passed texture.
        /// </summary>
        private void __SetSkin(Texture tex)
        {
            if (m_clothesData != null)
            {
                tex = m_clothesData.tex;
            }

            if (m_matPlayer)
            {
                m_matPlayer.SetTexture("_MainTex", tex);
            }
        }

        /// <summary>
        /// Removes any earlier hair first. The saved clothes' HeadIndex overrides the argument, and
        /// the prefab is loaded from "HeadSkin/" plus that index.
        /// </summary>
        private void __SetHeadSkin(int index)
        {
            if (m_tranPlayHair != null)
            {
                MainManager.Instance.DestroyObj(m_tranPlayHair.gameObject);
                m_tranPlayHair = null;
            }

            if (m_clothesData != null)
            {
                index = m_clothesData.HeadIndex;
            }
            if (m_tranPlayHead != null && m_tranPlayModel != null)
            {
                m_tranPlayHair = MainManager.Instance.ResourcesLoad("HeadSkin/" + index).transform;
                m_tranPlayHair.position = m_tranPlayModel.position;
                m_tranPlayHair.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
                // SetParent keeps world position and rotation, so the hair keeps the pose it was
                // given here on the head bone.
                m_tranPlayHair.SetParent(m_tranPlayHead);
            }
        }

        /// <summary>
        /// Goes through SetStatic and so through __SetStatic. The effect is spawned only once and
        /// parented to the root so it moves with the player.
        /// </summary>
        void __SetStateWait()
        {
            SetStatic(PlayerStatic.wait);
            if (m_goZZEffect == null)
            {
                m_goZZEffect = MainManager.Instance.ShowEffect("PlayerZZ", m_tranPlayModel.transform.position,new Vector3(-90, 0, 0), 0.0f, null);
                m_goZZEffect.transform.SetParent(m_tran);
            }
        }

        /// <summary>
        /// Restores physics, the model and full life. It leaves the player invincible, and
        /// GroundBrush is called at the player's position.
        /// </summary>
        private void __Resurgence()
        {
            m_col2d.enabled = true;
            m_riPlayer.simulated = true;
            m_colWaterPos.enabled = true;
            m_isInvincible = true;
            m_tranPlayModel.gameObject.SetActive(true);
            __SetLife(m_intLifeMax);
            m_riPlayer.constraints = RigidbodyConstraints2D.FreezeRotation;
            SetStatic(PlayerStatic.normal);
            MainManager.Instance.GroundBrush(__GetPlayerPos(),false);

            OnShow();
        }

        /// <summary>
        /// Enters a door over 0.4 seconds. The player slides toward it while scaling to 0, then is
        /// restored to scale 1 and moved to pos, with swimming and flight cleared.
        /// </summary>
        private void __EnterDoor(Vector3 door, Vector3 pos, int index)
        {
            __EnterDoorAudio();
            m_v3DoorPos = Vector3.zero;
            // The id is recorded before the tween so __SetDoorPos ignores this door from now on.
            m_listDoor.Add(index);
            __SetStatic(PlayerStatic.Door);
            m_tran.DOMove(door, 0.4f);
            // Both tweens last 0.4 seconds; the completion hangs on the scale tween.
            m_tran.DOScale(0, 0.4f).OnComplete(() =>
            {
                m_tran.localScale = Vector3.one;
                SetPos(pos);

                MainManager.Instance.CheckFirst();
                __SetSwimming(false);
                __SetFly(false);
                __SetStatic(PlayerStatic.normal);
            });
        }

        private void __EnterDoorAudio()
        {
            float ran = UnityEngine.Random.Range(0f, 100f);
            if (ran > 66f)
            {
                MainManager.Instance.PlayAudio(29, false);
            }
            else if (ran > 33f)
            {
                MainManager.Instance.PlayAudio(30, false);
            }
            else
            {
                MainManager.Instance.PlayAudio(31, false);
            }
        }

        /// <summary>
        /// Takes a door target only for an unused id and only when the state ranks after waitfigh
        /// in PlayerStatic order.
        /// </summary>
        private void __SetDoorPos(Vector3 pos, int id)
        {
            if (m_listDoor != null && m_listDoor.Contains(id) == false)
            {
                if (m_Static > PlayerStatic.waitfigh)
                {
                    m_v3DoorPos = pos;
                }
            }
        }


        /// <summary>
        /// __SetStatic runs first while the references it uses are still set. Afterwards
        /// __GetPlayerPos returns Vector3.zero.
        /// </summary>
        private void __RemoveAtAll()
        {
            __SetStatic(PlayerStatic.die);
            Com = null;
            lastPlayer = null;
            m_anim = null;
            m_matPlayer = null;
            m_col2d = null;
            m_tranWaterPos = null;
            m_colWaterPos = null;
            m_tranPlayModel = null;
            txtLog = null;
            m_sliLife = null;
            m_listPath = null;
            m_riPlayer = null;
            m_police = null;

            MainManager.Instance.DestroyObj(m_tran.gameObject);
            m_tran = null;
        }
    }
}
