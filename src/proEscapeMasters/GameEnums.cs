namespace proEscapeMasters
{
    /// <summary>
    /// Character state. The order is read by the code: 2 or lower cannot move, and normal comes
    /// after fighing and waitfigh.
    /// </summary>
    public enum PlayerStatic
    {
        die,
        wait,
        win,
        waitfigh,
        fighing,
        throwAPunch,
        normal,
        stand,
        ask,
        ladder,
        TakeBomb,
        Door
    }

    public enum PoliceState
    {
        wait,
        fighing,
        throwAPunch,
        die
    }

    public enum CustomsState
    {
        Stop,
        Runing
    }

    public enum panelLevel
    {
        Normal,
        Tips
    }

    /// <summary>
    /// Level palette, in the order of CommonHandle.m_strsPath.
    /// </summary>
    public enum ColorGroup
    {
        Red,
        Blue,
        Orange,
        Purple,
        Yellow
    }

    public enum Face
    {
        angry,
        complacent,
        encouraging,
        excited,
        happy,
        lost,
        nervous,
        swimming,
        thinking
    }

    public enum PickUpGravityState
    {
        Static,
        Gravity
    }

    public enum PickUpState
    {
        None,
        Key,
        Crown
    }

    /// <summary>
    /// Sound indexes of AudioHandle.
    /// </summary>
    public enum AudioType
    {
        ToolOne = 15
    }
}
