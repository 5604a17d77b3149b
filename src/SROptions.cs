public class SROptions
{
    #region PATTERN

    private static readonly SROptions _current = new SROptions();
    public static SROptions Current { get { return _current; } }

    #endregion

    #region ATTRIBUTES

    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : System.Attribute
    {
        public readonly double Max;
        public readonly double Min;

        // This is a positional argument
        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class IncrementAttribute : System.Attribute
    {
        public readonly double Increment;

        // This is a positional argument
        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Method)]
    public sealed class SortAttribute : System.Attribute
    {
        public readonly int SortPriority;

        // This is a positional argument
        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : System.Attribute
    {
        public readonly string Name;

        // This is a positional argument
        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    #endregion

    [System.ComponentModel.CategoryAttribute("Ads")]
    public void HeyzapMediationTestSuite()  
    {
#if !UNITY_WEBGL
        SingletonMB<AdsManager>.Instance.ShowMediationTestSuite();
#endif
    }

    [System.ComponentModel.CategoryAttribute("Cheat")]
    public bool isInvisible
    {
        get { return Player.isInvincible; }
        set { Player.isInvincible = value; }
    }

    [System.ComponentModel.CategoryAttribute("Cheat")]
    public int gems
    {
        get { return SingletonMB<GameManager>.Instance.currencyCount; }
        set
        {
            GameManager _GameManager = SingletonMB<GameManager>.Instance;
            int _Diff = value - _GameManager.currencyCount;
            _GameManager.AddCurrency(_Diff);
        }
    }

    [System.ComponentModel.CategoryAttribute("Cheat")]
    public void UnlockAllGachaSkins()
    {
        SingletonMB<SaveManager>.Instance.UnlockAllGachaSkins();
    }

    [System.ComponentModel.CategoryAttribute("Cheat")]
    public void UnlockSecretSkin()
    {
        SingletonMB<PopupView>.Instance.ShowSimplePopup("Close to receive secret skin");
        SingletonMB<SkinManager>.Instance.UnlockSecretSkin();
    }

    [System.ComponentModel.CategoryAttribute("Cheat")]
    public bool alwaysGetSaveMe
    {
        get { return GameManager.alwaysGetSaveMe; }
        set { GameManager.alwaysGetSaveMe = value; }
    }

    [System.ComponentModel.CategoryAttribute("Cheat")]
    public bool disableMovingBlocks
    {
        get { return GameManager.disablePhases; }
        set { GameManager.disablePhases = value; }
    }
    
    [System.ComponentModel.CategoryAttribute("Debug")]
    public void DeleteSave()
    {
        UnityEngine.PlayerPrefs.DeleteAll();
        UnityEngine.Application.Quit();
    }

    [System.ComponentModel.CategoryAttribute("Debug")]
    public SimulationMode iapSimulationMode
    {
        get { return IapManager.simulationMode; }
        set { IapManager.simulationMode = value; }
    }

    [System.ComponentModel.CategoryAttribute("Debug")]
    public string scoreName
    {
        get { return GameManager.trackingName; }
        set { GameManager.trackingName = value; }
    }

    [System.ComponentModel.CategoryAttribute("Debug")]
    public bool skipGachaAnim
    {
        get { return SingletonMB<SkinManager>.Instance.noRoll; }
        set { SingletonMB<SkinManager>.Instance.noRoll = value; }
    }
    
    [System.ComponentModel.CategoryAttribute("Debug")]
    public float speedMultiplier
    {
        get { return SingletonMB<GameManager>.Instance.m_IphoneXFollowerSpeedMultiplier; }
        set { SingletonMB<GameManager>.Instance.m_IphoneXFollowerSpeedMultiplier = value; }
    }

#if PROGRESSION
    private SROptions.Mission _selectedMission;
    private int _incrementation;

    public enum Mission
    {
        CollectGacha,
        CollectGem,
        CollectGemOneRun,
        DestroyBlock,
        DestroyBlockOneRun,
        Highscore,
        KillEnemies,
        KillEnemiesOneRun,
        Play
    }

    [System.ComponentModel.CategoryAttribute("Missions Cheat")]
    public SROptions.Mission mission
    {
        get { return _selectedMission; }
        set { _selectedMission = value; }
    }

    [System.ComponentModel.CategoryAttribute("Missions Cheat")]
    public int incrementation
    {
        get { return _incrementation; }
        set { _incrementation = value; }
    }

    [System.ComponentModel.CategoryAttribute("Missions Cheat")]
    public void SetProgression()
    {
        SingletonMB<ProgressionManager>.Instance.IncrementChallenge(_selectedMission.ToString(), _incrementation);
    }
#endif

    #region PROPERTY CHANGED

    public event SROptionsPropertyChanged PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, propertyName);
    }
    
    #endregion
}
