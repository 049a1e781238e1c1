/*
 * Shows the end-of-song result. On enable it turns the final score's share of the total into zero
 * to six half-stars and hides every result element. On the next Update it saves the points and
 * stars for the song and reveals three stars one after another with a shrinking pop. One second
 * later it shows the score, the song name and both buttons. mFinalScore, mTotalScore and
 * mCurrentSong must be set before the panel is enabled, because OnEnable reads them at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CompletePanelController : MonoBehaviour {

	public Image Star1;
    public Image Star2;
    public Image Star3;

    public Sprite StarOn;
    public Sprite StarHalfOn;
    public Sprite StarOff;

    public Text mScoreText;
    public Text mSongNameText;

    public GameObject RestartBtn;
    public GameObject SongBookBtn;

    [HideInInspector]
    public int mFinalScore;

    [HideInInspector]
    public int mTotalScore;

    /// <summary>
    /// Ranges from 0 to 6; each star equals two half-stars.
    /// </summary>
    int mHalfStars;
    bool showResultAnima;

    [HideInInspector]
    public Item mCurrentSong;

    void OnEnable()
    {
        // A zero total gives no stars rather than dividing into nothing.
        if (mTotalScore == 0)
        {
            mHalfStars = 0;
        }
        else if (mFinalScore > mTotalScore * 0.9f)
        {
            mHalfStars = 6;
        }
        else if (mFinalScore > mTotalScore * 0.7)
        {
            mHalfStars = 5;
        }
        else if (mFinalScore > mTotalScore * 0.5)
        {
            mHalfStars = 4;
        }
        else if (mFinalScore > mTotalScore * 0.35)
        {
            mHalfStars = 3;
        }
        else if (mFinalScore > mTotalScore * 0.2)
        {
            mHalfStars = 2;
        }
        else if (mFinalScore > mTotalScore * 0.1)
        {
            mHalfStars = 1;
        }
        else { 
            mHalfStars = 0;
        }
        Debug.Log("mTotalScore: " + mTotalScore + ", stars: " + mHalfStars);
        // The flag defers the save and animation to the next Update; OnDisable clears it, so
        // disabling before that frame skips both.
        showResultAnima = true;
        Star1.gameObject.SetActive(false);
        Star2.gameObject.SetActive(false);
        Star3.gameObject.SetActive(false);
        mScoreText.gameObject.SetActive(false);
        mSongNameText.gameObject.SetActive(false);

        RestartBtn.SetActive(false);
        SongBookBtn.SetActive(false);
    }

    void OnDisable()
    {
        showResultAnima = false;
    }   
    void Update () {
        if (showResultAnima)
        {
            // Cleared first so the sequence runs once per enable.
            showResultAnima = false;
            SaveScore();
            UpdateStar();
            UpdateScore();
        }
    }

    void UpdateStar()
    {
        Star1.sprite = StarOff;
        Star2.sprite = StarOff;
        Star2.sprite = StarOff;

        // Star n is full when mHalfStars is at least 2n and half-lit when it equals 2n - 1; values
        // above 6 fall to default and show three full stars.
        switch (mHalfStars)
        {
            case 0:
                {
                    StartCoroutine(UpdateImage(Star1, StarOff, 0.3f));
                    StartCoroutine(UpdateImage(Star2, StarOff, 0.6f));
                    StartCoroutine(UpdateImage(Star3, StarOff, 0.9f));
                    break;
                }
            case 1:
                {
                    StartCoroutine(UpdateImage(Star1, StarHalfOn, 0.3f));
                    StartCoroutine(UpdateImage(Star2, StarOff, 0.6f));
                    StartCoroutine(UpdateImage(Star3, StarOff, 0.9f));
                    break;
                }
            case 2:
                {
                    StartCoroutine(UpdateImage(Star1, StarOn, 0.3f));
                    StartCoroutine(UpdateImage(Star2, StarOff, 0.6f));
                    StartCoroutine(UpdateImage(Star3, StarOff, 0.9f));
                    break;
                }
            case 3:
                {
                    StartCoroutine(UpdateImage(Star1, StarOn, 0.3f));
                    StartCoroutine(UpdateImage(Star2, StarHalfOn, 0.6f));
                    StartCoroutine(UpdateImage(Star3, StarOff, 0.9f));
                    break;
                }
            case 4:
                {
                    StartCoroutine(UpdateImage(Star1, StarOn, 0.3f));
                    StartCoroutine(UpdateImage(Star2, StarOn, 0.6f));
                    StartCoroutine(UpdateImage(Star3, StarOff, 0.9f));
                    break;
                }
            case 5:
                {
                    StartCoroutine(UpdateImage(Star1, StarOn, 0.3f));
                    StartCoroutine(UpdateImage(Star2, StarOn, 0.6f));
                    StartCoroutine(UpdateImage(Star3, StarHalfOn, 0.9f));
                    break;
                }
            case 6:
            default:
                {
                    StartCoroutine(UpdateImage(Star1, StarOn, 0.3f));
                    StartCoroutine(UpdateImage(Star2, StarOn, 0.6f));
                    StartCoroutine(UpdateImage(Star3, StarOn, 0.9f));
                    break;
                }    
        }
    }

    void UpdateScore()
    {
        mScoreText.text = mFinalScore.ToString();

        if(mCurrentSong.preload_song == 0)
        {
            mSongNameText.text = mCurrentSong.songName;
        }
        else
        {
            mSongNameText.text = mCurrentSong.songName;
        }
        // Called by method name after 1.0 s; by then all three star coroutines have begun, the
        // last at 0.9 s.
        Invoke("ShowResultInfo", 1.0f);
    }

    void SaveScore()
    {
        if (mCurrentSong != null)
        {
            string songPath;
            // preload_song 0 keys the song by its relative file path; other values key it by
            // urlload_song.
            if (mCurrentSong.preload_song == 0)
            {
                songPath = mCurrentSong.fileRelativePath;
            }
            else {
                songPath = mCurrentSong.urlload_song;
            }
            // Only file types 0 and 1 store results; other songs are shown but not saved.
            if (mCurrentSong.mFileType == 1 || mCurrentSong.mFileType == 0)
            {
                SQLiteSingleton.getInstance().UpdateSongInfoBestPoints(songPath, mFinalScore);
                SQLiteSingleton.getInstance().UpdateSongInfoBestStars(songPath, mHalfStars);
            }
        }
    }

    void ShowResultInfo()
    {
        mScoreText.gameObject.SetActive(true);
        mSongNameText.gameObject.SetActive(true);
        RestartBtn.SetActive(true);
        SongBookBtn.SetActive(true);
    }

    /// <summary>
    /// Waits the given delay, shows the image with its new sprite, then sets the scale each frame
    /// to 1 plus the time left, shrinking it from about 1.35 to about 1 over 0.35 s.
    /// </summary>
    IEnumerator UpdateImage(Image image,Sprite sprite, float time)
    {
        yield return new WaitForSeconds(time);
        image.gameObject.SetActive(true);
        image.sprite = sprite;
        float animTime = 0.35f;
        while (animTime > 0)
        {
            animTime -= Time.deltaTime;
            float scale = 1 + animTime;
            image.gameObject.transform.localScale = new Vector3(scale, scale, 1f);
            yield return null;
        }
    }
}
