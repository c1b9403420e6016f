/*
 * Manages a level's guards: Init makes one SinglePoliceHandle per child of the given root and
 * registers one update that ticks them all each frame. CheckPolice lets the first waiting guard
 * within 0.9 units of a player engage that player. Each guard then loops through wait, fighing and
 * throwAPunch: every update in fighing starts a swing that returns to fighing 2.5 seconds later.
 * The loop ends when FighOver returns the guard to wait or its 120 life points run out. Each swing
 * deals 60 damage half a second in, and damage to the guard arrives through AttackPlayer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
namespace proEscapeMasters
{
    public class PoliceHandle
    {
        private MainMono Com;
        private List<SinglePoliceHandle> m_listPolice;
        public void SetCom(MainMono com)
        {
            Com = com;
        }
        public void Init(Transform tran)
        {
            __Init(tran);
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void CheckPolice(SinglePlayerHandle play)
        {
            __CheckPolice(play);
        }
        #region Private Function.
        private void __Init(Transform trans)
        {
            // With no root the list stays null and no update is registered, so the other methods
            // do nothing; RemoveAtAll still unregisters.
            if (trans)
            {
                m_listPolice = new List<SinglePoliceHandle>();
                foreach (Transform tran in trans)
                {
                    SinglePoliceHandle single = new SinglePoliceHandle();
                    single.Init(tran);
                    m_listPolice.Add(single);
                }
                MainManager.Instance.RegisterUpdate(__Update);
            }
        }
        private void __Update()
        {
            if (m_listPolice != null && m_listPolice.Count > 0)
            {
                for (int i = 0; i < m_listPolice.Count; i++)
                {
                    m_listPolice[i].Update();
                }
            }
        }
        private void __CheckPolice(SinglePlayerHandle play)
        {
            if (m_listPolice != null && m_listPolice.Count > 0)
            {
                for (int i = 0; i < m_listPolice.Count; i++)
                {
                    if (m_listPolice[i] != null)
                    {
                        // Only one guard engages per call: the return ends the scan at the first
                        // waiting guard in range, leaving later guards alone this time.
                        if (m_listPolice[i].GetState() == PoliceState.wait && Vector3.Distance(m_listPolice[i].GetPos(), play.GetPlayerPos()) < 0.9f)
                        {
                            m_listPolice[i].EnterFighing(play);
                            return;
                        }
                    }
                }
            }
        }
        private void __RemoveAtAll()
        {
            if (m_listPolice != null && m_listPolice.Count > 0)
            {
                for (int i = 0; i < m_listPolice.Count; i++)
                {
                    m_listPolice[i].RemoveAtAll();
                }
            }
            // The list is dropped after each guard has destroyed its object, so later calls see
            // null and skip.
            m_listPolice = null;
            MainManager.Instance.UnregisterUpdate(__Update);
        }
        #endregion
    }

    public class SinglePoliceHandle
    {
        private Transform m_tran;
        private Transform m_tranPoliceModel;
        private Animator m_anim;
        private Text txtLog;
        private Slider m_sliLife;
        private SinglePlayerHandle m_PlayTarget;
        private PoliceState m_state;
        /// <summary>
        /// Set to 120 in Init, so two 60-point hits kill a guard.
        /// </summary>
        private int m_intLife;
        private string[] m_strAnimName;
        /// <summary>
        /// Becomes false half a second into a swing, once the hit is delivered, and true again when
        /// the swing ends at 2.5 seconds. EnterFighing reads it to choose between engaging at once
        /// and after a one-second delay.
        /// </summary>
        private bool IsCanAttack;//is or not can attack;
        public void Init(Transform tran)
        {
            __Init(tran);
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        public void EnterFighing(SinglePlayerHandle play)
        {
            __EnterFighing(play);
        }
        public Vector3 GetPos()
        {
            return __GetPos();
        }
        public void Update()
        {
            __Update();
        }
        public bool AttackPlayer(int attack)
        {
            return __AttackPlayer(attack);
        }
        public void FighOver()
        {
            __FighOver();
        }
        public PoliceState GetState()
        {
            return m_state;
        }
        #region Private Function.
        private void __EnterFighing(SinglePlayerHandle play)
        {
            if (m_PlayTarget == null && play != null && __GetStatic() == PoliceState.wait)
            {
                // After a landed punch the player is locked into the fight at once, but the guard
                // only returns to fighting one second later, giving the player time before the
                // next swing, and only if it is still waiting on that player by then.
                if (!IsCanAttack)//Is can attack?;
                {
                    m_PlayTarget = play;
                    m_PlayTarget.FighingSwitch(true, this);
                    MainManager.Instance.DelayCall(1, () =>
                    {
                        if (__GetStatic() == PoliceState.wait && m_PlayTarget == play)
                            __SetStatic(PoliceState.fighing);
                    });
                    return;
                }
                // With IsCanAttack true the guard engages at once, but only a player who is normal
                // or stand; any other player state leaves the guard waiting.
                if (play.GetStatic() == PlayerStatic.normal || play.GetStatic() == PlayerStatic.stand)//Player state == normal|| stand;
                {
                    m_PlayTarget = play;
                    __SetStatic(PoliceState.fighing);
                    m_PlayTarget.FighingSwitch(true, this);
                }
            }
        }
        private void __FighOver()
        {
            if (__GetStatic() == PoliceState.throwAPunch || __GetStatic() == PoliceState.fighing)
            {
                // Clearing the target first lets the delayed check below see whether a new fight
                // began within the second before resetting the field of view to 74.
                m_PlayTarget = null;
                __SetStatic(PoliceState.wait);
                MainManager.Instance.SetAllPlayerState(PlayerStatic.normal);
                MainManager.Instance.DelayCall(1, () =>
                {
                    if (m_PlayTarget == null)
                    {
                        MainManager.Instance.SetFieldOfView(74, 0.5f);
                    }
                });
            }
        }
        private void __RemoveAtAll()
        {
            // Destroys the guard's whole object; afterwards GetPos returns Vector3.zero because
            // the transform reference is null.
            MainManager.Instance.DestroyObj(m_tran.gameObject);
            m_tran = null;
            m_tranPoliceModel = null;
            m_anim = null;
            txtLog = null;
            m_sliLife = null;
            m_PlayTarget = null;
        }
        private Vector3 __GetPos()
        {
            if (m_tran != null)
                return m_tran.position;
            return Vector3.zero;
        }
        private void __Init(Transform trans)
        {
            m_tran = trans;
            // The guard object needs children js_Skin, Canvas/Text and Canvas/Slider; if one is
            // missing, Find returns null and Init throws.
            m_tranPoliceModel = trans.Find("js_Skin").transform;
            m_anim = m_tranPoliceModel.GetComponent<Animator>();
            txtLog = trans.Find("Canvas/Text").GetComponent<Text>();
            m_sliLife = trans.Find("Canvas/Slider").GetComponent<Slider>();
            m_intLife = 120;
            // Animation indices used below: 0 is the stand pose, 1 and 3 are the two attack poses,
            // and 2 plays on death.
            m_strAnimName = new string[] { "Stand", "attack1", "siwang", "attack2" };
            m_sliLife.gameObject.SetActive(false);
            IsCanAttack = true;
            __SetAnimState(0);
            Show();
        }
        private void __SetStatic(PoliceState state)
        {
            m_state = state;
            Show();
        }
        private PoliceState __GetStatic()
        {
            return m_state;
        }
        private void __Update()
        {
            // Only fighing starts a swing, and the swing moves the guard to throwAPunch at once,
            // so it starts once per cycle rather than every frame.
            if (__GetStatic() == PoliceState.fighing)
            {
                __FighingHandle();
            }
        }
        private void __FighingHandle()
        {
            if (__GetStatic() == PoliceState.fighing && m_PlayTarget != null)
            {
                __FighAudio();
                __SetStatic(PoliceState.throwAPunch);
                // One swing: at 0 s sound, pose and throwAPunch; at 0.5 s 60 damage to the target
                // unless the guard has died meanwhile; at 2.5 s __ThrowAPunchOver returns to
                // fighing and the next update starts another swing.
                MainManager.Instance.DelayCall(0.5f, () =>
                {
                    if (m_PlayTarget != null)
                    {
                        if (__GetStatic() != PoliceState.die)
                            m_PlayTarget.AttackPlayer(60);
                        IsCanAttack = false;
                    }
                });
                MainManager.Instance.DelayCall(2.5f, __ThrowAPunchOver);
                AttackPose();
            }
        }
        private void __FighAudio()
        {
            // The range splits into thirds: above 66 plays sound 11, above 33 plays 12, and the
            // rest plays 13.
            float _rate = UnityEngine.Random.Range(0f, 100f);
            if (_rate > 66)
            {
                MainManager.Instance.PlayAudio(11, false);
            }
            else if (_rate > 33)
            {
                MainManager.Instance.PlayAudio(12, false);
            }
            else
            {
                MainManager.Instance.PlayAudio(13, false);
            }
        }
        private void AttackPose()
        {
            if (UnityEngine.Random.Range(0f, 100f) > 50)
            {
                __SetAnimState(1);
            }
            else
            {
                __SetAnimState(3);
            }
        }
        private void __ThrowAPunchOver()
        {
            IsCanAttack = true;
            // If FighOver ran during the swing the state is now wait, so only the stand animation
            // comes back and no new swing follows.
            if (__GetStatic() == PoliceState.throwAPunch)
            {
                __SetStatic(PoliceState.fighing);
                __SetAnimState(0);
            }
            else if (__GetStatic() == PoliceState.wait)
            {
                __SetAnimState(0);
            }
        }
        private void Show()
        {
            if (txtLog != null)
                txtLog.text = "";
            if (m_sliLife)
                m_sliLife.value = m_intLife;
        }
        private void __SetAnimState(int index)
        {
            m_anim.Play(m_strAnimName[index]);
        }
        /// <summary>
        /// Damage dealt to this guard; returns true while it survives and false on the killing
        /// blow. Example: 120 - 60 = 60 returns true, and a second 60 gives 0 and starts the death
        /// sequence.
        /// </summary>
        private bool __AttackPlayer(int attack)
        {
            if (!m_sliLife.gameObject.activeSelf)
                m_sliLife.gameObject.SetActive(true);
            m_intLife -= attack;
            Show();
            if (m_intLife <= 0)
            {
                MainManager.Instance.DelayCall(0.3f, () =>
                {
                    MainManager.Instance.PlayAudio(5, false);
                });
                // Setting die at once stops new swings in __Update and makes a pending swing skip
                // its damage. The sound follows at 0.3 s, the player is freed at 0.5 s, and the
                // model is hidden with an effect at 2 s.
                __SetStatic(PoliceState.die);
                m_sliLife.gameObject.SetActive(false);
                MainManager.Instance.SetFieldOfView(74, 0.5f);
                __SetAnimState(2);
                MainManager.Instance.DelayCall(2, () =>
                {
                    m_tranPoliceModel.gameObject.SetActive(false);
                    MainManager.Instance.ShowEffect("DieYun", m_tranPoliceModel.transform.position, Vector3.zero, 1f);
                });
                MainManager.Instance.DelayCall(0.5f, () =>
                {
                    if (m_PlayTarget != null)
                    {
                        m_PlayTarget.FighingSwitch(false, null);
                        m_PlayTarget = null;
                        MainManager.Instance.SetAllPlayerState(PlayerStatic.normal);
                    }
                });
                return false;
            }
            else
                return true;
        }
        #endregion
    }
}
