namespace proEscapeMasters
{
    /// <summary>
    /// What every UI panel offers; BasePanel implements it.
    /// </summary>
    public interface IBasePanel
    {
        void ABpath(string str);
        void SetLevel(panelLevel _level);
        void Create(panelLevel _level);
        void RemoveAtAll();
        void DestroyMyself();
        void SetCom(MainMono com);
        void OnShow();
    }
}
