/*
 * Manages the escape car. Init finds the Car1 child and loads the saved skin under it, and
 * CheckCars hands the car to a nearby player and runs a proximity sound. DriveCar sends the car 10
 * units along +x with an animation, either at once or after two seconds. Other transforms can be
 * parented to the car so they ride along with it.
 */
using UnityEngine;
using DG.Tweening;

namespace proEscapeMasters
{
    public class SingleCarHandle
    {
        private MainMono Com;
        
        private Transform m_tranCar; //汽车位置
        private GameObject m_goCarModel; //汽车模型
        private Animator m_anim;
        private int m_intCur;
        
        /// <summary>
        /// 设置脚本
        /// </summary>
        /// <param name="com"></param>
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

        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        
        public void CheckCars(SinglePlayerHandle play)
        {
            __CheckCars(play);
        }

        
        public void SetParent(Transform tran)
        {
            __SetParent(tran);
        }

        /// <summary>
        /// 车辆离开
        /// </summary>
        /// <param name="bo"></param>
        public void DriveCar(bool bo)
        {
            __DriveCar(bo);
        }

        /// <summary>
        /// 车外观
        /// </summary>
        public void ReadCars()
        {
            __ReadCar();
        }

        public Vector3 GetPos()
        {
            // There is no null check here, so Init must have found Car1 before this is read.
            return m_tranCar.position;
        }

        private void __Init(Transform tran)
        {
            m_tranCar = tran.Find("Car1");
            __ReadCar();
        }
        /// <summary>
        /// 制定车辆模型
        /// </summary>
        private void __ReadCar()
        {
            // Reloading first destroys any previous skin, so ReadCars can swap the model at any
            // time.
            if(m_goCarModel != null)
            {
                MainManager.Instance.DestroyObj(m_goCarModel);
                m_goCarModel = null;
            }
            // The saved index is zero-based: a stored 0, or a missing key, loads CarsSkin/Car1,
            // and a stored 2 loads Car3.
            m_intCur = PlayerPrefs.GetInt("CarsCur") + 1;
            m_goCarModel = MainManager.Instance.ResourcesLoad("CarsSkin/Car" + m_intCur);
            m_goCarModel.transform.SetParent(m_tranCar);
            // Resetting local position and scale seats the model on the car anchor, whatever its
            // prefab transform holds.
            m_goCarModel.transform.localPosition = Vector3.zero;
            m_goCarModel.transform.localScale = Vector3.one;

            m_anim = m_goCarModel.GetComponent<Animator>();
        }

        private void __RemoveAtAll()
        {

        }
        private void __SetParent(Transform tran)
        {
            if (m_tranCar)
            {
                tran.SetParent(m_tranCar);
            }            
        }
        private void __CheckCars(SinglePlayerHandle play)
        {
            if(m_tranCar != null)
            {
                // A player in the normal state within 0.5 units gets the car. The check runs on
                // every call, so it repeats for as long as the player stays close.
                if(Vector3.Distance(m_tranCar.position, play.GetPlayerPos()) < 0.5f && play.GetStatic() == PlayerStatic.normal)
                {
                    play.GetCars(this);
                }
                // Only when the player has no last player set does sound 19 loop within 5 units of
                // the car and stop beyond that distance.
                if(play.GetLastPlayer() == null)
                {
                    if(Vector3.Distance(m_tranCar.position, play.GetPlayerPos()) < 5)
                    {
                        MainManager.Instance.PlayAudio(19, true);
                    }
                    else
                    {
                        MainManager.Instance.StopAudio(19);
                    }
                }               
            }           
        }

        /// <summary>
        /// 指定车辆是否离开
        /// </summary>
        /// <param name="bo">如果bo为false则在2S后发车</param>
        private void __DriveCar(bool bo)
        {
            if(m_tranCar)
            {
                // Stopping sound 19 here ends the proximity loop as soon as departure is
                // requested.
                MainManager.Instance.StopAudio(19);

                if(bo)
                {
                    __DriveCar();
                }
                else
                {
                    MainManager.Instance.DelayCall(2, () =>
                    {
                        __DriveCar();
                    });
                }
            }
        }


        private void __DriveCar()
        {
            var newWay = m_tranCar.position + new Vector3(10, 0, 0);
            // Example: a car at (3, 0, 0) tweens to (13, 0, 0) over two seconds.
            m_tranCar.DOMove(newWay, 2);

            MainManager.Instance.PlayAudio(7,false);
            // Sound 19 is stopped again because, on the delayed path, it may have been restarted
            // during the wait.
            MainManager.Instance.StopAudio(19);
            m_anim.Play("CarAnim2");
        }


    }

}
