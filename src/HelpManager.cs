/*
 * Pages through help panels one at a time, wrapping at both ends. The newest instance survives
 * scene loads and starts hidden; OpenHelp resets to the first page, ChangePage steps between pages
 * and CloseHelp hides the panel.
 */
using UnityEngine;

public class HelpManager : MonoBehaviour 
{
    public GameObject[] mPages;
    public static HelpManager Instance;
    private int mPageIndex;

    void Awake() 
    {
        // A newer copy destroys the older one, so the last loaded instance is kept.
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
        gameObject.SetActive(false);
    }
   
    public void ChangePage(bool _pageLeft)
    {
        TitleSceneManager.instance.PlaySoftClick();

        int _prevIndex = mPageIndex;

        if (_pageLeft)
        {
            mPageIndex--;
            // With four pages, going left from 0 gives 3 and going right from 3 gives 0.
            if (mPageIndex < 0)
            {
                mPageIndex = mPages.Length-1;
            }
        }
        else
        {
            mPageIndex++;
            if (mPageIndex >= mPages.Length)
            {
                mPageIndex = 0;
            }
        }

        mPages[_prevIndex].SetActive(false);
        mPages[mPageIndex].SetActive(true);
    }

    public void CloseHelp()
    {
        TitleSceneManager.instance.PlaySoftClick();
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Opens the help and brings up the first menu
    /// </summary>
    public void OpenHelp()
    {
         mPageIndex =0;
        for (int i = 1; i < mPages.Length; i++)
        {
            mPages[i].SetActive(false);
        }

        
        mPages[0].SetActive(true);
        gameObject.SetActive(true);
        GoogleAnalyticsV3.instance.LogScreen("HelpMenu");
    }
}
