/*
 * Holds one shared instance that wires the game's handlers together and fronts them. MainMono
 * hands it its component, and Init then builds the mouse, picture, delay, audio, effect, camera
 * and level handlers, giving each the same MainMono. Most public methods forward to one of these
 * handlers, so other code reaches them through MainManager.Instance. It also runs two callback
 * registries: a per-frame update event fired by InvokeUpdate and a bool switch event fired by
 * InvokeEFSwitch. A level state decides whether the camera gets its fixed update, and RemoveAtAll
 * clears every handler before releasing unused assets and memory.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace proEscapeMasters
{
    public class MainManager//主功能控制类
    {
        #region 变量
        private static MainManager instance;
        private MousePosHandle Mph;
        public PictureHandle PH;
        public DelayHandle DH;
        public AudioHandle AH;
        public EffectHandle EH;
        public CameraHandle CaH;
        public CustomsHandle CH;
        public MainMono Com;
        /// <summary>
        /// Maps each registered Action to the UpdateEvent wrapper built for it, so unregistering
        /// can subtract exactly that wrapper from m_UpdateEvent. The key also turns a second
        /// registration of an equal Action into a no-op.
        /// </summary>
        private Dictionary<System.Action, UpdateEvent> m_dicUpdate;
        private Dictionary<System.Action<bool>, EFSwitchEvent> m_dicEFSwitchEvent;//通过控制开关
        private delegate void UpdateEvent();
        private event UpdateEvent m_UpdateEvent;
        private delegate void EFSwitchEvent(bool bo);
        private event EFSwitchEvent m_EFSwitchEvent;
        /// <summary>
        /// Starts as Stop. FixedUpdate drives the camera only while this is Runing.
        /// </summary>
        private CustomsState curHandleType=CustomsState.Stop;
        #endregion


        #region 最外部调用函数
        /// <summary>
        /// Private constructor. The only instance is created lazily by Instance on first access.
        /// </summary>
        MainManager() { }
        public static MainManager Instance { 
            get {
                if (instance == null)
                {
                    instance = new MainManager();
                }
                return instance;    
            } 
        }
        /// <summary>
        /// Call this once, after SetComponent, because every handler copies Com here. The
        /// dictionaries come first because the DelayHandle constructor registers its update
        /// callback, and that registration is ignored while m_dicUpdate is null.
        /// </summary>
        public void Init()
        {
            m_dicUpdate = new Dictionary<System.Action, UpdateEvent>();
            m_dicEFSwitchEvent = new Dictionary<System.Action<bool>, EFSwitchEvent>();
            //鼠标控制逻辑
            Mph = new MousePosHandle();
            Mph.SetCom(Com);
            Mph.Init();//初始化
            //图片处理逻辑
            PH = new PictureHandle();
            PH.SetCom(Com);
            //延迟调用
            DH = new DelayHandle();
            //声音处理逻辑
            AH = new AudioHandle();
            AH.SetCom(Com);
            AH.Init();
            EH = new EffectHandle();
            EH.SetCom(Com);
            EH.Init();
            CaH = new CameraHandle();
            CaH.SetCom(Com);
            CH = new CustomsHandle();
            CH.SetCom(Com);
            CH.Init();//选择第一个关卡
        }
        /// <summary>
        /// Handlers are cleared first so the assets they referenced count as unused when
        /// Resources.UnloadUnusedAssets runs. That call starts an asynchronous unload, and
        /// GC.Collect then forces a managed collection straight away.
        /// </summary>
        private void __RemoveAtAll()
        {
            Mph.RemoveAtAll();
            PH.RemoveAtAll();
            DH.RemoveAtAll();
            AH.RemoveAtAll();
            EH.RemoveAtAll();
            CaH.RemoveAtAll();
            CH.RemoveAtAll();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
        #endregion


        #region  切换事件控制逻辑
        public void SetCustomsState(CustomsState type)
        {
            curHandleType=type;
        }
        public CustomsState GetCustomsState()
        {
            return curHandleType;
        }
        #endregion


        #region 更新处理逻辑
        public void RegisterUpdate(System.Action callback)
        {
            __RegisterUpdate(callback);
        }
        public void UnregisterUpdate(System.Action callback)
        {
            __UnregisterUpdate(callback);
        }
        /// <summary>
        /// MainMono.Update calls this once per frame, and callbacks run in registration order.
        /// Delegates are immutable, so a callback unregistered by another callback during this pass
        /// still runs in this pass.
        /// </summary>
        public void InvokeUpdate()
        {
            if (m_UpdateEvent != null)
            {
                m_UpdateEvent();
            }
        }

        public void RegisterEFSwitch(System.Action<bool> callback)
        {
            __RegisterEFSwitch(callback);
        }
        public void UnregisterEFSwitch(System.Action<bool> callback)
        {
            __UnregisterEFSwitch(callback);
        }
        /// <summary>
        /// Same pattern as InvokeUpdate, passing bo to each registered callback. With none
        /// registered it does nothing.
        /// </summary>
        public void InvokeEFSwitch(bool bo)
        {
            if (m_EFSwitchEvent != null)
            {
                m_EFSwitchEvent(bo);
            }
        }
        #endregion

        #region 对外提供事件操作
        public void SetComponent(MainMono com)
        {
            Com = com;
        }
        public void RemoveAtAll()
        {
            __RemoveAtAll();
        }
        #endregion

        #region 鼠标操作事件
        /// <summary>
        /// 鼠标逻辑控制，签到
        /// </summary>
        /// <param name="bo">是否显示 true ：false</param>
        public void MouseDrawSwitch(bool bo)
        {
            Mph.DrawSwitch(bo);//控制黑色遮罩的开关
        }
        #endregion

        #region 特效
        public void RemoveAtAllEffect()
        {
            EH.RemoveAtAll();
        }
        #endregion

        #region 固定更新
        /// <summary>
        /// Called from MainMono.FixedUpdate on each physics step rather than each frame.
        /// </summary>
        public void FixedUpdate()
        {
            if (curHandleType == CustomsState.Runing)
            {
                CaH.FixedUpdate();
            }
        }
        #endregion

        #region 资源文件加载
        /// <summary>
        /// 资源文件里面加载
        /// </summary>
        /// <param name="str">调用的名称</param>
        /// <param name="pos">位置</param>
        /// <param name="rota">角度</param>
        /// <param name="parent">父物体</param>
        /// <returns></returns>
        public GameObject ResourcesLoad(string str, Vector3 pos, Quaternion rota, Transform parent)
        {
            return __ResourcesLoad(str, pos, rota,parent);
        }
        /// <summary>
        /// Spawns at the world origin with no rotation and no parent, so the object sits at the
        /// scene root.
        /// </summary>
        public GameObject ResourcesLoad(string str)
        {
            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            Transform par = null;
            return __ResourcesLoad(str, pos, rot, par);
        }
        public Texture ResourcesLoadTexture(string str)
        {
            return __ResourcesLoadTexture(str);
        }

        public void DestroyObj(UnityEngine.GameObject obj)
        {
            __DestroyObj(obj);
        }
        #endregion
        #region 图片事件处理
        /// <summary>
        /// PictureHandle writes House{index}.jpg from the capture render texture. GetPicture reads
        /// that same file back for indexes that have no bundled image.
        /// </summary>
        public Texture SavePicture(int index)
        {
            return PH.SavePicture(index);
        }
        public Texture SaveWinPicture()
        {
            return PH.SaveWinPicture();
        }
        /// <summary>
        /// Goes straight to MainMono, which may load a saved file in a coroutine. In that case
        /// raw.texture is set some frames after this returns.
        /// </summary>
        public void GetPicture(int index,RawImage raw)
        {
            Com.ReadPicture(index,raw);
        }
        public void GetWinPicture(RawImage raw)
        {
            Com.ReadWinPicture(raw);
        }
        #endregion

        #region 延迟处理逻辑
        /// <summary>
        /// The countdown runs in DelayHandle's per-frame update. Keep the returned strDelay to
        /// cancel the call through RemoveAllDelay(strDelay).
        /// </summary>
        public strDelay DelayCall(float time, System.Action callback)
        {
           return DH.DelayCall(time, callback);
        }
        public void RemoveAllDelay(strDelay data)
        {
            DH.RemoveAllDelay(data);
        }
        #endregion

        #region 声音处理类事件
        public void PlayBgAudio(int index, bool loop = false)
        {
            AH.PlayBGIndex(index);
        }
        public void PlayAudio(int index, bool loop = false)
        {
            AH.PlayIndex(index,loop);
        }
        public void StopAudio(int index)
        {
            AH.StopIndex(index);
        }
        public void SwitchBgAudio(bool bo)
        {
            AH.SwitchBgAudio(bo);
        }
        public void SwitchAudio(bool bo)
        {
            AH.SwitchAudio(bo);
        }
        #endregion

        #region
        /// <summary>
        /// With lifeSeconds 0 the effect stays until HideEffect or RemoveAtAllEffect. A null parent
        /// falls back to the MainMono effect group.
        /// </summary>
        public GameObject ShowEffect(string str, Vector3 pos, Vector3 rota, float lifeSeconds = 0, Transform parent = null)
        {
            return EH.ShowEffect(str,pos,rota,lifeSeconds,parent);
        }
        public void HideEffect(GameObject obj)
        {
            EH.HideEffect(obj);
        }
        #endregion

        #region 关卡地面涂画
        public void GroundBrush(Vector3 pos, bool bo = false)
        {
            CH.GroundBrush(pos,bo);
        }
        #endregion

        #region 进入关卡
        public void EnterGame()
        {
            CH.EnterGame();
        }
        public void EnterNext()
        {
            CH.EnterNext();
        }
        public void EnterShop()
        {
            CH.TryEnterShop();
        }
        public void ExitGame()
        {
            CH.ExitGame();
        }
        public void RestartGame()
        {
            CH.RestartGame();
        }
        #endregion

        #region 摄影机处理事件
        public void SetCamera(Vector3 pos)
        {
            CaH.SetCameraPos(pos);
        }

        public void SetMandatoryCamera(Vector3 pos)
        {
            CaH.SetMandatoryCamera(pos);
        }
        public void SetMandatoryCameraRota(Vector3 rota)
        {
            CaH.SetMandatoryCameraRota(rota);
        }
        public void SetAnimCamera(Vector3 pos, float time, System.Action callback = null)
        {
            CaH.AnimSetToPos(pos, time, callback);
        }
        public void SetAnimCamera2(Vector3 pos)
        {
            CaH.AnimSetToPos2(pos);
        }
        #endregion

        #region 关卡处理逻辑事件
        public void CheckPickUp(List<SinglePlayerHandle> list)
        {
            CH.CheckPickUp(list);
        }
        public void CheckPickUp(Vector3 play)
        {
            CH.CheckPickUp(play);
        }
        public void BreakCheck(Vector3 v3,bool useClick) {
            CH.BreakCheck(v3,useClick);
        }
        public void WaterPosCheck(UnityEngine.Transform tran,bool enter) {
            CH.WaterPosCheck(tran,enter);
        }
        public void WaterPosCheckUp(UnityEngine.Transform tran,bool enter)
        {
            CH.WaterPosCheckUp(tran,enter);
        }
        public void FanPosCheck(Transform tran,Transform play,bool bo,float Fouce)
        {
            CH.FanPosCheck(tran,play,bo,Fouce);
        }
        public void CheckDoor(SinglePlayerHandle play)
        {
            CH.CheckDoor(play);
        }
        public void CheckBomb(SinglePlayerHandle play)
        {
            CH.CheckBomb(play);
        }
        public void CheckNail(SinglePlayerHandle play)
        {
            CH.CheckNail(play);
        }
        public void CheckPolice(SinglePlayerHandle play)
        {
            CH.CheckPolice(play);
        }
        public void CheckCars(SinglePlayerHandle play)
        {
            CH.CheckCars(play);
        }
        public void TakeLadder(SinglePlayerHandle play)
        {
            CH.TakeLadder(play);
        }
        public void AttackPlayer(Transform play,int ack)
        {
            CH.AttackPlayer(play,ack);
        }
        #endregion



        #region 摄影机特殊效果
        //摄影机FOV
        public void SetFieldOfView(float view,float time)
        {
            CaH.SetFieldOfView(view,time);
        }
        #endregion

        /// <summary>
        /// 传递文件过来，设置皮肤
        /// </summary>
        /// <param name="tex"></param>
        public void SetSkin(Texture tex)
        {
            CH.SetSkin(tex);
        }

        public void ReadClothes()
        {
            CH.ReadClothes();
        }
        public void ReadHead()
        {
            CH.ReadHead();
        }

        public void ToWin(bool now=false)
        {
            CH.ToWin(now);
        }
        public void ToFailed()
        {
            CH.ToFailed();
        }

        #region 保存复活时间
        public void Resurgence()
        {
            CH.Resurgence();
        }
        #endregion


        #region 通关检测
        public void CheckWin()
        {
            CH.CheckWin();
        }
        public void SetAllPlayerState(PlayerStatic state)
        {
            CH.SetAllPlayerState(state);
        }

        #endregion

        #region 延迟处理
        /// <summary>
        /// Clears all pending delays. The DH check lets this run before Init without throwing,
        /// unlike the overload that cancels a single delay.
        /// </summary>
        public void RemoveAllDelay()
        {
            if (DH != null)
            {
                DH.RemoveAtAll();
            }
        }
        #endregion

        #region 汽车
        public void DriveCar(bool now=false)
        {
            CH.DriveCar(now);
        }

        public void ReadCar() {
          
                CH.ReadCar();
        }
        #endregion

        #region 房子背景颜色控制
        public void SetCameraBgColor(Color cor)
        {
            CaH.SetCameraBgColor(cor);
        }
        #endregion


        #region

        public void EnterDoor(Vector3 pos,int id)
        {
            CH.EnterDoor(pos,id);
        }
        public Vector3 GetCarPos()
        {
            return CH.GetCarPos();
        }

        public void CheckFirst()
        {
            CH.CheckFirst();
        }

        public void EnterBomb(SinglePlayerHandle play)
        {
            CH.EnterBomb(play);
        }

        public void SetSecondPlayer(SinglePlayerHandle play)
        {
            CH.SetSecondPlayer(play);
        }
        #endregion

        #region 注册与注销功能
        /// <summary>
        /// Does nothing before Init, while m_dicUpdate is null. Delegate equality compares target
        /// and method, so unregistering needs a delegate equal to the one registered, for example
        /// the same instance method of the same object.
        /// </summary>
        private void __RegisterUpdate(System.Action callback)
        {
            if (m_dicUpdate != null)
            {
                if (!m_dicUpdate.ContainsKey(callback))
                {
                    UpdateEvent tempA = new UpdateEvent(callback);
                    m_dicUpdate.Add(callback, tempA);
                    m_UpdateEvent += tempA;
                }
            }
        }
        /// <summary>
        /// Subtracts the wrapper stored at registration and then drops the key. Unknown callbacks,
        /// and calls made before Init, are ignored.
        /// </summary>
        private void __UnregisterUpdate(System.Action callback)
        {
            if (m_dicUpdate != null)
            {
                if (m_dicUpdate.ContainsKey(callback))
                {
                    UpdateEvent calFunction = m_dicUpdate[callback];
                    m_UpdateEvent -= calFunction;
                    m_dicUpdate.Remove(callback);
                }
            }
        }

        /// <summary>
        /// Same bookkeeping as the update registry, applied to the bool switch event and its
        /// dictionary.
        /// </summary>
        private void __RegisterEFSwitch(System.Action<bool> callback)
        {
            if (m_dicEFSwitchEvent != null)
            {
                if (!m_dicEFSwitchEvent.ContainsKey(callback))
                {
                    EFSwitchEvent tempA = new EFSwitchEvent(callback);
                    m_dicEFSwitchEvent.Add(callback, tempA);
                    m_EFSwitchEvent += tempA;
                }
            }
        }
        private void __UnregisterEFSwitch(System.Action<bool> callback)
        {
            if (m_dicEFSwitchEvent != null)
            {
                if (m_dicEFSwitchEvent.ContainsKey(callback))
                {
                    EFSwitchEvent calFunction = m_dicEFSwitchEvent[callback];
                    m_EFSwitchEvent -= calFunction;
                    m_dicEFSwitchEvent.Remove(callback);
                }
            }
        }

        #endregion

        /// <summary>
        /// 资源文件里面加载
        /// </summary>
        /// <param name="str">调用的名称</param>
        /// <param name="pos">位置</param>
        /// <param name="rota">角度</param>
        /// <param name="parent">父物体</param>
        /// <returns></returns>
        private GameObject __ResourcesLoad(string str, Vector3 pos, Quaternion rota,Transform parent)
        {
            // str is a path inside a Resources folder, without the file extension. A missing asset
            // is logged and gives null. An asset that is not a GameObject also gives null through
            // the as cast, but without a log.
            Object temp = Resources.Load(str);
            if (temp!=null)
            {
              return  (Object.Instantiate(temp, pos, rota, parent) as GameObject);
            }
            Debug.Log("MainManager __ResourcesLoad Resources load target is null");
            return null;
        }


        private Texture __ResourcesLoadTexture(string str)
        {
            Object temp = Resources.Load(str);
            if (temp != null)
            {
                // An asset of another type becomes null through this cast, without the log line
                // below.
                return temp as Texture;
            }
            Debug.Log("MainManager __ResourcesLoadTexture Resources load target is null:"+str);
            return null;
        }
        private void __DestroyObj(GameObject obj)
        {
            if (obj != null)
            {
                // Destroy takes effect at the end of the current frame, so the object can still be
                // used until then.
                GameObject.Destroy(obj);
                obj = null;
            }
        }
    }
}
