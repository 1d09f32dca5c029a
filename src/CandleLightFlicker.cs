/*
 * Makes a Light flicker and drift. Every frame, Update multiplies the original intensity and/or
 * one colour channel by EvalWave. EvalWave maps time, phase and frequency to a wave of the chosen
 * shape, then scales it by amplitude and shifts it by offset. Separately, every 0.2 seconds a
 * coroutine nudges clusterLight toward a random nearby point and back toward its start. After more
 * than 15 such nudges, Update snaps it back to its start position.
 */
using UnityEngine;
using System.Collections;

public class CandleLightFlicker : MonoBehaviour
{
	public enColorchannels colorChannel;
	public float phase = 0f;
	public bool affectsIntensity = false;
	private Color originalColor;
	private float originalIntensity;
	public enWaveFunctions waveFunction = enWaveFunctions.noise;
	public float offset = 0.8f;
	public float amplitude = 0.03f;
	public float frequency = 1f;
	//For offset change
	[Range(-0.5f, 0f)]
	public float minOffSet = -0.1f;
	[Range(0f, 0.5f)]
	public float maxOffset = 0.1f;
	[Range(0f, 10f)]
	public float offsetSpeed = 8;
	public GameObject clusterLight;
	public Transform currentPosition;
	private Transform clusterTransform;
	private int amountOfFlickers;
	private Vector3 orgPos;

	void Start()
	{
		originalColor = GetComponent<Light>().color;
		originalIntensity = GetComponent<Light>().intensity;
		clusterTransform = clusterLight.GetComponent<Transform>();
		orgPos = clusterTransform.localPosition;
		InvokeRepeating("OffSetLight", 0f, .2f);
	}

	void OffSetLight()
	{
		if (gameObject.activeInHierarchy)
		{
			// StartCoroutine cannot run on an inactive object, so ticks that fall while the object
			// is inactive are skipped.
			StartCoroutine("StartOffSetting");
		}
	}

	IEnumerator StartOffSetting()
	{
		Vector3 targetPos = new Vector3(clusterTransform.localPosition.x + Random.Range(minOffSet, maxOffset), clusterTransform.localPosition.y + Random.Range(minOffSet, maxOffset), clusterTransform.localPosition.z + Random.Range(minOffSet, maxOffset));
		// This moves only a fraction of the way to the target. With offsetSpeed 8 and a 0.016 s
		// frame, the fraction is 0.128, so the light shifts by about 13% of the random offset.
		clusterLight.GetComponent<Transform>().localPosition = Vector3.Lerp(clusterTransform.localPosition, targetPos, offsetSpeed * Time.deltaTime);
		yield return new WaitForSeconds(0.01f);
		clusterLight.GetComponent<Transform>().localPosition = Vector3.Lerp(clusterLight.GetComponent<Transform>().localPosition, orgPos, offsetSpeed * Time.deltaTime);
		yield return new WaitForSeconds(0.15f);
		amountOfFlickers++;
		StopCoroutine("StartOffSetting");
	}

	void Update()
	{
		// Small leftovers from each move-and-return add up, so resetting to orgPos keeps the drift
		// bounded.
		if (amountOfFlickers > 15)
		{
			clusterLight.GetComponent<Transform>().localPosition = orgPos;
			amountOfFlickers = 0;
		}

		Light lightSource = GetComponent<Light>();
		if (affectsIntensity)
		{
			lightSource.intensity = originalIntensity * EvalWave();
		}
		Color c = originalColor;
		Color currentColor = gameObject.GetComponent<Light>().color;
		// Single-channel modes rewrite only that channel and keep the light's current values for
		// the others. The final else covers blue and any other value.
		if (colorChannel == enColorchannels.All)
		{
			lightSource.color = originalColor * EvalWave();
		}
		else if (colorChannel == enColorchannels.red)
		{
			lightSource.color = new Color(c.r * EvalWave(), currentColor.g, currentColor.b, currentColor.a);
		}
		else if (colorChannel == enColorchannels.green)
		{
			lightSource.color = new Color(currentColor.r, c.g * EvalWave(), currentColor.b, currentColor.a);
		}
		else
		{
			lightSource.color = new Color(currentColor.r, currentColor.g, c.b * EvalWave(), currentColor.a);
		}
	}

	float EvalWave()
	{
		float x = (Time.time + phase) * frequency;
		// Keeps only the fractional part, so x lies in [0,1) and each wave repeats once per
		// 1/frequency seconds.
		x -= Mathf.Floor(x);

		float y;

		if (waveFunction == enWaveFunctions.sin)
		{
			y = Mathf.Sin(x * 2f * Mathf.PI);
		}
		else if (waveFunction == enWaveFunctions.triangle)
		{
			if (x < 0.5f)
				y = 4.0f * x - 1.0f;
			else
				y = -4.0f * x + 3.0f;
		}
		else if (waveFunction == enWaveFunctions.square)
		{
			if (x < 0.5f)
				y = 1.0f;
			else
				y = -1.0f;
		}
		else if (waveFunction == enWaveFunctions.sawtooth)
		{
			y = x;
		}
		else if (waveFunction == enWaveFunctions.inverted_saw)
		{
			y = 1.0f - x;
		}
		else if (waveFunction == enWaveFunctions.noise)
		{
			// Random.value is in [0,1], so noise gives y in [-1,1]. With the defaults this yields
			// a multiplier between 0.77 and 0.83.
			y = 1f - Random.value * 2f;
		}
		else
		{
			y = 1.0f;
		}
		return (y * amplitude) + offset;
	}
}
