using UnityEngine;

/// <summary>
/// One cell of the lesson picker: its type and what it shows (a header's module is null).
/// </summary>
public class UITeachScrollItemData
{
    public EUITEACHLEVELITEMTYPE Type;
    public LevelInfo LevelInfo;
    public LessonInfo LessonInfo;
    public TeachModuleInfo TeachModuleInfo;
    public Sprite ImgLesson;
}
