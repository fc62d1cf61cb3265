/*
 * Title-screen button handlers. One queues a message box with the credits text onto the static
 * GameSlot.newMsgBoxList, and the others open fixed external pages through Application.OpenURL,
 * chosen by an integer id. An id outside a handler's range does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class COTitle : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void OpenAuthorInfo()
    {
        // The box is queued by appending to the shared list rather than being displayed from here.
        GameSlot.newMsgBoxList.Add(new MsgBox("作者信息：", "甲某：主策划、程序。乙某：主美。丙某：美术、音效、配乐。丁某：编剧。", 0, false));
    }
    public void OpenQQGroup(int id)
    {
        // Ids 1–6 each map to one page; any other id falls through the switch with no action.
        switch (id)
        {
            case 1:
                {
                    Application.OpenURL("https://community.example/group/1");
                }
                break;
            case 2:
                {
                    Application.OpenURL("https://community.example/group/2");
                }
                break;
            case 3:
                {
                    Application.OpenURL("https://community.example/group/3");
                }
                break;
            case 4:
                {
                    Application.OpenURL("https://community.example/group/4");
                }
                break;
            case 5:
                {
                    Application.OpenURL("https://community.example/group/5");
                }
                break;
            case 6:
                {
                    Application.OpenURL("https://community.example/group/6");
                }
                break;
        }
    }
    public void OpenWeChatThankPage()
    {
        // Two URLs are opened one after the other, first an app scheme and then a web page;
        // OpenURL returns nothing, so the second call runs regardless of the first.
        Application.OpenURL("weixin://");
        Application.OpenURL("https://articles.example/thanks");
    }
    public void OpenBilibiliPage(int id)
    {
        // The nested checks act like a switch over ids 1–3; any other id opens nothing.
        if (id == 1)
        {
            Application.OpenURL("https://video.example/space/1");
        }
        else
        {
            if (id == 2)
            {
                Application.OpenURL("https://video.example/space/2");
            }
            else
            {
                if (id == 3)
                {
                    Application.OpenURL("https://video.example/space/3");
                }
            }
        }

    }
    
}
