/*
 * A bench that gives the character a copy of the car part that fits the current car's model. When
 * a car is assigned, it takes the _modelParts entry for that model, sets it up as broken, and
 * shows or hides it. It then sets _canBeUsed from whether the car has a broken part of this
 * bench's repair type, and IsUsable also checks access from the lane. Starting the tool copies the
 * displayed part into the character's repair state, and returning it hides the part and may show
 * the trigger again after a delay. OnCarUpdated for this bench's car is reported as OnPartTaken
 * with a direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CAR.Entity;
using DG.Tweening;
using KetchappLib.SignalsSystem;
using UnityEngine;

namespace CAR.Tools
{

public class CarPartBench : TakableToolBench
{
	/// <summary>
	/// Links a car model to the part shown for it; the first entry for a model wins.
	/// </summary>
	[Serializable]
	public struct ModelPart
	{
		public Car.CarModel ModelType;

		public CarPart Part;
	}

	private CarPart _displayedPart;

	[SerializeField]
	private ParticleSystem PoofFX;

	[SerializeField]
	private ModelPart[] _modelParts;

	private bool _canBeUsed;

	/// <summary>
	/// True when a Part is set and no one is holding it.
	/// </summary>
	public bool HasParts() => Part != null && !Part.IsTaken;

	public CarData.ERepairType GetRandomRepair() => RepairType;

	/// <summary>
	/// Also requires a car whose broken index for this repair type equals partIndex.
	/// </summary>
	public bool HasPart(int partIndex) => HasParts() && Car != null && Car.GetBrokenPartIndex(RepairType) == partIndex;

	public void ApplyAdditionalPart() => Part.Show();

	public Action<CarData.ERepairType> OnPartTaken;

	[SerializeField]
	private GameObject _disk;

	[field: SerializeField]
	public CarData.ERepairType RepairType
	{
		get;
		private set;
	}

	[field: SerializeField]
	public CarPart Part
	{
		get;
		private set;
	}

	protected override void Awake()
	{
		base.Awake();
		// Until a character hands it over, the bench assists itself.
		AssistToolBench = this;
	}

	private void OnEnable()
	{
		if (Part != null)
		{
			// Taking a delegate away from itself leaves null, so every handler is removed each
			// time the bench is enabled.
			Part.OnBrokenReturnToCar -= Part.OnBrokenReturnToCar;
		}
		SignalSystem<MapSignals>.AddListener<Car>(MapSignals.OnCarUpdated, OnCarUpdate);
		StartCoroutine(CheckIfCarIncoming());
	}

	private IEnumerator CheckIfCarIncoming()
	{
		yield break;
	}

	/// <summary>
	/// A bench is usable only after a car has set _canBeUsed and the lane gives access to that
	/// side. DeepFront uses the same side-front flag as SideFront, and types that are not listed
	/// always pass.
	/// </summary>
	public override bool IsUsable()
	{
		bool laneAllowsAccess = true;
		if (Lane != null)
		{
			laneAllowsAccess = RepairType switch
			{
				CarData.ERepairType.Front => Lane.RightCanAccessFrontCar, 
				CarData.ERepairType.DeepFront => Lane.RightCanAccessSideFrontCar, 
				CarData.ERepairType.SideFront => Lane.RightCanAccessSideFrontCar, 
				CarData.ERepairType.SideBack => Lane.RightCanAccessSideBackCar, 
				CarData.ERepairType.Back => Lane.RightCanAccessBackCar, 
				_ => true, 
			};
		}
		return _canBeUsed && laneAllowsAccess;
	}

	/// <summary>
	/// This is the same check as the overload above; the character argument has no effect.
	/// </summary>
	public override bool IsUsable(CharacterController character)
	{
		bool laneAllowsAccess = true;
		if (Lane != null)
		{
			laneAllowsAccess = RepairType switch
			{
				CarData.ERepairType.Front => Lane.RightCanAccessFrontCar, 
				CarData.ERepairType.DeepFront => Lane.RightCanAccessSideFrontCar, 
				CarData.ERepairType.SideFront => Lane.RightCanAccessSideFrontCar, 
				CarData.ERepairType.SideBack => Lane.RightCanAccessSideBackCar, 
				CarData.ERepairType.Back => Lane.RightCanAccessBackCar, 
				_ => true, 
			};
		}
		return _canBeUsed && laneAllowsAccess;
	}

	public override void OnCarAssigned(Car car)
	{
		base.OnCarAssigned(car);
		foreach (ModelPart modelPart in _modelParts)
		{
			// Only the first entry that matches the car's model is used, because of the break at
			// the end.
			if (modelPart.ModelType != car.ModelType)
			{
				continue;
			}
			_displayedPart = modelPart.Part;
			// A part that is already fixed keeps its state; any other part becomes broken, with
			// this car's index for its repair type.
			if (!_displayedPart.IsFixed)
			{
				_displayedPart.Initialize(broken: true, car.GetBrokenPartIndex(_displayedPart.RepairType), car);
			}
			if (_displayedPart.IsBroken && !_displayedPart.IsFixed)
			{
				// While the saved value under TutoFirstTime is still 1 (its default), every broken
				// part is shown. After that, only a part of this bench's own repair type is shown.
				if (DalbeNix.Core.Save.LongData.Get("TutoFirstTime", 1) == 1 || _displayedPart.RepairType == RepairType)
				{
					_displayedPart.Show();
				}
				else
				{
					_displayedPart.Hide();
				}
			}
			else
			{
				_displayedPart.Hide();
			}
			// Both subscriptions are added on each assignment: the part hides when the car
			// departs, and the disk's visibility follows the start-use event of the assist bench.
			SignalSystem<CarSignals>.AddListener(CarSignals.OnCarDepart, modelPart.Part.Hide);
			AssistToolBench.OnStartUseToolBench += _disk.SetActive;
			break;
		}
		// An index of -1 means the car has no broken part of this type, so the bench is unusable
		// whatever the model; the model's enum value must also be below 5.
		_canBeUsed = car.GetBrokenPartIndex(RepairType) != -1 && (int)car.ModelType < 5;
		if (!_canBeUsed)
		{
			// An unusable bench gives up its usable slot, and so does any CarPartBench in its left
			// or right assist slot.
			LeaveUsableSlot();
			if (LeftAssistSlot is CarPartBench leftBench)
			{
				leftBench.LeaveUsableSlot();
			}
			if (RightAssistSlot is CarPartBench rightBench)
			{
				rightBench.LeaveUsableSlot();
			}
		}
	}

	/// <summary>
	/// Does the same lookup as OnCarAssigned, returning null when no entry matches the model.
	/// </summary>
	private CarPart GetPartAssociatedToModel(Car.CarModel model)
	{
		ModelPart[] modelParts = _modelParts;
		for (int i = 0; i < modelParts.Length; i++)
		{
			ModelPart modelPart = modelParts[i];
			if (modelPart.ModelType == model)
			{
				return modelPart.Part;
			}
		}
		return null;
	}

	private void OnCarUpdate(Car car)
	{
		// Only reacts to this bench's own car, and only when a part has been chosen for display.
		if (!(car != Car) && !(_displayedPart == null))
		{
			CarData.ERepairType repairType = RepairType;
			// SideFront and DeepFront report Front, while SideBack and Back report Back; Front
			// reports nothing.
			if (repairType != CarData.ERepairType.Side)
			{
				if (repairType == CarData.ERepairType.SideFront || repairType == CarData.ERepairType.DeepFront || repairType == CarData.ERepairType.SideBack || repairType == CarData.ERepairType.Back)
				{
					CarData.ERepairType reportedType = ((RepairType == CarData.ERepairType.SideFront || RepairType == CarData.ERepairType.DeepFront) ? CarData.ERepairType.Front : CarData.ERepairType.Back);
					OnPartTaken?.Invoke(reportedType);
				}
			}
			else
			{
				// For example, a car at x 3 and a character at x 1 give SideRight; equal positions
				// give SideLeft.
				CarData.ERepairType reportedType = ((!(Car.transform.position.x > CharacterController.I.transform.position.x)) ? CarData.ERepairType.SideLeft : CarData.ERepairType.SideRight);
				OnPartTaken?.Invoke(reportedType);
			}
		}
	}

	protected override void OnCharacterStartTool()
	{
		// If the character already holds a tool and this bench has a left assist slot, it stops
		// assisting when its part is broken, unfixed and of the assist bench's repair type. The
		// character's bench must also have no left slot, or have this bench there.
		if (Character.HasATool && LeftAssistSlot != null && (Character.CurrentToolBench.LeftAssistSlot == null || Character.CurrentToolBench.LeftAssistSlot == this) && Part.IsBroken && !Part.IsFixed && Part.RepairType == AssistToolBench.RepairType)
		{
			AssistToolBench = null;
		}
		_displayedPart?.Show();
		// The character takes a part like the one shown, for this bench's car.
		CarPart part = Instantiate(_displayedPart);
		// The copy needs its own Initialize, since it is marked broken with the car's index for
		// the copy's repair type.
		part.Initialize(broken: true, Car.GetBrokenPartIndex(part.RepairType), Car);
		Character.RepairState.SetCarPart(part);
	}

	protected override void OnCharacterReturnTool(bool withToolBenchTrigger)
	{
		// The bench assists itself again unless it is the left slot of the character's bench while
		// that bench has no right slot.
		if (CharacterController.I.HasATool && (CharacterController.I.CurrentToolBench.LeftAssistSlot != this || CharacterController.I.CurrentToolBench.RightAssistSlot != null) && Part.IsBroken)
		{
			AssistToolBench = this;
		}
		if (_displayedPart != null)
		{
			_displayedPart.Hide();
		}
		if (withToolBenchTrigger)
		{
			// Distance is measured from the character while a tool is held, otherwise from the
			// last tool position; under 4 units starts the delayed trigger reset.
			Vector3 referencePosition = (CharacterController.I.HasATool ? CharacterController.I.transform.position : CharacterController.I.GetLastToolPosition());
			if (Vector3.Distance(transform.position, referencePosition) < 4f)
			{
				StartCoroutine(ResetDetectorTrigger());
			}
		}
	}

	private IEnumerator ResetDetectorTrigger()
	{
		// Counts down half a second, one frame at a time, and shows the trigger only if the bench
		// is still usable once time is up.
		float timer = 0.5f;
		while (timer >= 0f)
		{
			timer -= Time.deltaTime;
			if (timer <= 0f && _canBeUsed)
			{
				SetTriggerVisibility(visible: true);
			}
			yield return null;
		}
	}

	protected override bool IsCharacterToolStateDifferent(CharacterController character)
	{
		// The state also counts as different when the last tool used is not this bench's repair
		// type and the character carries nothing generic.
		return base.IsCharacterToolStateDifferent(character) || (LastInteractingTool != RepairType && !character.IsCarryingGeneric);
	}

	protected override bool CheckIfIsInteractible(CharacterController characterTrigger)
	{
		return true;
	}

	protected override void OnCharacterStopTool(ToolBench lastToolBench)
	{
		// The part was taken when the tool started; giving the tool back takes nothing again.
		base.OnCharacterStopTool(lastToolBench);
	}
}
}
