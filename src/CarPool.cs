/*
 * Decides, each time a lane asks, whether to return a car prefab to spawn, with a chance that
 * grows with the player's speed from Drive.Instance. Per-lane timestamps keep spacing between
 * spawns and limit how many lanes spawn together. A live-car counter caps traffic; TryGetCar
 * raises it and callers must lower it through DecreaseCarCount.
 */
using UnityEngine;
using System;

public class CarPool : MonoBehaviour {


	public float ChanceCar = 7.5f;
	public float MinMilliSecBetweenGen = 2000.0f;
	const int numLanes = 4;
	public GameObject[] CarPrefabs;
	public float MinCarSpeed;
	public float MaxCarSpeed;
	public float MinSpeedBeforeStarting = 100.0f;
	public int MaxNumberCars = 6;
	public int MinChanceCar = 10;
	public int MaxChanceCar = 20;
	string prevCarName;
	DateTime[] laneTimers = new DateTime[numLanes];
	bool poolingStarted;
	int currentNumCars;
	public static CarPool Instance;

	// Use this for initialization
	void Awake () {
		Instance = this;
		prevCarName = "none";
		for (int i = 0; i < laneTimers.Length; i++)
		{
			laneTimers[i] = DateTime.Now;
		}
	}

	void Start()
	{

	}

	public void DecreaseCarCount()
	{
		currentNumCars--;
	}

	public GameObject TryGetCar(int laneNum)
	{
		// Linear in speed: e.g. MinSpeedBeforeStarting 100, MaxSpeed 300, speed 200, MaxChanceCar
		// 20 gives 10 percent; below 100 it is negative, so no car.
		ChanceCar = ((Drive.Instance.CurrentSpeed - MinSpeedBeforeStarting)/(Drive.Instance.MaxSpeed - MinSpeedBeforeStarting))* MaxChanceCar;

		if (poolingStarted == false && Drive.Instance.CurrentSpeed > MinSpeedBeforeStarting)
		{
			poolingStarted = true;
		}

		int limitCount = 0;
		for (int i = 0; i < laneTimers.Length; i++)
		{
			if ((DateTime.Now - laneTimers[i]).TotalMilliseconds < 1000)
			{
				limitCount++;
			}
		}

		float chance = UnityEngine.Random.Range(0.0f,100.0f);
		if (chance < ChanceCar)
		{
			// With four lanes, refuses while three or more lanes spawned within the last second.
			if ((DateTime.Now - laneTimers[laneNum]).TotalMilliseconds > MinMilliSecBetweenGen && poolingStarted && limitCount < (laneTimers.Length-1) && currentNumCars < MaxNumberCars)
			{
				laneTimers[laneNum] = DateTime.Now;
				GameObject carPrefab;

				// Rerolls so the same prefab never comes twice in a row, unless only one prefab
				// exists.
				do
				{
					carPrefab = CarPrefabs[UnityEngine.Random.Range(0, CarPrefabs.Length)];
				}
				while (CarPrefabs.Length > 1 && carPrefab.name == prevCarName);
				prevCarName = carPrefab.name;
				currentNumCars++;
				return carPrefab;
			}
		}

		return null;
	}
		
}
