/*
 * Tracks one car part's broken, fixed, in-bin and taken flags, and announces removal, return,
 * throwing and finishing a fix as car signals tagged with its RepairType. Owners are told through
 * delegates that carry the part's broken-part index. Awake records the starting parent, local
 * position and world rotation so that BrokenPartReturn can put another part in this spot.
 * Initialize resets the flags before reuse, and OnDisable clears the in-bin and taken flags and
 * calls OnReturnToInitialPosition.
 */
using System;
using CAR.Entity;
using KetchappLib.SignalsSystem;
using UnityEngine;

namespace CAR.Tools
{

public class CarPart : MonoBehaviour
{
	[field: SerializeField]
	public CarData.ERepairType RepairType
	{
		get;
		private set;
	}

	public bool IsBroken
	{
		get;
		private set;
	}

	public bool IsFixed
	{
		get;
		private set;
	}

	public bool IsInBin
	{
		get;
		private set;
	}

	public bool IsTaken
	{
		get;
		private set;
	}

	public Action<int> OnThrownInBin;

	public Action<int, CarPart> OnBrokenReturnToCar;

	/// <summary>
	/// Set only by Initialize when a car is given; it is passed to OnThrownInBin and
	/// OnBrokenReturnToCar.
	/// </summary>
	private int brokenPartIndex;

	private Transform _initialParent;

	private Vector3 _initialLocalPosition;

	/// <summary>
	/// This is a world rotation, not a local one, and BrokenPartReturn applies it with
	/// transform.rotation to match.
	/// </summary>
	private Quaternion _initialRotation;

	public Action OnReturnToInitialPosition;

	[SerializeField]
	private GameObject _brush;

	[SerializeField]
	private ParticleSystem _feedbackFX;

	/// <summary>
	/// The bench the part sits on.
	/// </summary>
	public ToolBench ToolBench => GetComponentInParent<ToolBench>();

	public Car Car
	{
		get;
		private set;
	}

	private void Awake()
	{
		_initialParent = transform.parent;
		_initialLocalPosition = transform.localPosition;
		_initialRotation = transform.rotation;
	}

	public void SetRepairType(CarData.ERepairType repairType)
	{
		RepairType = repairType;
	}

	/// <summary>
	/// All four flags are reset on every call, but Car and the index change only when a car is
	/// passed, so Initialize(false) keeps the previous car and index.
	/// </summary>
	public void Initialize(bool broken, int index = 0, Car car = null)
	{
		IsBroken = broken;
		IsFixed = false;
		IsInBin = false;
		IsTaken = false;
		if (car != null)
		{
			Car = car;
			brokenPartIndex = index;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(value: false);
	}

	public void Show()
	{
		gameObject.SetActive(value: true);
	}

	public void OnPick()
	{
		IsTaken = true;
	}

	public void OnPutBackOnBench()
	{
		// This acts only after OnPick, so a second put-back in a row sends nothing. An unfixed
		// part is also passed to OnBrokenReturnToCar along with its index.
		if (IsTaken)
		{
			IsTaken = false;
			SignalSystem<CarSignals>.InvokeSignal(CarSignals.OnCarPartReturned, RepairType);
			if (!IsFixed && OnBrokenReturnToCar != null)
			{
				OnBrokenReturnToCar(brokenPartIndex, this);
			}
		}
	}

	public void DisplayBroken(float rotation = 0f)
	{
		IsBroken = true;
		// The angle turns the part around local Z and sets local X and Y to zero.
		transform.localEulerAngles = new Vector3(0f, 0f, rotation);
		Show();
	}

	public void DisplayBurned()
	{
		IsBroken = true;
		Show();
	}

	public void DisplayHealthy()
	{
		IsBroken = false;
		Show();
	}

	public void HideBrush() => _brush.SetActive(value: false);

	public void ShowBrush() => _brush.SetActive(value: true);

	public void StartFeedbackUsage() => _feedbackFX.Play();

	public void FinishFeedbackUsage() => _feedbackFX.Stop();

	public void InteractWithRefuelPart(bool value)
	{
		if (value)
		{
			StartFeedbackUsage();
		}
		else
		{
			FinishFeedbackUsage();
		}
	}

	/// <summary>
	/// The broken part comes off the car.
	/// </summary>
	public void HideRepairPart()
	{
		Hide();
		SignalSystem<CarSignals>.InvokeSignal(CarSignals.OnCarPartRemoved, RepairType);
	}

	/// <summary>
	/// The part given takes the place this part had on the car.
	/// </summary>
	public void BrokenPartReturn(CarPart part)
	{
		// The part passed in is the one moved, not this one, and marking it fixed raises
		// OnCarPartFixFinished.
		part.transform.SetParent(_initialParent);
		part.transform.localPosition = _initialLocalPosition;
		part.transform.rotation = _initialRotation;
		part.SetFixed(isFixed: true);
	}

	/// <summary>
	/// Fixing reuses the pick and put-back flags and signals.
	/// </summary>
	public void DoFixPart() => OnPick();

	public void DoStopFixing() => OnPutBackOnBench();

	public void UpdateAnimOrientation(Vector2 pointerPosition)
	{
	}

	/// <summary>
	/// A part fitted on a car stays on it.
	/// </summary>
	public void DestroySelf()
	{
		if (!IsFixed)
		{
			Destroy(gameObject);
		}
	}

	public void ThrowInBin(Vector3 binPosition, Quaternion rotation)
	{
		// IsTaken is cleared, so a later OnPutBackOnBench sends no return signal. The index
		// callback runs before the thrown signal.
		IsInBin = true;
		IsTaken = false;
		transform.SetPositionAndRotation(binPosition, rotation);
		OnThrownInBin?.Invoke(brokenPartIndex);
		SignalSystem<CarSignals>.InvokeSignal(CarSignals.OnCarPartThrown, RepairType);
	}

	public void SetFixed(bool isFixed)
	{
		IsFixed = isFixed;
		// Only setting true sends a signal; clearing the flag is silent.
		if (IsFixed)
		{
			SignalSystem<CarSignals>.InvokeSignal(CarSignals.OnCarPartFixFinished, RepairType);
		}
	}

	private void OnDisable()
	{
		// This runs whenever the object is disabled, Hide included; IsBroken and IsFixed are kept.
		IsInBin = false;
		IsTaken = false;
		if (OnReturnToInitialPosition != null)
		{
			OnReturnToInitialPosition();
		}
	}
}
}
