namespace UnityFramework
{
    /// <summary>
    /// Screen types. UIManager loads the prefab UI/UI&lt;name&gt; for each, e.g. UI/UITask.
    /// None means "no screen".
    /// </summary>
    public enum EUITYPE
    {
        None,
        MainMenu,
        Task,
        ExperienceActivate,
        LoadingSimple,
        LoadingGame,
        TipWindow,
        UpdateRes,
        UpgradeDialog,
        Setting,
        ParentLock,
        TeenagerLock,
        Rest,
        H5VideoPage,
        HeadDress,
        LevelReward,
        TaskGuide,
        TeachLevelChoose,
        LessonVideo,
        TeachGameOver,
        ExerciseChoose,
        ExerciseGame,
        ExerciseGameOver,
        GameCommon,
        MathWorldCityList,
        MathWorldCityMap,
        MathWorldDIY,
    }
}
