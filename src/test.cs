/*
 * Tests image loading from device storage. OnClick reads big.png and small.png from a test folder
 * under persistentDataPath and shows each picture both as a RawImage texture and as a Sprite. The
 * coroutines either load the same pictures from StreamingAssets with UnityWebRequest, or copy them
 * into that test folder, which is where OnClick expects them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;
using UnityFramework;
using System.IO;

public class test : MonoBehaviour {

    public Image Img_Big;
    public Image Img_Small;
    public RawImage RawImg_Big;
    public RawImage RawImg_Small;
    public Button Btn;
    public Text Txt;

    private void Start()
    {
        DeviceEventHandle.Instance.CallFunction("HideSplash");
    }

    void OnEnable () {
        // Paired with the removal in OnDisable, so re-enabling the object does not add a second
        // listener.
        Btn.onClick.AddListener(OnClick);
    }

    private void OnDisable()
    {
        Btn.onClick.RemoveListener(OnClick);
    }

    private void OnDestroy()
    {
    }

    public void OnClick()
    {
        Debug.Log("onclick");
        string srcRootName = Path.Combine(Application.persistentDataPath, "test");
        Texture2D myTex = FileTool.LoadTextureFile(srcRootName, "big.png"); 
        RawImg_Big.texture = myTex;
        // The sprite rectangle is fixed at 1540 by 1040, so the loaded texture must be at least
        // that size; small.png likewise needs 770 by 520.
        Sprite mySp = Sprite.Create(myTex, new Rect(0, 0, 1540, 1040), Vector2.zero);
        Img_Big.sprite = mySp;

        myTex = FileTool.LoadTextureFile(srcRootName, "small.png");
        RawImg_Small.texture = myTex;
        mySp = Sprite.Create(myTex, new Rect(0, 0, 770, 520), Vector2.zero);
        Img_Small.sprite = mySp;
    }

    IEnumerator DoLoad()
    {
        string srcPath = Path.Combine(Application.streamingAssetsPath, "small.png");

        Texture2D unityIcon;
        // StreamingAssets is read through UnityWebRequest because on some platforms it is not a
        // plain folder that file APIs can open.
        using (UnityWebRequest load = UnityWebRequest.Get(srcPath))
        {
            yield return load.SendWebRequest();
            // LoadImage replaces the 2x2 size with the PNG's own dimensions.
            unityIcon = new Texture2D(2, 2);
            unityIcon.LoadImage(load.downloadHandler.data);
            RawImg_Small.texture = unityIcon;

            srcPath = Path.Combine(Application.streamingAssetsPath, "big.png");
            using (UnityWebRequest bigLoad = UnityWebRequest.Get(srcPath))
            {
                yield return bigLoad.SendWebRequest();
                unityIcon = new Texture2D(2, 2);
                unityIcon.LoadImage(bigLoad.downloadHandler.data);
            }
        }
        RawImg_Big.texture = unityIcon;
    }

    IEnumerator DoCopy()
    {
        string dirPath = Path.Combine(Application.persistentDataPath, "test");
        string srcPath1 = Path.Combine(Application.streamingAssetsPath, "big.png");
        string targetPath = Path.Combine(dirPath, "big.png");
        // Any existing copy is deleted first, so a failed copy leaves no stale file behind.
        if (File.Exists(targetPath))
            File.Delete(targetPath);
        yield return CopyFileToPath(srcPath1, dirPath, "big.png");

        string srcPath2 = Path.Combine(Application.streamingAssetsPath, "small.png");
        string targetPath2 = Path.Combine(dirPath, "small.png");
        if (File.Exists(targetPath2))
            File.Delete(targetPath2);
        yield return CopyFileToPath(srcPath2, dirPath, "small.png"); 
    }

    IEnumerator CopyFileToPath(string filePath,string toPath, string fileName)
    {
        using(UnityWebRequest load = UnityWebRequest.Get(filePath))
        {
            yield return load.SendWebRequest();
            // On a network error or an empty body nothing is written, and the coroutine simply
            // ends.
            if (load.isNetworkError)
            {
                yield break;
            }
            else
            {
                if(load.downloadHandler.data.Length == 0)
                {
                    yield break;
                }
                FileTool.WriteBytes(toPath, fileName, load.downloadHandler.data);
            }
        }
    }
}
