/*
 * Runs the round loop. UI buttons choose a game mode and copy slider values into the settings,
 * then FixedUpdate drives the chosen mode each physics step. The timed and life-stock modes use
 * Timer countdowns to spawn random chickens while fewer than four are alive. Each ends by
 * switching to NULL and showing the score panel. The static counters are shared with
 * ChickenBehaviour, which changes them directly.
 */
using SpaceBattle;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// NULL means no mode is running, so FixedUpdate only refreshes the score text.
/// </summary>
public enum GameMode
{
    TRAINNING, 
    TIMED,
    LIFESTOCKS,
    NULL
}

public class RoundManager : MonoBehaviour
{
    [SerializeField] private GameObject[] chickensPrefabs;
    [SerializeField] private Transform[] spawnPoints;
    [SerializeField] private GameObject menu;
    [SerializeField] private Slider aimSensetivitySlider;
    [SerializeField] private Slider chickesSpeedSlider;
    [SerializeField] private Slider spawnTimeSlider;
    [SerializeField] private Slider timePerRoundSlider;
    [SerializeField] private Slider lifeStocksSlider;
    [SerializeField] private TMP_Text scoreText;
    [SerializeField] private GameObject scorePanel;
    [SerializeField] private GameObject trainningUI;
    [SerializeField] private Image scoreIcon;
    [SerializeField] private Sprite[] scoreIconSprites;
    [SerializeField] private TMP_Text aimSensetivitySliderText;
    [SerializeField] private TMP_Text chickesSpeedSliderText;
    [SerializeField] private TMP_Text spawnTimeSliderText;
    [SerializeField] private TMP_Text timePerRoundSliderText;
    [SerializeField] private TMP_Text lifeStocksSliderText;
    [SerializeField] private TMP_Text currentScoreText;
    [SerializeField] private TMP_Text gameModeText;

    Timer spawnTimer;

    float baseSpawnTime;
    float counter;

    GameMode gameMode;

    bool cursorLock;

    /// <summary>
    /// While true, Update mirrors each slider's value into its label every frame.
    /// </summary>
    public bool IsTuning
    {
        get; set;
    }

    bool canSpawn;

    Timer roundTimer;
    float roundTime;
    float roundCounter;

    /// <summary>
    /// Static fields survive scene reloads, which is why Start resets score and chickensAlive.
    /// </summary>
    public static int lifes;
    public static int chickensAlive;
    public static int score;

    private void Start()
    {
        gameMode = GameMode.NULL;
        Cursor.visible = true;
        score = 0;
        chickensAlive = 0;
        spawnTimer = new Timer();
        roundTimer = new Timer();
    }

    void FixedUpdate()
    {
        switch (gameMode)
        {
            case GameMode.TIMED:
                TimedGameModeCall();
                break;
            case GameMode.LIFESTOCKS:
                LifeStockGameModeCall();
                break;
            case GameMode.TRAINNING:
                TrainningGameModeCall();
                break;
        }

        currentScoreText.text = score.ToString();
    }

    private void Update()
    {
        // The keys form one else-if chain, so at most one action runs per frame. Escape pauses or
        // resumes and flips the menu together, and it hides the training UI until
        // TrainningGameModeCall re-shows it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (gameMode == GameMode.TRAINNING)
            {
                trainningUI.SetActive(false);
            }

            Pause();

            if (menu.activeSelf)
            {
                menu.SetActive(false);
            }
            else
            {
                menu.SetActive(true);
            }
        }
        else if (Input.GetKeyDown(KeyCode.E))
        {
            SpawnRandomChicken();
        }
        else if (Input.GetKeyDown(KeyCode.Q))
        {
            SpawnRegularChicken();
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            SpawnRunnerChicken();
        }
        else if ((Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.Alpha8)) && ChickenBehaviour.moveSpeedModifier < 2)
        {
            // Speed steps by 0.1, rising only while below 2 and falling only while above 0.1;
            // sensitivity below uses the same bounds.
            ChickenBehaviour.moveSpeedModifier += 0.1f;
        }
        else if ((Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Minus)) && ChickenBehaviour.moveSpeedModifier > 0.1f)
        {
            ChickenBehaviour.moveSpeedModifier -= 0.1f;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha0) && Look.sensitivityModifier < 2)
        {
            Look.sensitivityModifier += 0.1f;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9) && Look.sensitivityModifier > 0.1f)
        {
            Look.sensitivityModifier -= 0.1f;
        }

        if (IsTuning)
        {
            aimSensetivitySliderText.text = string.Format("{0:0.##}", aimSensetivitySlider.value);
            chickesSpeedSliderText.text = string.Format("{0:0.##}", chickesSpeedSlider.value);
            spawnTimeSliderText.text = string.Format("{0:0.##}", spawnTimeSlider.value);
            // Lives are shown rounded up, matching what SetOptionsValues stores; for example, 2.3
            // shows 3.
            lifeStocksSliderText.text = string.Format("{0:0.##}", Mathf.CeilToInt(lifeStocksSlider.value));
            timePerRoundSliderText.text = string.Format("{0:0.##}", timePerRoundSlider.value);
        }
    }

    private void SpawnRandomChicken()
    {
        // Random.Range with ints excludes the upper bound, so both indices fall inside their
        // arrays.
        int chickenIndex = Random.Range(0, chickensPrefabs.Length);
        int pointIndex = Random.Range(0, spawnPoints.Length);
        Instantiate(chickensPrefabs[chickenIndex], spawnPoints[pointIndex].position, Quaternion.identity);
        chickensAlive++;
    }

    private void SpawnRegularChicken()
    {
        int pointIndex = Random.Range(0, spawnPoints.Length);
        // Uses the first prefab and SpawnRunnerChicken uses the second, so the array order
        // matters.
        Instantiate(chickensPrefabs[0], spawnPoints[pointIndex].position, Quaternion.identity);
        chickensAlive++;
    }

    private void SpawnRunnerChicken()
    {
        int pointIndex = Random.Range(0, spawnPoints.Length);
        Instantiate(chickensPrefabs[1], spawnPoints[pointIndex].position, Quaternion.identity);
        chickensAlive++;
    }

    void SpawnTimer()
    {
        // Counting returns false once per finished countdown and restarts on the next call.
        // canSpawn keeps that tick until a spawn is allowed.
        if (!spawnTimer.Counting(ref counter, baseSpawnTime))
            canSpawn = true;

        // At most one chicken spawns per finished countdown, and none while four or more are
        // alive. A kept spawn happens as soon as the count drops.
        if (canSpawn && chickensAlive < 4)
        {
            canSpawn = false;
            SpawnRandomChicken();
        }
    }

    void TimedGameModeCall()
    {
        // When the round time runs out, NULL stops further calls from FixedUpdate, but the rest of
        // this call still runs once.
        if (!roundTimer.Counting(ref roundCounter, roundTime))
        {
            gameMode = GameMode.NULL;
            ShowScoreScreen();
        }

        // Shows the remaining seconds rounded to a whole number; for example, 12.6 shows 13.
        gameModeText.text = string.Format("{0:0.}", roundCounter);

        SpawnTimer();
    }

    void LifeStockGameModeCall()
    {
        // Lives fall when chickens reach the FreedomLine trigger, and at zero or below the round
        // ends as in timed mode.
        if (lifes <= 0)
        {
            gameMode = GameMode.NULL;
            ShowScoreScreen();
        }

        gameModeText.text = lifes.ToString();
        SpawnTimer();
    }

    void TrainningGameModeCall()
    {
        // Re-shows the training UI only while time runs at normal speed, after Escape hid it.
        if (Time.timeScale == 1)
        {
            trainningUI.SetActive(true);
        }
    }

    void ShowScoreScreen()
    {
        scoreText.text = "Resultado: " + score;
        scorePanel.SetActive(true); 
    }

    // Functions called by UI

    public void SetGameModeTimed()
    {
        gameMode = GameMode.TIMED;
        // Timed mode uses the second icon sprite, and the other modes use the first.
        scoreIcon.sprite = scoreIconSprites[1];
    }

    public void SetGameModeLifeStocks()
    {
        gameMode = GameMode.LIFESTOCKS;
        scoreIcon.sprite = scoreIconSprites[0];
    }

    public void SetGameModeTrainning()
    {
        gameMode = GameMode.TRAINNING;
        scoreIcon.sprite = scoreIconSprites[0];
    }

    public void UpdateCursor()
    {
        if (Cursor.visible)
            Cursor.visible = false;
        else
            Cursor.visible = true;
    }

    public void SetOptionsValues()
    {
        // Copies every slider into the live settings; until this runs, baseSpawnTime and roundTime
        // stay at 0.
        Look.sensitivityModifier = aimSensetivitySlider.value;
        ChickenBehaviour.moveSpeedModifier = chickesSpeedSlider.value;
        baseSpawnTime = spawnTimeSlider.value;
        lifes = Mathf.CeilToInt(lifeStocksSlider.value);
        roundTime = timePerRoundSlider.value;
    }

    // General functions

    public void Pause()
    {
        if (Time.timeScale != 0)
            Time.timeScale = 0;
        else
            Time.timeScale = 1;
    }

    public void ReloadScene()
    {
        // Time scale is global and survives scene loads, so it is restored first; otherwise a
        // reload from the paused menu would stay frozen.
        Time.timeScale = 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
