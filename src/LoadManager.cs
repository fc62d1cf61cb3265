/*
 * Drives the startup load as a chain of coroutines: the language pack, then the map XML, then the
 * story text, then the item and hero textures. Each stage is started only when the previous one
 * parsed without error. Any failure shows an error bullet and sets the scene state to
 * loadingFailed, which ends the chain. File paths are built from the current language, so that
 * value must be set before Start runs. Update polls GameStatus.hasLoadMapData, which is set only
 * at the end of the chain, to fill the abyss hero list once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadManager : MonoBehaviour
{
    bool hasLoadUITexts = false;

    [SerializeField]    //加载道具图片
        private List<Texture2D> itemTextures = new List<Texture2D>();
    [SerializeField]    //加载深渊英雄图片
        private List<Texture2D> abyssHeroPanel = new List<Texture2D>();
    [SerializeField]    //加载深渊英雄头像
        private List<Texture2D> abyssHeroPic = new List<Texture2D>();

    [SerializeField]
    private GameObject abyssChooseListPanel;
    [SerializeField]
    private GameObject innerVersionStr;

    static public bool isAllHeroOpenCheatOn = false;
    /// <summary>
    /// Set in Start from whether the innerVersionStr object is active in the scene, so scene setup
    /// rather than data decides it.
    /// </summary>
    static public bool isInnerVersion = false;

    static public bool IsAllHeroOpen
    {
        get
        {
            if (isAllHeroOpenCheatOn || isInnerVersion)
            {
                return true;
            }
            return false;
        }
    }

    void Start()
    {
       
        // Windows gets a 540×960 window; every other platform gets the same size full screen.
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            Screen.SetResolution(540, 960, false);
        }
        else
        {
            Screen.SetResolution(540, 960, true);
        }

        if(innerVersionStr.activeSelf)
        {
            isInnerVersion = true;
        }
        else
        {
            isInnerVersion = false;
        }

        // GameSlot.InitData runs before the load chain, which ends with GameSlot.LoadGlobalSlot.
        GameSlot.InitData();
        StartLoad();
    }

    // Update is called once per frame
    void Update()
    {
        // The flag makes InitBarList run only once, on the first frame after the whole load chain
        // has finished.
        if (hasLoadUITexts == false)
        {
            if (GameStatus.hasLoadMapData == true)
            {
                hasLoadUITexts = true;
                abyssChooseListPanel.GetComponent<COAbyss>().InitBarList();
            }
        }
    }

    void StartLoad()
    {
        StopCoroutine("LoadLanguagePack");  //Stop从上次加载继续loadPack，因为语言字符串还没有加载，不是需要的状态
        StartCoroutine("LoadLanguagePack");
    }
    /// <summary>
    /// Each StartLoad helper stops any running instance of its coroutine by name before starting a
    /// fresh one, so at most one copy of each stage runs.
    /// </summary>
    void StartLoadMap()
    {
        StopCoroutine("LoadMapData");
        StartCoroutine("LoadMapData");
    }
    void StartLoadStory()
    {
        StopCoroutine("LoadStory");
        StartCoroutine("LoadStory");
    }
    void StartLoadPics()
    {
        StopCoroutine("LoadPics");
        StartCoroutine("LoadPics");
    }

    IEnumerator LoadLanguagePack()
    {
        string url = "";

        //windows
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            url = "file://" + Application.dataPath + "/StreamingAssets/" + GameStatus.currentLanguageType.ToString() + "_pack.txt";
        }
        //android
        else if (Application.platform == RuntimePlatform.Android)
        {
            // On Android streamingAssetsPath is already a URL into the package, so no prefix is
            // added; on any other platform url stays empty.
            url = Application.streamingAssetsPath + "/" + GameStatus.currentLanguageType.ToString() + "_pack.txt";
        }

        WWW www = new WWW(url);
        yield return www;

        if (www != null && string.IsNullOrEmpty(www.error))
        {
            SentenceBank.LoadData(www.text);
            // Only errorId 0 lets the chain continue to the map stage.
            if (SentenceBank.errorId == 0)
            {
                print("language pack 1st success");
                GameStatus.hasLoadLanguage = true;
                StartLoadMap();
            }
            else
            {
                print("analyze language pack failed");
                TextBullet.printErrorInfoBullet("analyze language pack failed");
                GameStatus.CurrentSceneState = SceneState.loadingFailed;
            }
        }
        else
        {
            print("load language pack outside failed");
            TextBullet.printErrorInfoBullet("load language pack outside failed");
            GameStatus.CurrentSceneState = SceneState.loadingFailed;
        }
    }

    IEnumerator LoadMapData()
    {
        string url = "";
        //windows
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            url = "file://" + Application.dataPath + "/StreamingAssets/" + GameStatus.currentLanguageType.ToString() + "_mapdata.xml";
        }
        //android
        else if (Application.platform == RuntimePlatform.Android)
        {
            url = Application.streamingAssetsPath + "/" + GameStatus.currentLanguageType.ToString() + "_mapdata.xml";
        }

        WWW www = new WWW(url);
        yield return www;

        if (www != null && string.IsNullOrEmpty(www.error))
        {
            string str = www.text;

            try
            {
                MapDataLib.Load(str);
                print("map 1st success");
                // A positive errorId after a successful parse still fails the load.
                if (MapDataLib.errorId > 0)
                {
                    TextBullet.printErrorInfoBullet("map xml error");
                    GameStatus.CurrentSceneState = SceneState.loadingFailed;
                }
                else
                {
                    StartLoadStory();
                }
            }
            catch (System.Xml.XmlException e)
            {
                print(e.Message);
                try
                {
                    // The second attempt drops the first character of the text, so a single
                    // leading character the XML parser rejects, such as a byte-order mark, is
                    // skipped; a second XmlException fails the load with its message.
                    MapDataLib.Load(str.Remove(0, 1));
                    print("map 2nd success");
                    if (MapDataLib.errorId > 0)
                    {
                        TextBullet.printErrorInfoBullet("map xml error");
                        GameStatus.CurrentSceneState = SceneState.loadingFailed;
                    }
                    else
                    {
                        StartLoadStory();
                    }
                }
                catch (System.Xml.XmlException err)
                {
                    print(err.Message);
                    TextBullet.printErrorInfoBullet(err.Message);
                    GameStatus.CurrentSceneState = SceneState.loadingFailed;
                }
            }
        }
        else
        {
            print("load map outside failed");
            TextBullet.printErrorInfoBullet("load map outside failed");
            GameStatus.CurrentSceneState = SceneState.loadingFailed;
        }
    }

    IEnumerator LoadStory()
    {
        string url = "";
        //windows
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            url = "file://" + Application.dataPath + "/StreamingAssets/" + GameStatus.currentLanguageType.ToString() + "_story.txt";
        }
        //android
        else if (Application.platform == RuntimePlatform.Android)
        {
            url = Application.streamingAssetsPath + "/" + GameStatus.currentLanguageType.ToString() + "_story.txt";
        }

        WWW www = new WWW(url);
        yield return www;

        if (www != null && string.IsNullOrEmpty(www.error))
        {
            string str = www.text;

            try
            {
                // Unlike the map stage, any exception from MapStory.Load fails the load, with no
                // retry.
                MapStory.Load(str);

                if (MapStory.errorId > 0)
                {
                    TextBullet.printErrorInfoBullet("story txt error");
                    GameStatus.CurrentSceneState = SceneState.loadingFailed;
                }
                else
                {
                    StartLoadPics();
                }
            }
            catch
            {
                TextBullet.printErrorInfoBullet("story load error");
                GameStatus.CurrentSceneState = SceneState.loadingFailed;
            }
        }
        else
        {
            TextBullet.printErrorInfoBullet("load story outside failed");
            GameStatus.CurrentSceneState = SceneState.loadingFailed;
        }
    }

    IEnumerator LoadPics()
    {
        
        yield return 0;

        int result = 0;
        // --------------------游戏世界图片读取结束--------------------
        LoadAndMakeTex();

        if (result == 0)
        {
            // hasLoadMapData is set only here, after the textures exist, so it marks the end of
            // the whole chain for Update.
            GameStatus.hasLoadMapData = true;
            GameSlot.LoadGlobalSlot();
        }
    }

    /// <summary>
    /// Gives every item a texture from the serialized itemTextures list, indexed by 1-based picture
    /// ids, then copies the serialized hero panel and portrait textures into MapDataAbyss's static
    /// lists, replacing their previous contents. GetPixel needs the source textures to be readable.
    /// </summary>
    void LoadAndMakeTex()
    {
        int count = MapDataLib.mdItemLib.item.Count;
        for (int i = 1; i <= count; i++)
        {
            // Every item must have at least one picture id; ids beyond the second are ignored.
            int picId1 = MapDataLib.mdItemLib.item[i - 1].picIdList[0];
            int picId2 = 0;
            if (MapDataLib.mdItemLib.item[i - 1].picIdList.Count >= 2)
            {
                picId2 = MapDataLib.mdItemLib.item[i - 1].picIdList[1];
            }

            if (MapDataLib.mdItemLib.item[i - 1].picIdList.Count == 1)
            {
                // A single id reuses the shared texture directly, so no new texture is created.
                MapDataLib.mdItemLib.item[i - 1].pic = itemTextures[picId1 - 1];
            }
            else
            {
                // Two ids build a 112×112 composite: the first picture is copied whole, then the
                // second is drawn at half size into the upper-right quarter, because Unity pixel
                // coordinates start at the bottom left.
                Texture2D newTex = new Texture2D(112, 112);
                for (int x = 1; x <= 112; x++)
                {
                    for (int y = 1; y <= 112; y++)
                    {
                        newTex.SetPixel(x - 1, y - 1, itemTextures[picId1 - 1].GetPixel(x - 1, y - 1));
                    }
                }

                for (int x = 57; x <= 112; x++)
                {
                    for (int y = 57; y <= 112; y++)
                    {
                        // Loop index x = 57..112 writes pixel x−1 = 56..111 and samples the second
                        // picture at (x−57)*2 = 0,2,…,110, a 2:1 downscale; source pixels with
                        // alpha ≤ 0.01 are skipped so the base picture shows through.
                        if (itemTextures[picId2 - 1].GetPixel((x - 57) * 2, (y - 57) * 2).a > 0.01f)
                        {
                            newTex.SetPixel(x - 1, y - 1, itemTextures[picId2 - 1].GetPixel((x - 57) * 2, (y - 57) * 2));
                        }
                    }
                }

                // Apply uploads the SetPixel changes; without it the texture would not show them.
                newTex.Apply();

                MapDataLib.mdItemLib.item[i - 1].pic = newTex;
            }
        }

        count = abyssHeroPanel.Count;
        MapDataAbyss.abyssHeroPanel.Clear();
        for (int i = 1; i <= count; i++)
        {
            MapDataAbyss.abyssHeroPanel.Add(abyssHeroPanel[i - 1]);
        }
        count = abyssHeroPic.Count;
        MapDataAbyss.abyssHeroPic.Clear();
        for (int i = 1; i <= count; i++)
        {
            MapDataAbyss.abyssHeroPic.Add(abyssHeroPic[i - 1]);
        }
    }
}
