/*
 * Drives the player ball in a vertical run. Each frame, Update sets an upward velocity from speed,
 * which creeps up over time, and slides the ball in z toward wardsSpeed. OnCollisionEnter acts on
 * the other object's tag: death, slow-down, speed-up, bomb, health or ad. Most of these switch off
 * the ball's collider and start a coroutine that later restores speed, time scale or the collider.
 * Three self-restarting coroutines spawn boosts, health pickups and ad blocks above the ball, and
 * their handles live in fields so pickups can stop and restart them. Continue, called from
 * outside, revives the ball after a death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class BallMovement : MonoBehaviour
{
    /// <summary>
    /// Indexed by effect: 0 bomb, 1 speed-up, 2 clock, 3 health and 4 death, so the array needs at
    /// least five entries.
    /// </summary>
    public AudioSource[] Sounds;
    CameraFolow cFollow;
    Mechanics mechanic;
    Rigidbody rb;
    Rigidbody blendRb;
    Collider col;
    public float speed;
    public float hitMagnitude;
    public float speedTranslate;
    /// <summary>
    /// Speed saved before a clock or speed-up so the coroutine can put it back afterwards; both
    /// effects write it.
    /// </summary>
    public float constSpeed;
    /// <summary>
    /// Target z that TransformWards pulls the ball toward each frame: -6 normally and -12 during a
    /// speed-up.
    /// </summary>
    public float wardsSpeed;
    GameObject player;
    GameObject CameraObject;
    public Color red;
    bool forceControl;
    bool speedControl;
    bool speedDown;
    bool healthBool;
    public GameObject Parent;
    public GameObject Center;
    public GameObject Camera;
    public GameObject whiteUI;
    public GameObject plusHealth;
    public GameObject healthSprite;
    public GameObject AdBlock;
    public GameObject meter;
    public GameObject meterDeath;
    [Header("Bossts")]
    public GameObject[] Boosts;
    [Header("Bossts")]
    public GameObject[] UIPanels;
    public UIManager UıManager;
    public Text DeathMeter;
    /// <summary>
    /// Height score of the last death; Continue turns it back into a y position.
    /// </summary>
    float meterValue;
    /// <summary>
    /// Counts continues; a death while this is 1 destroys the continue button, so the button is
    /// gone after one continue.
    /// </summary>
    int continueCount;
    /// <summary>
    /// Handles of the latest instance of each spawner; each spawner stores its successor here when
    /// it restarts, so StopCoroutine on the field reaches the wait that is pending.
    /// </summary>
    IEnumerator boostSpawner;
    IEnumerator healthSpawner;
    IEnumerator adSpawner;
    /// <summary>
    /// Number of clock slow-downs still running, so overlapping clocks restore the speed only once.
    /// </summary>
    int slowCount;
    public GameObject ContinueButton;

    void Awake()
    {


    }
    // Start is called before the first frame update
    void Start()
    {
        continueCount = 0;
        wardsSpeed = -6f;
        healthBool = false;
        PlayerPrefs.SetFloat("rotSpeed", 20);
        speedTranslate = -0.1f;
        speedControl = false;
        rb = GetComponent<Rigidbody>();
        speed = 1.5f;
        player = GameObject.FindGameObjectWithTag("Player");
        col = GetComponent<Collider>();
        CameraObject = GameObject.FindGameObjectWithTag("MainCamera");
        cFollow = CameraObject.GetComponent<CameraFolow>();
        // Each spawner is started through its field so later StopCoroutine calls can find it.
        StartCoroutine(boostSpawner = CreateNewBoost());
        speedDown = true;
        StartCoroutine(healthSpawner = PlusHealth());
        StartCoroutine(adSpawner = SpawnAd());
    }
    void Update()
    {
        // Speed rises by 1/70 per second of scaled time: from 1.5 it reaches 3 after 105 s, taking
        // the upward velocity from 15 to 30 units per second.
        speed += Time.deltaTime / 70f;
        // Velocity is set outright each frame from speed, so a speed of 0 leaves only the forces
        // below to move the ball.
        rb.velocity = new Vector3(0, 10 * speed, 0);
        if (forceControl)
        {
            col.enabled = false;
            rb.AddForce(Vector3.down * hitMagnitude * 40);
            rb.AddForce(Vector3.left * hitMagnitude * Random.Range(-20, 20));
        }
        // Once speed reaches 3 while speedDown is set, the upward velocity is replaced by a
        // downward one of the same size; a speed-up clears speedDown to hold this off.
        if (speed >= 3 && speedDown)
        {
            rb.velocity = new Vector3(0, -10 * speed, 0);
        }
        if (speedControl)
        {
            transform.Translate(0, 0, speedTranslate);
        }
        // Health shield: the ball's own collider is off, so OverlapSphere doesn't find it. The
        // first other collider within 1 unit is destroyed in place of a hit, and that ends the
        // shield.
        if (healthBool)
        {
            Collider[] cols = Physics.OverlapSphere(transform.position, 1f);

            if (cols.Length >= 1)
            {
                Destroy(cols[0].gameObject);
                Debug.Log("can gitti");
                col.enabled = true;
                healthSprite.SetActive(false);
                // These restart the spawners that were halted when the health pickup was taken.
                StartCoroutine(boostSpawner = CreateNewBoost());
                StartCoroutine(healthSpawner = PlusHealth());
                StartCoroutine(adSpawner = SpawnAd());
                healthBool = false;
                Debug.Log("bir şey yok");
            }
        }
        TransformWards(wardsSpeed);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Death hides panels 0-2, shows panel 3 and the height score, knocks the obstacle loose
        // and fixes the camera on it.
        if (collision.gameObject.tag == "blend")
        {
            Sounds[4].Play();
            if (continueCount == 1)
            {
                Destroy(ContinueButton.gameObject);
            }
            for (int i = 0; i < 3; i++)
            {
                UIPanels[i].SetActive(false);

            }
            UIPanels[3].gameObject.SetActive(true);
            // Score in metres from height: a ball at y = 230 gives 230/2 - 15 = 100 M. Continue
            // reverses this exactly.
            meterValue = (transform.position.y / 2) - 15f;
            meter.gameObject.SetActive(false);
            meterDeath.gameObject.SetActive(true);
            DeathMeter.text = Mathf.Round(meterValue).ToString() + " M";
            whiteUI.gameObject.GetComponent<Image>().color = red;
            whiteUI.gameObject.SetActive(true);
            // The hit object gets a new Rigidbody of mass 5 and is thrown up by 10 times the
            // impact speed, plus a random sideways push of -3 to 2 times it.
            collision.gameObject.transform.SetParent(Parent.transform);
            collision.gameObject.AddComponent<Rigidbody>();
            collision.gameObject.GetComponent<Rigidbody>().AddForce(Vector3.up * collision.relativeVelocity.magnitude * 10);
            collision.gameObject.GetComponent<Rigidbody>().AddForce(Vector3.right * collision.relativeVelocity.magnitude * Random.Range(-3, 3));
            collision.gameObject.GetComponent<Rigidbody>().mass = 5;
            Debug.Log("çarptı");
            speed = 0f;
            forceControl = true;
            hitMagnitude = collision.relativeVelocity.magnitude;
            //CAMERA//
            cFollow.enabled = false;
            // With a step of 5000, MoveTowards puts the camera straight at the point 7 below and
            // 16 behind the obstacle; follow is turned off first so CameraFolow doesn't pull it
            // back.
            CameraObject.transform.position = Vector3.MoveTowards(transform.position, new Vector3(collision.transform.position.x, collision.transform.position.y - 7f, collision.transform.position.z - 16f), 5000f);
            CameraObject.transform.LookAt(collision.transform);
            //CAMERA//
            StartCoroutine(DeathCoroutine());
        }

        if (collision.gameObject.tag == "clock")
        {
            Sounds[2].Play();
            Debug.Log("clock");
            Destroy(collision.gameObject);
            StartCoroutine(SlowTime());

        }
        // Speed-up saves the current speed and turns off the downward override, the collider and
        // boost spawning. It also widens the camera follow step to 3 while SpeedUp runs.
        if (collision.gameObject.tag == "speedUp")
        {
            Sounds[1].Play(2);
            constSpeed = speed;
            speedDown = false;
            col.enabled = false;
            StartCoroutine(SpeedUp());
            Destroy(collision.gameObject);
            cFollow.frame = 3f;
            StopCoroutine(boostSpawner);
            PlayerPrefs.SetFloat("rotSpeed", 0);
        }
        // Bomb slows time to 0.7 and gives every collider within 40 units a Rigidbody so they can
        // move; FinishExplose later restores time and the collider.
        if (collision.gameObject.tag == "bomb")
        {
            Sounds[0].Play();
            whiteUI.gameObject.SetActive(true);
            Destroy(collision.gameObject);
            Time.timeScale = .7f;
            col.enabled = false;
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, 40f);
            int i = 0;
            while (i <= hitColliders.Length - 1)
            {

                hitColliders[i].gameObject.AddComponent<Rigidbody>();

                i++;
            }
            rb.AddExplosionForce(5f, transform.position, 40f);
            StartCoroutine(FinishExplose());
        }
        // Health switches on the shield handled in Update, which restarts the spawners when the
        // shield is used up.
        if (collision.gameObject.tag == "health")
        {
            Sounds[3].Play();
            Destroy(collision.gameObject);
            healthSprite.gameObject.SetActive(true);
            col.enabled = false;
            healthBool = true;
            // Only the three spawners are halted; a running SlowTime or StartAction still ends.
            StopCoroutine(boostSpawner);
            StopCoroutine(healthSpawner);
            StopCoroutine(adSpawner);


        }
        // Destroying the ad block and calling ShowAd pauses play only when an ad is ready.
        if (collision.gameObject.tag == "ad")
        {
            Destroy(collision.gameObject);
            ShowAd();
        }
    }

    /// <summary>
    /// Every 16 s, spawns a random entry of Boosts 30 units above the ball and parents it to
    /// Center. It then destroys the colliders found within 3 units of that point, all but the last
    /// entry of the array, and starts its own next instance.
    /// </summary>
    IEnumerator CreateNewBoost()
    {
        yield return new WaitForSeconds(16f);
        Debug.Log("çalıştı");
        GameObject go = Instantiate(Boosts[Random.Range(0, Boosts.Length)], new Vector3(transform.position.x, transform.position.y + 30, transform.position.z), Quaternion.identity);
        Collider[] cols = Physics.OverlapSphere(go.transform.position, 3f);
        go.transform.SetParent(Center.transform);
        int i = 0;
        while (i < cols.Length - 1)
        {
            Destroy(cols[i].gameObject);
            i++;
        }
        // Restarting through the field keeps boostSpawner pointing at the live instance for
        // StopCoroutine.
        StartCoroutine(boostSpawner = CreateNewBoost());
    }

    /// <summary>
    /// Holds speed at 0.5 until 2 s after the last clock, then restores the speed saved in constSpeed
    /// by the first.
    /// </summary>
    IEnumerator SlowTime()
    {
        // Only the first of overlapping clocks saves speed; a later one would otherwise save the
        // 0.5 already in force. For example, clocks at 0 s and 1 s hold speed at 0.5 until 3 s.
        if (slowCount == 0)
        {
            constSpeed = speed;
        }
        slowCount++;
        speed = .5f;
        yield return new WaitForSeconds(2f);
        slowCount--;
        if (slowCount == 0)
        {
            speed = constSpeed;
        }
        Sounds[2].Stop();
    }
    /// <summary>
    /// Timeline in scaled seconds: 0.3 s stopped with z target -12, then 2 s at speed 10 (100 units
    /// per second upward), then 0.3 s stopped with z back at -6. The saved speed then returns, and
    /// the collider and boost spawning come back 2 s later.
    /// </summary>
    IEnumerator SpeedUp()
    {
        speed = 0f;
        wardsSpeed = -12;
        yield return new WaitForSeconds(.3f);
        speed = 10;
        yield return new WaitForSeconds(2f);
        wardsSpeed = -6;
        speed = 0f;
        PlayerPrefs.SetFloat("rotSpeed", 10);
        yield return new WaitForSeconds(.3f);
        speedDown = true;
        speed = constSpeed;
        cFollow.frame = 0.9f;
        yield return new WaitForSeconds(2f);
        col.enabled = true;
        StartCoroutine(boostSpawner = CreateNewBoost());
    }
    /// <summary>
    /// WaitForSeconds runs on scaled time, so at timeScale 0.7 the 0.2 s flash lasts about 0.29
    /// real seconds and the 1.5 s wait about 2.14. The collider returns 2 s after time is back to
    /// normal.
    /// </summary>
    IEnumerator FinishExplose()
    {
        yield return new WaitForSeconds(0.2f);
        whiteUI.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.5f);
        Time.timeScale = 1f;
        yield return new WaitForSeconds(2f);
        col.enabled = true;
    }
    IEnumerator DeathCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        whiteUI.gameObject.SetActive(false);
    }
    /// <summary>
    /// Same pattern as CreateNewBoost, every 70 s and 35 units above the ball.
    /// </summary>
    IEnumerator PlusHealth()
    {
        yield return new WaitForSeconds(70);
        GameObject go = Instantiate(plusHealth, new Vector3(transform.position.x, transform.position.y + 35, transform.position.z), Quaternion.identity);
        Collider[] cols = Physics.OverlapSphere(go.transform.position, 3f);
        go.transform.SetParent(Center.transform);
        int i = 0;
        while (i < cols.Length - 1)
        {
            Destroy(cols[i].gameObject);
            i++;
        }
        StartCoroutine(healthSpawner = PlusHealth());
    }
    /// <summary>
    /// Moves the ball's z toward the given value by at most 0.4 per frame and leaves x and y alone,
    /// so the rate depends on frame rate; going from -6 to -12 takes 15 frames.
    /// </summary>
    void TransformWards(float z)
    {
        transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, transform.position.y, z), 0.4f);
    }

    /// <summary>
    /// Same pattern again, every 40 s and 25 units above the ball.
    /// </summary>
    IEnumerator SpawnAd()
    {
        yield return new WaitForSeconds(40);
        GameObject go = Instantiate(AdBlock, new Vector3(transform.position.x, transform.position.y + 25, transform.position.z), Quaternion.identity);
        Collider[] cols = Physics.OverlapSphere(go.transform.position, 3f);
        go.transform.SetParent(Center.transform);
        int i = 0;
        while (i < cols.Length - 1)
        {
            Destroy(cols[i].gameObject);
            i++;
        }
        StartCoroutine(adSpawner = SpawnAd());
    }
    private void ShowAd()
    {
        // Time scale 0 pauses the game while the ad plays; if no ad is ready, nothing changes.
        if (Advertisement.IsReady())
        {
            Time.timeScale = 0f;
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }

    }
    /// <summary>
    /// Every result, failure included, resumes play through StartAction.
    /// </summary>
    public void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                StartCoroutine(StartAction());
                break;
            case ShowResult.Skipped:
                StartCoroutine(StartAction());
                break;
            case ShowResult.Failed:
                StartCoroutine(StartAction());
                break;


        }
    }
    /// <summary>
    /// Resumes at 0.3 time scale for 0.7 scaled seconds, about 2.3 real seconds, then returns to
    /// full speed.
    /// </summary>
    IEnumerator StartAction()
    {
        Time.timeScale = .3f;
        yield return new WaitForSeconds(.7f);
        Time.timeScale = 1f;
    }
    public void Continue()
    {

        continueCount++;
        ShowAd();
        // Revives at the death height: for a meterValue of 100 the ball goes to y = 230, with x 0
        // and z -6.
        transform.position = new Vector3(0f, (meterValue * 2) + 30, -6f);
        meter.gameObject.SetActive(true);
        meterDeath.gameObject.SetActive(false);
        gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        // Shows only panel 1, undoing the death screen.
        UIPanels[0].gameObject.SetActive(false);
        UIPanels[1].gameObject.SetActive(true);
        UIPanels[2].gameObject.SetActive(false);
        UIPanels[3].gameObject.SetActive(false);

        cFollow.enabled = true;
        speed = 1.5f;
        forceControl = false;
        // The ball gets 1 s without collisions after reviving.
        StartCoroutine(GetCollider());

    }

    IEnumerator GetCollider()
    {
        yield return new WaitForSeconds(1f);
        col.enabled = true;
    }



}
