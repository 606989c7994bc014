/*
 * Runs the in-game HUD: a height meter and high score kept in PlayerPrefs, a stored mute flag
 * mirrored onto audio sources, and three UI panels. The player's rigidbody is frozen in X and Y on
 * Awake and Pause, and freed by the first click on the start panel or by Continue. Update rereads
 * PlayerPrefs every frame, applying mute changes and new records.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour
{


    GameObject Player;

    public Text Meter;
    float HighScore;
    float score;

    public FontStyle fSyle;
    public GameObject HighPrefab;
    public GameObject HighScoreText;
    /// <summary>
    /// Panel 0 is the start screen, 1 is shown during play and 2 while paused, so at least three
    /// entries are needed.
    /// </summary>
    public GameObject[] UIPanels;


    BallMovement bMovement;

    public AudioSource[] ASources;
    public Image AudioImage;

    public Sprite[] onOff;


    private Banner banner;


    public GameObject AsourceZero;

    public Text[] hScoreUI;

    private void Awake()
    {

        GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
        // Places the high-score marker from the saved height; with a high score of 10 the marker
        // sits at y = 10 * 2 + 28 = 48.
        Instantiate(HighPrefab, new Vector3(0, PlayerPrefs.GetFloat("HighScore") * 2 + 28, -4), Quaternion.identity);
    }

   void Start()
    {
        UIPanels[0].gameObject.SetActive(true);
        Player = GameObject.FindGameObjectWithTag("Player");
        HighScoreText = GameObject.FindGameObjectWithTag("highscore");
        HighScoreText.GetComponent<Text>().text = PlayerPrefs.GetFloat("HighScore").ToString();
    }
    


    void Update()
    {
        hScoreUI[0].text = "HighScore= " + PlayerPrefs.GetFloat("HighScore").ToString();
        hScoreUI[1].text = "HighScore= " + PlayerPrefs.GetFloat("HighScore").ToString();


        // 0 means sound on and 1 means muted; a missing key reads as 0, and any other value leaves
        // the sprite and sources unchanged.
        if (PlayerPrefs.GetFloat("MuteValue") == 0)
        {
            AudioImage.sprite = onOff[0];

            foreach (var source in ASources)
            {
                source.mute = false;
            }
        }else if (PlayerPrefs.GetFloat("MuteValue") == 1)
        {
            AudioImage.sprite = onOff[1];

            foreach (var source in ASources)
            {
                source.mute = true;
            }
        }

        // Holding the left button while the start panel shows unfreezes the player and switches to
        // the play panel.
        if (Input.GetMouseButton(0)&&UIPanels[0].activeSelf==true)
        {
            Debug.Log("clicked");
            GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            UIPanels[0].gameObject.SetActive(false);
            UIPanels[1].gameObject.SetActive(true);
            
        }

        // Height in metres is half the player's y minus 15, rounded, so y = 50 shows "10 M".
        Meter.text = Mathf.Round((Player.transform.position.y/2)-15).ToString() + " M";
        score = Mathf.Round(Player.transform.position.y / 2 - 15);
        if (score>PlayerPrefs.GetFloat("HighScore"))
        {
            Meter.fontSize = 70;
            Meter.fontStyle = fSyle;
            PlayerPrefs.SetFloat("HighScore", score);
        }
    }

    public void Pause()
    {
        GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
        UIPanels[1].gameObject.SetActive(false);
        UIPanels[2].gameObject.SetActive(true);

    }
    public void LoadScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void Continue()
    {

        UIPanels[1].gameObject.SetActive(true);
        UIPanels[2].gameObject.SetActive(false);
        GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;

    }   



    public void ChangeMute()
    {
        Debug.Log("sese tıklandı");
        // Only flips between 0 and 1; Update shows the change on the next frame.
        if (PlayerPrefs.GetFloat("MuteValue") == 0)
        {
            PlayerPrefs.SetFloat("MuteValue", 1);
        }else if (PlayerPrefs.GetFloat("MuteValue")==1)
        {
            PlayerPrefs.SetFloat("MuteValue", 0);

        }
    }



    public void QuitGame()
    {
        

        Application.Quit();
    }

}
