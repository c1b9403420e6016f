/*
 * Keeps one shared UIManager that opens, looks up and closes UI panels, and forwards currency
 * queries and changes to a GoldHandle object. Open panels are stored in a static dictionary keyed
 * by the full name of their type, so each panel type exists at most once. Showing a panel first
 * turns mouse drawing off and may schedule audio and ad calls. Hiding one may turn mouse drawing
 * back on through __CheckDrawSwitch. Three callback registries (money, key, crown) map each
 * caller's Action to a private wrapper delegate, so the same Action can later be found and
 * detached. Init and SetComponent must run before registering callbacks or creating panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace proEscapeMasters {

    

    public class UIManager  {
        /// <summary>
        /// Maps a type's full name, such as "proEscapeMasters.PanelMain", to its live panel
        /// instance. ShowPanel adds entries and HidePanel removes them; the entry count drives
        /// __CheckDrawSwitch.
        /// </summary>
        private static Dictionary<string, BasePanel> m_dicPanelList=new Dictionary<string, BasePanel>();
        public MainMono Com;
        /// <summary>
        /// 存储接口引用 集合
        /// </summary> 
        private Dictionary<Action<string>, MyMoneyChange> m_dicMoneyChange;
        public int MoneyExp;
        private Dictionary<Action<int>, MyKeyChange> m_dicKeyChange;
        public int KeyExp;
        private Dictionary<Action<int>, MyCrownChange> m_dicCrownChange;
        public int CrownExp;
        private GoldHandle GH;
        /// <summary>
        /// Private so that the only way to get an instance is the lazily built Instance property.
        /// </summary>
        private UIManager() {
        }
        /// <summary>
        /// Until this runs, every Register and Unregister call only logs a message, because the
        /// dictionaries are still null.
        /// </summary>
        public void Init() {
            m_dicMoneyChange = new Dictionary<Action<string>, MyMoneyChange>();
            m_dicKeyChange = new Dictionary<Action<int>, MyKeyChange>();
            m_dicCrownChange = new Dictionary<Action<int>, MyCrownChange>();
            GH = new GoldHandle();
            GH.Init();
        }
        public void RemoveAtAll() {

        }
        /// <summary>
        /// Com supplies the canvas transform for __CreatePanel and is handed to each new panel
        /// through SetCom, so it must be set before the first ShowPanel or CreatePanel.
        /// </summary>
        public void SetComponent(MainMono com) {
            Com = com;
        }
        /// <summary>
        ///  打开面板
        /// </summary>
        public T ShowPanel<T>(panelLevel level = panelLevel.Normal) where T : BasePanel, new() {
            __ShowPanelHandle<T>();
            return __ShowPanel<T>(level);

        }
        /// <summary>
        /// 关闭面板
        /// </summary>
        public void HidePanel<T>() where T : BasePanel, new() {
            __HidePanel<T>();
            __CheckDrawSwitch();
        }
        /// <summary>
        /// 取得面板
        /// </summary>
        public T GetPanel<T>() where T : BasePanel, new() {
            
            return __GetPanel<T>();
        }
        /// <summary>
        /// Loads a prefab by Resources path and places it under the canvas layer chosen by level;
        /// it returns null if the path does not load.
        /// </summary>
        public GameObject CreatePanel(string str, panelLevel level = panelLevel.Normal) {
            return __CreatePanel(str, level);
        }
        public GameObject CreateObj(string str, Transform tran) {
            return __CreateObj(str, tran);
        }
        #region Public 公共方法
        /// <summary>
        /// Currency reads and changes pass straight to the GoldHandle made in Init and return its
        /// results unchanged.
        /// </summary>
        public int GetGold() {
            return GH.GetGold();
        }
        public string GetStrGold() {
            return GH.GetStrGold();
        }
        public string CountStringGold(int money) {
           return GH.CountStringGold(money);
        }
        public bool IncomeExpensesMoney(int  money) {
            return GH.IncomeExpensesMoney(money);
        }
        /// <summary>
        /// 注册接口
        /// </summary>
        public void RegisterMoneyChange(Action<string> callback) {
            __RegisterMoneyChange(callback);
        }
        /// <summary>
        /// 删除接口
        /// </summary>
        public void UnregisterMoneyChange(Action<string> callback) {
            __UnregisterMoneyChange(callback);
        }
        /// <summary>
        /// 触发接口
        /// </summary>
        public void InvokeMoneyChange(string str) {
            if (m_MyMoneyChangeEvent != null)
                m_MyMoneyChangeEvent(str);
        }

        #endregion

        #region Key金钥匙
        /// <summary>
        /// Key callbacks follow the same register, unregister and invoke pattern as money, but
        /// carry an int.
        /// </summary>
        public void RegisterKeyChange(Action<int> callback) {
            __RegisterKeyChange(callback);
        }


        public void UnregisterKeyChange(Action<int> callback) {
            __UnregisterKeyChange(callback);
        }


        public void InvokeKeyChange(int key) {
            if (m_MyKeyChangeEvent != null)
                m_MyKeyChangeEvent(key);
        }
        #endregion
        #region 红钥匙
        /// <summary>
        /// Crown callbacks mirror the key ones, using their own dictionary and event.
        /// </summary>
        public void RegisterCrownChange(Action<int> callback) {
            __RegisterCrownChange(callback);
        }


        public void UnregisterCrownChange(Action<int> callback) {
            __UnregisterCrownChange(callback);
        }


        public void InvokeCrownChange(int crown) {
            if (m_MyCrownChangeEvent != null)
                m_MyCrownChangeEvent(crown);
        }
        #endregion
        public int GetKey() {
            return GH.GetKey();
        }
        public bool IncomeExpensesKey(int key) {
            return GH.IncomeExpensesKey(key);
        }
        public int GetCrown() {
            return GH.GetCrown();
        }
        public bool IncomeExpensesCrown(int crown) {
            return GH.IncomeExpensesCrown(crown);
        }
        public void SaveMoneyData() {
            GH.SaveMoneyData();
        }
        /// <summary>
        /// These PanelMain helpers do nothing when PanelMain is not currently open.
        /// </summary>
        public void SwitchWinBtn(bool bo) {
            __SwitchWinBtn(bo);
        }
        public void ShowFace(SinglePlayerHandle play,Face  type) {
            __ShowFace(play, type);
        }

        public void SwitchWinTitle(bool bo)
        {
           
            __SwitchWinTitle(bo);
        }
        public void Minus()
        {
            __Minus();
        }
        #region Private 私有方法
        /// <summary>
        /// The prefab is instantiated under the canvas root and then reparented, so only Normal and
        /// Tips end up under a named child.
        /// </summary>
        private GameObject __CreatePanel(string str, panelLevel level = panelLevel.Normal) {
            var load = Resources.Load(str);
            GameObject panel = null;
            if (load != null) {
                panel = GameObject.Instantiate(load, Vector3.zero, Quaternion.identity, Com.m_tranCanvas) as GameObject;
                // Any other level value leaves the panel directly under Com.m_tranCanvas.
                switch (level) {
                    case panelLevel.Normal:
                        panel.transform.SetParent(Com.m_tranCanvas.Find("Normal"));
                        break;
                    case panelLevel.Tips:
                        panel.transform.SetParent(Com.m_tranCanvas.Find("Tips"));
                        break;
                }
                // Resets the anchored position after reparenting so the panel sits at its anchor
                // inside the new parent.
                panel.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            }
            else
                Debug.Log("UIManager __Createpanel :" + str+" is not find");
            return panel;
        }

        /// <summary>
        /// Instantiates the prefab at str under the given transform; unlike __CreatePanel it has no
        /// load check.
        /// </summary>
        private  GameObject __CreateObj(string str, Transform panel) {
          return  GameObject.Instantiate(Resources.Load(str),Vector3.zero, Quaternion.identity, panel) as GameObject;
        }

        /// <summary>
        /// Builds the single instance on first access; later calls return that same object.
        /// </summary>
        public static UIManager Instance {
            get {
                if (instance == null)
                    instance = new UIManager();
                return instance;
            }
        }
        static UIManager instance;
        /// <summary>
        /// 显示UI
        /// </summary>
        private T __ShowPanel<T>(panelLevel level = panelLevel.Normal) where T : BasePanel, new() {
            var type = typeof(T);
            if (m_dicPanelList.ContainsKey(type.ToString())) {
                BasePanel pa = m_dicPanelList[type.ToString()];
                // An already active panel is returned as is, so OnShow is not repeated for it.
                if (pa != null && pa.m_myGo != null && pa.m_myGo.activeSelf==false) {
                    pa.m_myGo.SetActive(true);
                    pa.OnShow();
                }
                return pa as T;
            }
            else {
                T pa = new T();
                pa.SetCom(Com);
                pa.Create(level);
                m_dicPanelList.Add(type.ToString(), pa);
                return pa;
            }
        }
        private void __SwitchPage(panelLevel level) {
           
        }
        /// <summary>
        /// 隐藏UI
        /// </summary>
        private void __HidePanel<T>() where T : BasePanel, new() {
            // The panel destroys itself and clears its own state before its entry leaves the
            // registry; hiding a type that is not open does nothing.
            var type = typeof(T).ToString();
            if (m_dicPanelList.ContainsKey(type)) {
                m_dicPanelList[type].DestroyMyself();
                m_dicPanelList[type].RemoveAtAll();
                m_dicPanelList[type] = null;
                m_dicPanelList.Remove(type);
                // Frees assets that no object still references, such as the prefab of the panel
                // just destroyed.
                Resources.UnloadUnusedAssets();
            }
        }
        /// <summary>
        ///  取得UI
        /// </summary>
        public T __GetPanel<T>(T t=null) where T : BasePanel, new() {
            var type = typeof(T);
            if (m_dicPanelList.ContainsKey(type.ToString())) {
                return m_dicPanelList[type.ToString()] as T;
            }
            else
                return null;
        }
        /// <summary>
        /// 注册接口
        /// </summary>
        private void __RegisterMoneyChange(Action<string> callback) {
            // The check fails both before Init, when the dictionary is null, and on a duplicate
            // Action; both cases only log.
            if (m_dicMoneyChange != null && !m_dicMoneyChange.ContainsKey(callback)) {
                // The wrapper is stored so Unregister can remove exactly this delegate from the
                // event later.
                MyMoneyChange donext = new MyMoneyChange(callback.Invoke);
                m_dicMoneyChange.Add(callback, donext);
                m_MyMoneyChangeEvent += donext;
            }
            else
                Debug.Log("UIManager __RegisterMoneyChange m_dicMoneyChange is null or has Key");
        }
        /// <summary>
        /// 删除接口
        /// </summary>
        private void __UnregisterMoneyChange(Action<string> callback) {
            if (m_dicMoneyChange != null && m_dicMoneyChange.ContainsKey(callback)) {
                // Removes the stored wrapper rather than building a new delegate from callback.
                MyMoneyChange Donext = m_dicMoneyChange[callback];
                m_MyMoneyChangeEvent -= Donext;
                m_dicMoneyChange.Remove(callback);
            }else
                Debug.Log("UIManager __UnregisterMoneyChange m_dicMoneyChange is null or has Key");
        }
        /// <summary>
        /// Private delegate type behind the money event; only this class can raise it.
        /// </summary>
        private delegate void MyMoneyChange(string str);
        private event MyMoneyChange m_MyMoneyChangeEvent;
        /// <summary>
        /// 注册接口
        /// </summary>
        private void __RegisterKeyChange(Action<int> callback) {
            if (m_dicKeyChange != null && !m_dicKeyChange.ContainsKey(callback)) {
                MyKeyChange donext = new MyKeyChange(callback.Invoke);
                m_dicKeyChange.Add(callback, donext);
                m_MyKeyChangeEvent += donext;
            }
            else
                Debug.Log("UIManager __RegisterKeyChange m_dicKeyChange is null or has Key");
        }
        /// <summary>
        /// 删除接口
        /// </summary>
        private void __UnregisterKeyChange(Action<int> callback) {
            if (m_dicKeyChange != null && m_dicKeyChange.ContainsKey(callback)) {
                MyKeyChange Donext = m_dicKeyChange[callback];
                m_MyKeyChangeEvent -= Donext;
                m_dicKeyChange.Remove(callback);
            }
            else
                Debug.Log("UIManager __UnregisterKeyChange m_dicKeyChange is null or has Key");
        }
        private delegate void MyKeyChange(int key);
        private event MyKeyChange m_MyKeyChangeEvent;
        /// <summary>
        /// 注册接口
        /// </summary>
        private void __RegisterCrownChange(Action<int> callback) {
            if (m_dicCrownChange != null && !m_dicCrownChange.ContainsKey(callback)) {
                MyCrownChange donext = new MyCrownChange(callback.Invoke);
                m_dicCrownChange.Add(callback, donext);
                m_MyCrownChangeEvent += donext;
            }
            else
                Debug.Log("UIManager __RegisterCrownChange m_dicCrownChange is null or has Key");
        }
        /// <summary>
        /// 删除接口
        /// </summary>
        private void __UnregisterCrownChange(Action<int> callback) {
            if (m_dicCrownChange != null && m_dicCrownChange.ContainsKey(callback)) {
                MyCrownChange Donext = m_dicCrownChange[callback];
                m_MyCrownChangeEvent -= Donext;
                m_dicCrownChange.Remove(callback);
            }
            else
                Debug.Log("UIManager __UnregisterCrownChange m_dicCrownChange is null or has Key");
        }
        private delegate void MyCrownChange(int crown);
        private event MyCrownChange m_MyCrownChangeEvent;
        /// <summary>
        /// Turns mouse drawing off before any panel opens. __CheckDrawSwitch is what turns it back
        /// on after a hide.
        /// </summary>
        private void __ShowPanelHandle<T>() where T : BasePanel, new() {
            MainManager.Instance.MouseDrawSwitch(false);
            var panelName=typeof(T).ToString();
            // Compares full type names, so only PanelRaffle and PanelTreasureChest schedule
            // PlayAudio(10, false), 0.2 seconds later.
            if(panelName== "proEscapeMasters.PanelRaffle" || panelName== "proEscapeMasters.PanelTreasureChest")
             MainManager.Instance.DelayCall(0.2f, () => { MainManager.Instance.PlayAudio(10, false); });

            // Passes AdList entry 0 on every show; PanelWin and PanelShop also pass entry 3.
            welvabex.LyAds.openAd(Singleton<Const>.Instance.AdList[0]);
            if (panelName == "proEscapeMasters.PanelWin" || panelName == "proEscapeMasters.PanelShop")
            {
                welvabex.LyAds.openAd(Singleton<Const>.Instance.AdList[3]);
            }
        }
        /// <summary>
        /// Re-enables mouse drawing only when exactly one panel remains, that panel is PanelMain,
        /// and its GetStartStatic returns true. With PanelMain plus any other panel open, the count
        /// is 2 and drawing stays off.
        /// </summary>
        private void __CheckDrawSwitch() {
            if (m_dicPanelList.Count == 1) {
                var panelMain = __GetPanel<PanelMain>();
                if (panelMain!=null)
                {
                    if (panelMain.GetStartStatic() == true)
                    {
                        MainManager.Instance.MouseDrawSwitch(true);
                    }
                    
                }
                
            }
        }
        private void __SwitchWinBtn(bool  bo)
        {
            var panelMain = GetPanel<PanelMain>();
            if (panelMain != null)
            {
               panelMain.WinBtnSwitch(bo);
            }
        }

        private void __SwitchWinTitle(bool bo)
        {

            var panelMain = GetPanel<PanelMain>();
            if (panelMain != null)
            {
                panelMain.SwitchWinTitle(bo);
            }
        }
        /// <summary>
        /// Like the other PanelMain helpers, this uses __GetPanel and is skipped when PanelMain is
        /// not open.
        /// </summary>
        private void __ShowFace(SinglePlayerHandle play,Face  type) {
            var panelMain = __GetPanel<PanelMain>();
            if (panelMain != null) {
            panelMain.SetExpression(play, type);
            }
        }
        private void __Minus()
        {
            var panelMain = __GetPanel<PanelMain>();
            if (panelMain != null)
            {
                panelMain.Minus();
            }
        }
        #endregion
    }
}
