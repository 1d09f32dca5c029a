using UnityEngine;

/// <summary>
/// The AutoQualityChooser is used to determine the graphic settings set to best fit the device running the game. This is determined by a FPS based
/// solution that lowers graphic settings to achieve a higher FPS, this can also be combined as a feature in the game where the user can improve settings,
/// until fps goes under some value considered to be a hitch. This gives the player a rudimentary way to adjust settings to fit the machine he is using
/// and the settings he wants to achieve.
/// </summary>
public class AutoQualityChooser : MonoBehaviour
{
    #region Config
    /// <summary>
    /// The test accepts a quality step once the average FPS reaches at least this value.
    /// </summary>
    public int minimumFps;
    public float testTime;
    /// <summary>
    /// Stored as a float but used as the array length and the sample count; a fractional value is
    /// truncated for the array.
    /// </summary>
    public float sampleSize;

    public GameObject testPanel;

    private GraphicsModel graphicsModel;
    #endregion

    #region FPS Measurement
    // Here the average fps over the testtime is calculated.
    private float deltaTime;
    private float fps;

    // The test takes place during a test time. The samplesize will determine
    // how many sample will take place over the testtime.
    // ex 1s with size of 10 -> sample every 10th second.
    private float timeStep;

    // Here we store the samples.
    private float[] sampleData;

    // current sample taken.
    private int currentSample = 0;

    // The total fps will be calculated by summing up all samples.
    private float totalFPS;

    // After summing all fps, total fps is devided by the samplesize to calculate
    // the avarage fps.
    private float avarageFPS;
    #endregion

    /// <summary>
    /// The current step of lowering the quality settings.
    /// </summary>
    private int qualityStep;

    private void Start()
    {
        graphicsModel = ModelManager.instance.GetModel("GraphicsOptionsModel") as GraphicsModel;
    }

    private void Update()
    {
        // Update FPS
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    private void FixedUpdate()
    {
        // Calculate fps
        fps = 1 / deltaTime;
    }

    /// <summary>
    /// This marks the starting point of the test. Called once per test.
    /// </summary>
    public void StartTest()
    {
        testPanel.SetActive(true);
        SetToHighestSettings();
        qualityStep = 1;
        // Example: testTime 1 and sampleSize 10 give a sample every 0.1 s.
        sampleData = new float[(int)sampleSize];
        currentSample = 0;
        timeStep = testTime / sampleSize;
        InvokeRepeating("StartFPSTesting", 0, timeStep);
    }

    private void SetToHighestSettings()
    {
        QualitySettings.SetQualityLevel(5, false);
        graphicsModel.SetQualityLevel(5);

        // The model stores an index into {0,2,4,8}, so 8x MSAA is stored as 3.
        QualitySettings.antiAliasing = 8;
        graphicsModel.SetAntiAliasing(3);

        graphicsModel.SetSSAO(true);

        EventManager.TriggerEvent(OptionEventTypes.SSAO_VALUE_CHANGED, true);
        EventManager.TriggerEvent(OptionEventTypes.GRAPHICS_OPTIONS_UPDATED);
    }

    /// <summary>
    /// After the intervall of checking is up (<see cref="StartTest"/>) this method is called again.
    /// It stops measuring and adds up the samples, then after adding them up it changes quality steps.
    /// </summary>
    private void StartFPSTesting()
    {
        // With a delay of 0, the first sample is taken at once, before the settings just applied
        // have rendered a frame.
        if (currentSample == sampleSize)
        {
            CancelInvoke();
            CalculateAverageFPS();
            return;
        }

        sampleData[currentSample] = fps;
        currentSample++;
    }

    /// <summary>
    /// This will sum up all fps values measured during the test time and calculate the average fps.
    /// 
    /// During the test the quality of the game will be set to lower values in the following order:
    /// 1. LOWERED AA,
    /// 2. LOST SSAO,
    /// 3. LOWERED AA,
    /// 4. LOWERED QUALITY LEVEL,
    /// 5. AA TURNED OFF,
    /// 6. MAX POSSIBLE QUALITY LOST.
    /// </summary>
    private void CalculateAverageFPS()
    {
        // totalFPS must be zero here; both outcomes reset it before the next round.
        for (int a = 0; sampleData.Length > a; a++)
            totalFPS += sampleData[a];

        avarageFPS = totalFPS / sampleSize;
        if (avarageFPS < minimumFps)
        {
            LowerQualitySettings();
        }
        else
        {
            // STOP TEST
            testPanel.SetActive(false);
            avarageFPS = 0;
            totalFPS = 0;
            sampleData = new float[(int)sampleSize];
            currentSample = 0;
        }
    }

    /// <summary>
    /// This is simply the downgrading of graphic settings after the fps test failed, and the fps is too low according to the
    /// specified defintion: <see cref="minimumFps"/>.
    /// </summary>
    private void LowerQualitySettings()
    {
        avarageFPS = 0;
        totalFPS = 0;
        sampleData = new float[(int)sampleSize];
        currentSample = 0;

        // Each case lowers one setting and starts another round of sampling. Step 6 stops without
        // a further test, so the lowest settings are kept whatever the FPS.
        switch (qualityStep)
        {
            case 1: // LWR AA TO 50%
                qualityStep++;
                QualitySettings.antiAliasing = 4;
                graphicsModel.SetAntiAliasing(2);
                InvokeRepeating("StartFPSTesting", 0, timeStep);
                EventManager.TriggerEvent(OptionEventTypes.GRAPHICS_OPTIONS_UPDATED);
                break;

            case 2: // REMOVE SSAO
                qualityStep++;
                graphicsModel.SetSSAO(false);
                EventManager.TriggerEvent(OptionEventTypes.SSAO_VALUE_CHANGED, false);
                InvokeRepeating("StartFPSTesting", 0, timeStep);
                EventManager.TriggerEvent(OptionEventTypes.GRAPHICS_OPTIONS_UPDATED);
                break;

            case 3: // LWR AA TO 25%
                qualityStep++;
                QualitySettings.antiAliasing = 2;
                graphicsModel.SetAntiAliasing(1);
                InvokeRepeating("StartFPSTesting", 0, timeStep);
                EventManager.TriggerEvent(OptionEventTypes.GRAPHICS_OPTIONS_UPDATED);
                break;

            // A quality index of 3 is set both in QualitySettings and in the model.
            case 4: // LWR TO QUALITY MINIMUM MEDIUM
                qualityStep++;
                QualitySettings.SetQualityLevel(3, false);
                graphicsModel.SetQualityLevel(3);
                InvokeRepeating("StartFPSTesting", 0, timeStep);
                EventManager.TriggerEvent(OptionEventTypes.GRAPHICS_OPTIONS_UPDATED);
                break;

            case 5: // TURN OFF AA TOTAL
                qualityStep++;
                QualitySettings.antiAliasing = 0;
                graphicsModel.SetAntiAliasing(0);
                InvokeRepeating("StartFPSTesting", 0, timeStep);
                EventManager.TriggerEvent(OptionEventTypes.GRAPHICS_OPTIONS_UPDATED);
                break;

            case 6: // LWR TO QUALITY MINIMUM LOW
                qualityStep++;
                QualitySettings.SetQualityLevel(0, false);
                graphicsModel.SetQualityLevel(0);

                QualitySettings.shadows = ShadowQuality.HardOnly;
                graphicsModel.SetShadowMode(1);

                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
                graphicsModel.SetAnisotropicFiltering(false);

                QualitySettings.maxQueuedFrames = 2;
                // False in the model corresponds to 2 queued frames, as SetMQFFromModel maps it.
                graphicsModel.SetMaxQueuedFrames(false);

                // A masterTextureLimit of 2 renders textures at a quarter of their resolution.
                QualitySettings.masterTextureLimit = 2;
                graphicsModel.SetTextureResolution(2);
                EventManager.TriggerEvent(OptionEventTypes.GRAPHICS_OPTIONS_UPDATED);
                testPanel.SetActive(false);
                break;
        }
    }
}
